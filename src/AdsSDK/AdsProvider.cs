namespace AdsSDK {
	//Names are the words used in the ad preference lists
	public enum AdsProvider {
		Admob,
		Chartboost,
		UnityAds,
		AdColony,
		Vungle,
		AppLovin,
		Leadbolt
	}
}
