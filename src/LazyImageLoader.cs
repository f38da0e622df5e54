/*
 * Fills an Image either from a cached file or from the network. A cached file is used only if its
 * SHA-1 hash equals ImageResource.Hash, and a mismatched file is deleted. Otherwise the image is
 * downloaded, its bytes are saved under ImageName and the sprite is set. OnImageLoaded fires after
 * the sprite is set on either path, but not when the download fails.
 */
using UnityEngine;
using System;
using CrossPromoSDK;
using UnityEngine.UI;
using System.IO;

[RequireComponent(typeof(Image))]
public class LazyImageLoader : MonoBehaviour
{
    public Action OnImageLoaded;

    [SerializeField]
    private Image image;

    public void LoadImage(ImageResource imgRes)
    {
        Sprite sp = GetLocalIfExists(imgRes);
        if (sp != null)
        {
            Utility.Log("SmartImageCache", "LoadImageWithType", "local image: " + imgRes.ImageName);
            SetSprite(sp);
        }
        else
        {
            if (sp == null)
            {
                StartCoroutine(DownloadAndSaveImage(imgRes));
            }
        }
    }

    private Sprite GetLocalIfExists(ImageResource imgRes)
    {
        string savePath = Utility.GetImageDownloadPath(imgRes.ImageName);
        if (File.Exists(savePath))
        {
            // Deleting a mismatched file lets the download that follows write a fresh copy.
            if (imgRes.Hash.Equals(Utility.GetSHA1Hash(savePath)))
            {
                // The 2x2 size is only a starting value; Texture2D.LoadImage resizes the texture
                // to the decoded image.
                Texture2D tempTexture = new Texture2D(2, 2);
                tempTexture.LoadImage(File.ReadAllBytes(savePath));
                return Sprite.Create(tempTexture, new Rect(0, 0, tempTexture.width, tempTexture.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                Utility.DeleteExistingImage(savePath);
            }
        }
        return null;
    }

    private System.Collections.IEnumerator DownloadAndSaveImage(ImageResource imgRes)
    {
        Utility.Log("SmartImageCache", "DownloadAndSaveImage", "Downloading image: " + imgRes.ImageName);
        WWW www = new WWW(imgRes.ImageURL);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            byte[] data = www.bytes;
            Utility.CreateDirectoryIfNotExists();

            // The raw downloaded bytes are saved, so the next LoadImage can hash them against
            // ImageResource.Hash.
            File.WriteAllBytes(Utility.GetImageDownloadPath(imgRes.ImageName), data);

            SetSprite(Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f)));
        }
        else
        {
            // Log has an empty body, so a failed download leaves the Image unchanged with no
            // output.
            Utility.Log("SmartImageCache", "DownloadAndSaveImage", "Error while downloading image. ERROR: " + www.error);
        }
    }

    private void SetSprite(Sprite sp)
    {
        image.sprite = sp;
        if (OnImageLoaded != null)
        {
            OnImageLoaded();
        }
    }
}
