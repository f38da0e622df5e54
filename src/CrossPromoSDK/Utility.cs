/*
 * Helpers for the image cache and UI. They build file paths under
 * persistentDataPath/CrossPromoAds, hash cached files with SHA-1, delete stale files, and
 * instantiate prefabs under a parent. Log has an empty body, so every log call made through it
 * does nothing.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;

namespace CrossPromoSDK
{
    public static class Utility // All helper functions are put into a class for cleanliness
    {

        public static string GetImageDownloadPath(string imageName)
        {
            string folder       = Path.Combine(Application.persistentDataPath, subFolderName);
            string saveFilePath = Path.Combine(folder, imageName);
            Log("ImageCacheUtils", "GetImageDownloadPath", saveFilePath);
            return saveFilePath;
        }

        /// <summary>
        /// Must run before writing a file under the folder, or File.WriteAllBytes throws
        /// DirectoryNotFoundException.
        /// </summary>
        public static void CreateDirectoryIfNotExists()
        {
            string folder = Path.Combine(Application.persistentDataPath, subFolderName);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        public static void DeleteExistingImage(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// BitConverter gives "AB-CD-...". Removing the dashes leaves 40 uppercase hex characters,
        /// and LazyImageLoader compares them case-sensitively with ImageResource.Hash.
        /// File.OpenRead throws if the file is missing.
        /// </summary>
        public static string GetSHA1Hash(string fileName)
        {
            using (var fs = File.OpenRead(fileName))
            {
                using (var sha1 = new SHA1Managed())
                {
                    byte[] hash = sha1.ComputeHash(fs);
                    string strHash = System.BitConverter.ToString(hash).Replace("-", string.Empty);
                    Log("ImageCacheUtils", "GetSHA1Hash", "SHA1 hash: " + strHash);

                    return strHash;
                }
            }
        }

        public static GameObject CreateChildUI(GameObject prefab, Transform parent)
        {
            // The prefab must have a RectTransform, or GetComponent returns null and the next
            // assignment throws.
            GameObject childUI = UnityEngine.Object.Instantiate(prefab, parent);

            // Set the scale
            childUI.transform.localScale = Vector3.one;

            // Line up all the corners of the rect transform with the parents rect transform
            RectTransform childTransform = childUI.GetComponent<RectTransform>();
            childTransform.anchoredPosition = Vector2.zero;
            childTransform.sizeDelta = Vector2.one;

            return childUI;
        }

        #region Debug Log
        /// <summary>
        /// Used by both path helpers, so files and folder share one location.
        /// </summary>
        private static string subFolderName = "CrossPromoAds";
        public static void Log(string className, string methodName, string message)
        {
        }
        #endregion
    }
}
