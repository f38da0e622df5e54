/*
 * Serializable banner settings: a size and a screen position, by default a smart banner at the
 * bottom.
 */
using System;
using GoogleMobileAds.Api;

namespace AdsSDK {
	[Serializable]
	public class Banner {
		public BannerSize bannerSize = BannerSize.SmartBanner;
		public AdPosition bannerPosition = AdPosition.Bottom;

		//Used by BannerSize.Custom only
		public int width;
		public int height;
	}

	public enum BannerSize {
		Banner,
		IABBanner,
		Leaderboard,
		MediumRectangle,
		SmartBanner,
		Custom
	}
}
