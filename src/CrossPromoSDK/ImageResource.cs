/*
 * Holds one image's cache file name, download URL and expected SHA-1 hash; LazyImageLoader
 * compares the hash with that of the cached file.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CrossPromoSDK
{
    public class ImageResource
    {
        private ImageResource()
        {
            Hash = string.Empty;
            ImageURL = string.Empty;
            ImageName = string.Empty;
        }

        /// <summary>
        /// "_imgName" comes from CrossPromoModel, while "imageURL" and "hash" come from the server;
        /// a missing key throws KeyNotFoundException.
        /// </summary>
        public static ImageResource CreateObjectFromDictionary(Dictionary<string, object> dict)
        {
            ImageResource image = new ImageResource();

            image.ImageName = dict["_imgName"].ToString();
            image.ImageURL  = dict["imageURL"].ToString();
            image.Hash      = dict["hash"].ToString();

            return image;
        }

        #region Properties
        public string ImageName { get; private set; }

        public string ImageURL { get; private set; }

        public string Hash { get; private set; }
        #endregion
    }
}
