/*
 * Holds one promoted game, whose properties are set only inside this class, built from a decoded
 * JSON dictionary. Each of the four images arrives as nested JSON and is decoded again. Before it
 * becomes an ImageResource, it gets an "_imgName" made from the game ID and the image's role,
 * which serves as its cache file name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CrossPromoSDK
{
    public class CrossPromoModel
    {
        private CrossPromoModel()
        {

        }

        /// <summary>
        /// Enum.Parse matches genre names case-sensitively and throws ArgumentException on an
        /// unknown name.
        /// </summary>
        private CrossPromoModel(long id, string gameName, string gameGenre, string androidID, string appleID, ImageResource banner, ImageResource portraitInter, ImageResource landscapeInter, ImageResource listItem)
        {
            this.ID = id;
            this.GameName = gameName;
            this.GameGenre = (GameGenreType)Enum.Parse(typeof(GameGenreType), gameGenre);
            this.AndroidID = androidID;
            this.AppleID = appleID;
            this.BannerImage = banner;
            this.PortratiInterImage = portraitInter;
            this.LandscapeInterImage = landscapeInter;
            this.ListItemImage = listItem;
        }

        /// <summary>
        /// Requires _id, androidID, appleID, gameName, gameGenre and the four image keys. A missing
        /// key throws KeyNotFoundException, a non-numeric _id throws FormatException, and an
        /// unknown genre throws ArgumentException.
        /// </summary>
        public static CrossPromoModel CreateObjectFromDictionary(Dictionary<string, object> dict)
        {
            CrossPromoModel model = new CrossPromoModel();

            // Set unique game id
            model.ID = long.Parse(dict["_id"].ToString());
            
            // Set the Android and Apple IDs

            model.AndroidID = dict["androidID"].ToString();
            model.AppleID = dict["appleID"].ToString();

            // Set the game name
            model.GameName = dict["gameName"].ToString();

            // Set the game genre
            model.GameGenre = (GameGenreType)Enum.Parse(typeof(GameGenreType), dict["gameGenre"].ToString());

            // Banner Image
            Dictionary<string, object> bannerDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(dict["bannerImage"].ToString());
            // Example: ID 42 gives "42_banner". The suffixes keep a game's four cached files
            // apart, and Add throws if the JSON already contains "_imgName".
            bannerDictionary.Add("_imgName", model.ID + "_banner");

            // Portrait Image
            Dictionary<string, object> portraitInterDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(dict["interstitialPortraitImage"].ToString());
            portraitInterDictionary.Add("_imgName", model.ID + "_portrait");

            // Landscape Image
            Dictionary<string, object> landscapeInterDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(dict["interstitialLandscapeImage"].ToString());
            landscapeInterDictionary.Add("_imgName", model.ID + "_landscape");

            //ListView Item Image
            Dictionary<string, object> itemImageDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(dict["listItemImage"].ToString());
            itemImageDictionary.Add("_imgName", model.ID + "_listItem");

            // Generate image objects
            model.BannerImage        = ImageResource.CreateObjectFromDictionary(bannerDictionary);
            model.PortratiInterImage = ImageResource.CreateObjectFromDictionary(portraitInterDictionary);
            model.LandscapeInterImage= ImageResource.CreateObjectFromDictionary(landscapeInterDictionary);
            model.ListItemImage      = ImageResource.CreateObjectFromDictionary(itemImageDictionary);

            return model;
        }

        #region Properties
        public long ID { get; private set; }

        public string GameName { get; private set; }

        public GameGenreType GameGenre { get; private set; }

        public string AndroidID { get; private set; }

        public string AppleID { get; private set; }

        public ImageResource BannerImage { get; private set; }

        public ImageResource PortratiInterImage { get; private set; }

        public ImageResource LandscapeInterImage { get; private set; }

        public ImageResource ListItemImage { get; private set; }
        #endregion
    }
}
