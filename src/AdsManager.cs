/*
 * Drives all ad display for the game through one persistent MonoBehaviour that wraps several ad
 * SDKs: AdMob, Unity Ads, Chartboost, Vungle, AdColony, AppLovin and Leadbolt. Init must run
 * first, because it reads the SDK identifiers from SecurePlayerPrefs, starts each SDK and
 * pre-caches ads. The show methods read a comma-separated provider order from SecurePlayerPrefs
 * and try each provider in turn until one has an ad ready, then re-cache. A failed video falls
 * back to an interstitial, and a failed interstitial falls back to a Chartboost cross-promo.
 * Reward callbacks from the SDKs all lead into VideoWatchedCompletely, which raises
 * OnRewardedVideoCompleted; the banner, interstitial and video paths check the PlayerPrefs "noads"
 * flag, but rewarded video does not.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using AdsSDK;
using Secure;

public class AdsManager : MonoBehaviour
{
	/// <summary>
	/// Singleton reference set by the first instance to run Awake; later copies destroy themselves.
	/// </summary>
	private static AdsManager _instance;

	/// <summary>
	/// One AdMob view per entry of banners, at the same index. A slot is null until ShowBanner
	/// creates its view and becomes null again after it is destroyed. The array is allocated in
	/// Init, so Init must run before any banner method.
	/// </summary>
	private BannerView[] bannerView;
	/// <summary>
	/// Most recent AdMob interstitial; CacheInterstitialAds replaces it with a freshly requested
	/// one each time it runs.
	/// </summary>
	private InterstitialAd interstitial;

	/// <summary>
	/// Set only by Vungle's playable event. Both video show paths and IsRewardedVideoAvailable
	/// treat it as Vungle's readiness.
	/// </summary>
	private bool isVungleCached = false;

	/// <summary>
	/// Banner indices requested while the cross-promo more-games screen is up. They are replayed
	/// once per entry and then cleared when the player clicks play there.
	/// </summary>
	private List<int> pendingBanners;

	public static AdsManager SharedInstance {
		get {
			return _instance;
		}

	}

	/// <summary>
	/// Named Chartboost locations. Video is cached and shown as the video-interstitial slot, and
	/// CrossPromo is the fallback when no interstitial provider had an ad.
	/// </summary>
	public readonly ChartboostSDK.CBLocation CB_VideoLocation = ChartboostSDK.CBLocation.locationFromName("Video");
	public readonly ChartboostSDK.CBLocation CB_CrossPromoLocation = ChartboostSDK.CBLocation.locationFromName("CrossPromo");

	[SerializeField]
	private string gameID;
	[SerializeField]
	private bool isTestEnabled = true;


	/// <summary>
	/// The index passed to ShowBanner, HideBanner and DestoryBanner selects an entry here and its
	/// matching slot in bannerView.
	/// </summary>
	[Header ("Banner Ad Settings")]
	[SerializeField]
	private Banner[] banners;

	/// <summary>
	/// Amount passed to OnRewardedVideoCompleted by every reward callback; any amount reported by
	/// the SDK itself is ignored.
	/// </summary>
	[Header ("Rewarded Video Settings")]
	[Tooltip ("Reward amount")]
	[SerializeField]
	private int videoReward;

	[Header ("Publisher Account Settings")]
	[SerializeField]
	private AccountTitle accountUsed;

	//Called when rewarded video completed event is triggered (e.g. watched completely)
	public System.Action<int> OnRewardedVideoCompleted;

	internal AccountTitle AccountUsed { get { return accountUsed; } }
	internal string GameID { get { return gameID; } }
	internal bool IsTestEnabled { get { return isTestEnabled; } }

	//IDS LIST
	private string admobBannerID = string.Empty;
	/// <summary>
	/// SDK identifiers, all empty until InitializeIDs fills them from SecurePlayerPrefs during
	/// Init.
	/// </summary>
	private string admobInterstitialID = string.Empty;
	private string unityAdsID = string.Empty;
	private string chartboostAppID = string.Empty;
	private string chartboostAppSignature = string.Empty;
	private string vungleAppID = string.Empty;
	private string appLovinAppID = string.Empty;
	private string adColonyAppID = string.Empty;
	private string leadboltAppID = string.Empty;
	private string unityRewardedVideoZoneID = string.Empty;
	private string adColonyVideoZoneID = string.Empty;
	private string adColonyRewardedVideoZoneID = string.Empty;

	/// <summary>
	/// Keeps the first instance across scene loads. Any later copy destroys its whole GameObject,
	/// so SharedInstance always refers to one object.
	/// </summary>
	void Awake() {
		if (_instance == null) {
			_instance = this;

			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}
		
	/// <summary>
	/// Subscribes to the SDKs' static events, and OnDisable removes the same six handlers. While
	/// the manager is disabled these callbacks grant no reward. AppLovin is registered in Init by
	/// GameObject name instead.
	/// </summary>
	void OnEnable() {
		// Listen to all impression-related events.
		ChartboostSDK.Chartboost.didCompleteRewardedVideo += OnChartboostRewardedVideoCompleted;
		Vungle.onAdFinishedEvent += OnVungleAdFinishedEvent;
		Vungle.adPlayableEvent += OnVungleAdPlayableEvent;
		AdColony.OnVideoFinished += OnAdColonyVideoFinished;
		AdColony.OnV4VCResult += OnAdColonyV4VCResult;
		AppTrackerUnitySDK.AppTrackerAndroid.onMediaFinishedEvent += OnLeadboltMediaFinished;
	}

	void OnDisable() {
		//remove events
		ChartboostSDK.Chartboost.didCompleteRewardedVideo -= OnChartboostRewardedVideoCompleted;
		Vungle.onAdFinishedEvent -= OnVungleAdFinishedEvent;
		Vungle.adPlayableEvent -= OnVungleAdPlayableEvent;
		AdColony.OnVideoFinished -= OnAdColonyVideoFinished;
		AdColony.OnV4VCResult -= OnAdColonyV4VCResult;
		AppTrackerUnitySDK.AppTrackerAndroid.onMediaFinishedEvent -= OnLeadboltMediaFinished;
	}

	/// <summary>
	/// InitializeIDs has to come first because every SDK call below uses the fields it fills. The
	/// AdMob interstitial is requested here only when noads is 0.
	/// </summary>
	public void Init() {
        InitializeIDs();

		if(PlayerPrefs.GetInt("noads",0) == 0) {
			interstitial = new InterstitialAd(admobInterstitialID);
			AdRequest interRequest = new AdRequest.Builder().Build();
			interstitial.LoadAd(interRequest);
		}

		// Sized from banners so that bannerView[i] always pairs with banners[i].
		bannerView = new BannerView[banners.Length];
		if(Advertisement.isSupported) {
			Advertisement.Initialize(unityAdsID);
		}
		ChartboostSDK.Chartboost.CreateWithAppId(chartboostAppID, chartboostAppSignature);
		AdColony.Configure(Application.version, adColonyAppID, adColonyVideoZoneID, adColonyRewardedVideoZoneID);
		Vungle.init(vungleAppID, vungleAppID, string.Empty);
		// AppLovin reports its events by messaging this GameObject by name, which lets them reach
		// onAppLovinEventReceived.
		AppLovin.SetUnityAdListener(gameObject.name);
		AppLovin.SetSdkKey(appLovinAppID);
		AppLovin.InitializeSdk();
		AppTrackerUnitySDK.AppTrackerAndroid.startSession(leadboltAppID, true);

		// Pre-caches the interstitial and cross-promo slots; both calls return early when noads is
		// set.
		CacheInterstitialAds();
		CacheCBCrossPromo ();

		ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);
		ChartboostSDK.Chartboost.cacheInterstitial (CB_VideoLocation);
		AppLovin.PreloadInterstitial();
		AppLovin.LoadRewardedInterstitial();
		AppTrackerUnitySDK.AppTrackerAndroid.loadModuleToCache("inapp");
		AppTrackerUnitySDK.AppTrackerAndroid.loadModuleToCache("video");
	}

	/// <summary>
	/// Persists the flag and saves at once so it survives a quit. Existing banners are destroyed
	/// here, and later show calls check the flag.
	/// </summary>
	public void DisableAllAds() {
		PlayerPrefs.SetInt("noads",1);
		PlayerPrefs.Save();

		DestroyAllBanners();
	}

	//Random interstitial or random interstitial video
	public void ShowAds() {
		// The int overload of Range excludes 6, giving 0–5. A 0 (1 in 6) plays a video
		// interstitial, 1–3 (3 in 6) an interstitial, and 4–5 (2 in 6) the cross-promo
		// interstitial.
		int randomInt = UnityEngine.Random.Range(0, 6);
		if (randomInt == 0) {
			ShowVideoInterstitialAds ();
		} else if (randomInt >= 1 && randomInt <= 3) {
			ShowInterstitialAds ();	
		} else {
			ShowCrossPromoInterstitial ();
		}
	}

	/// <summary>
	/// Reuses an existing view by showing it again. Otherwise it builds and loads a new AdMob
	/// banner, which also covers a slot nulled by DestoryBanner.
	/// </summary>
	public void ShowBanner(int index) {
		if (PlayerPrefs.GetInt("noads",0) == 1) return;

		//check first if index is within range, otherwise, stop.
		if(index < 0 || index >= banners.Length) {
			Debug.LogError("Banner Index is out of Range, not showing ads. Index = " + index);
			return;
		}

		// While the more-games screen is displayed, the banner is deferred. The click handler is
		// subscribed only when the queue goes from empty to non-empty, so it is added once per
		// batch, and it unsubscribes itself when fired.
		if (CrossPromoManager.SharedInstance.IsMoreGamesDisplayed ()) {
			if (pendingBanners == null)
				pendingBanners = new List<int>();
			
			if (pendingBanners.Count <= 0)
				CrossPromoManager.SharedInstance.OnMoreGamesPlayGameClicked += OnCrossPromoMoreGamesPlayClickedEvent;
			
			pendingBanners.Add(index);
			return;
		}

		if (bannerView [index] != null) {
			bannerView [index].Show ();
		} else {
			// SmartBanner is the default for any size value not matched below. Custom takes width
			// and height from the banner entry; for example, 320 and 50 give a 320x50 AdSize.
			AdSize adSize = AdSize.SmartBanner;

			if(banners[index].bannerSize == BannerSize.Banner)
				adSize = AdSize.Banner;
			else if(banners[index].bannerSize == BannerSize.IABBanner)
				adSize = AdSize.IABBanner;
			else if(banners[index].bannerSize == BannerSize.Leaderboard)
				adSize = AdSize.Leaderboard;
			else if(banners[index].bannerSize == BannerSize.MediumRectangle)
				adSize = AdSize.MediumRectangle;
			else if(banners[index].bannerSize == BannerSize.SmartBanner)
				adSize = AdSize.SmartBanner;
			else if(banners[index].bannerSize == BannerSize.Custom)
				adSize = new AdSize(banners[index].width, banners[index].height);

			bannerView [index] = new BannerView (admobBannerID, adSize, banners[index].bannerPosition);

			AdRequest bannerRequest = new AdRequest.Builder().Build();
			bannerView [index].LoadAd (bannerRequest);
		}

	}

	/// <summary>
	/// Hiding keeps the view, so a later ShowBanner can redisplay it without a new request. An
	/// index that was never shown is ignored.
	/// </summary>
	public void HideBanner(int index) {

		//check first if index is within range, otherwise, stop.
		if(index < 0 || index >= banners.Length) {
			Debug.LogError("Banner Index is out of Range, not hiding ads. Index = " + index);
			return;
		}

		if (bannerView[index] != null) {
			bannerView [index].Hide ();
		}
	}

	/// <summary>
	/// Destroys the native view and nulls the slot, so the next ShowBanner for this index builds
	/// and loads a fresh one.
	/// </summary>
	public void DestoryBanner(int index) {
		//check first if index is within range, otherwise, stop.
		if(index < 0 || index >= banners.Length) {
			Debug.LogError("Banner Index is out of Range, not destroying ads. Index = " + index);
			return;
		}

		if (bannerView[index] != null) {
			bannerView [index].Hide ();
			bannerView [index].Destroy ();
			bannerView [index] = null;
		}
	}

	/// <summary>
	/// The loop bound is banners.Length, which equals bannerView.Length because Init sized the
	/// array from banners.
	/// </summary>
	public void HideAllBanners() {
		for (int i = 0; i < banners.Length; i++) {
			if (bannerView[i] != null)
				bannerView [i].Hide ();
		}
	}

	/// <summary>
	/// Same bound as HideAllBanners. Nulling each slot lets ShowBanner rebuild a banner if ads are
	/// shown again.
	/// </summary>
	public void DestroyAllBanners() {
		for (int i = 0; i < banners.Length; i++) {
			if (bannerView[i] != null) {
				bannerView[i].Hide();
				bannerView[i].Destroy();
				bannerView[i] = null;
			}
		}
	}

	/// <summary>
	/// Always replaces the AdMob interstitial with a newly loaded one. Chartboost and AppLovin are
	/// requested only when they have nothing cached, and the Leadbolt inapp module is requested on
	/// every call.
	/// </summary>
	public void CacheInterstitialAds() {
		if (PlayerPrefs.GetInt("noads",0) == 1) return;

		interstitial = new InterstitialAd(admobInterstitialID);
		AdRequest interRequest = new AdRequest.Builder().Build();
		interstitial.LoadAd(interRequest);

		if (!ChartboostSDK.Chartboost.hasInterstitial (ChartboostSDK.CBLocation.Default))
			ChartboostSDK.Chartboost.cacheInterstitial (ChartboostSDK.CBLocation.Default);

		if (!AppLovin.HasPreloadedInterstitial())
			AppLovin.PreloadInterstitial();

		AppTrackerUnitySDK.AppTrackerAndroid.loadModuleToCache("inapp");
	}

	public void ShowInterstitialAds() {
		if (PlayerPrefs.GetInt("noads",0) == 1) return;

		bool isSuccessful = false;

		// A comma-separated list of AdsProvider names, such as "AppLovin,Admob", is matched
		// case-sensitively, and the first provider with an ad ready is shown. A missing key gives
		// one empty entry that matches no provider, so the call ends in the cross-promo fallback.
		var vInter = Secure.SecurePlayerPrefs.GetString(Constants.INTER_PREF_KEY, string.Empty).Split(',');

		for (int i = 0; i < vInter.Length; i++) {
			if (vInter [i].Equals (AdsProvider.Chartboost.ToString ())) {
				if (ChartboostSDK.Chartboost.hasInterstitial (ChartboostSDK.CBLocation.Default)) {
					ChartboostSDK.Chartboost.showInterstitial (ChartboostSDK.CBLocation.Default);
					isSuccessful = true;
				}
					
			} else if (vInter [i].Equals (AdsProvider.Admob.ToString ())) {
				if (interstitial != null && interstitial.IsLoaded ()) {
					interstitial.Show ();
					isSuccessful = true;
				}
			} else if (vInter [i].Equals (AdsProvider.AppLovin.ToString())) {
				if(AppLovin.HasPreloadedInterstitial()) {
					AppLovin.ShowInterstitial();
					isSuccessful = true;
				}
			} else if (vInter [i].Equals (AdsProvider.Leadbolt.ToString())) {
				if(AppTrackerUnitySDK.AppTrackerAndroid.isAdReady("inapp")) {
					AppTrackerUnitySDK.AppTrackerAndroid.loadModule("inapp");
					isSuccessful = true;
				}
			}

			if (isSuccessful)
				break;				
		}
		// Re-caches after every attempt, whether or not an ad was shown. When no provider showed
		// an ad, the Chartboost cross-promo slot is tried instead.
		CacheInterstitialAds();
		if (!isSuccessful) {
			ShowCBCrossPromo ();
		}
	}
		

	/// <summary>
	/// Opens the developer store page for the account chosen in the inspector. An AccountTitle
	/// outside the two cases leaves the URL empty.
	/// </summary>
	public void ShowMoreGames() {
		string moreGameUrl = string.Empty;
		switch (AccountUsed) {
		case AccountTitle.CaldaTro:
			moreGameUrl = "https://play.google.com/store/apps/developer?id=Sample+Publisher+One";
			break;
		case AccountTitle.RaldeRen:
			moreGameUrl = "https://play.google.com/store/apps/developer?id=Sample+Publisher+Two";
			break;
		}
		Application.OpenURL (moreGameUrl);
	}

	public void ShowVideoInterstitialAds() {
		if (PlayerPrefs.GetInt("noads",0) == 1) return;

		bool isSuccessful = false;
		// Uses the same comma-separated ordering as interstitials, read from the video key.
		var vVideo = Secure.SecurePlayerPrefs.GetString(Constants.VIDEO_PREF_KEY, string.Empty).Split(',');

		for (int i = 0; i < vVideo.Length; i++) {
			if (vVideo [i].Equals (AdsProvider.UnityAds.ToString())) {
				if (Advertisement.IsReady ()) {
					Advertisement.Show ();
					isSuccessful = true;
				}

			} else if (vVideo [i].Equals (AdsProvider.AdColony.ToString())) {
				if (AdColony.IsVideoAvailable (adColonyVideoZoneID)) {
					AdColony.ShowVideoAd (adColonyVideoZoneID);
					isSuccessful = true;
				}
			} else if (vVideo [i].Equals (AdsProvider.Chartboost.ToString())) {
				if (ChartboostSDK.Chartboost.hasInterstitial (CB_VideoLocation)) {
					ChartboostSDK.Chartboost.showInterstitial (CB_VideoLocation);
					isSuccessful = true;
				}

			} else if (vVideo [i].Equals (AdsProvider.Vungle.ToString()) && isVungleCached) {
				Dictionary<string, object> inOptions = new Dictionary<string, object> ();

				//show with skip
				inOptions ["incentivized"] = false;
				Vungle.playAdWithOptions (inOptions);

				isSuccessful = true;
			}

			if (isSuccessful)
				break;
		}

		// Only the Chartboost video location is re-cached here. If no video showed, this falls
		// back to ShowInterstitialAds, which may in turn fall back to the cross-promo.
		ChartboostSDK.Chartboost.cacheInterstitial (CB_VideoLocation);
		if (!isSuccessful) {
			ShowInterstitialAds ();
		}
	}
		
	/// <summary>
	/// Does not check noads, so rewarded ads stay available after DisableAllAds. Returns true when
	/// some provider started an ad; the reward itself arrives later through that provider's
	/// callback.
	/// </summary>
	public bool ShowRewardedVideoAds() {
		bool isSuccessful = false;
		var vRVid = Secure.SecurePlayerPrefs.GetString(Constants.REWARDED_VIDEO_PREF_KEY, string.Empty).Split(',');

		for (int i = 0; i < vRVid.Length; i++) {
			if (vRVid [i].Equals (AdsProvider.UnityAds.ToString())) {
				if (Advertisement.IsReady (unityRewardedVideoZoneID)) {
					// For Unity Ads the result callback decides the reward, and only a Finished
					// result pays out.
					ShowOptions showOpt = new ShowOptions ();
					showOpt.resultCallback = OnUnityRewardedVideoShown;
					Advertisement.Show (unityRewardedVideoZoneID, showOpt);
					isSuccessful = true;
				}

			} else if (vRVid [i].Equals (AdsProvider.AdColony.ToString())) {
				if (AdColony.IsV4VCAvailable (adColonyRewardedVideoZoneID)) {
					AdColony.ShowV4VC (false, adColonyRewardedVideoZoneID);
					isSuccessful = true;
				}
			} else if (vRVid [i].Equals (AdsProvider.Chartboost.ToString())) {
				if (ChartboostSDK.Chartboost.hasRewardedVideo (ChartboostSDK.CBLocation.Default)) {
					ChartboostSDK.Chartboost.showRewardedVideo (ChartboostSDK.CBLocation.Default);
					isSuccessful = true;
				}
			} else if (vRVid [i].Equals (AdsProvider.Vungle.ToString())) {
				if (isVungleCached) {
					Dictionary<string, object> inOptions = new Dictionary<string, object> ();

					// Setting incentivized to true asks Vungle for a rewarded play; the payout
					// happens in OnVungleAdFinishedEvent.
					inOptions ["incentivized"] = true;
					Vungle.playAdWithOptions (inOptions);

					isSuccessful = true;
				}
			} else if (vRVid [i].Equals (AdsProvider.AppLovin.ToString())) {
				if (AppLovin.IsIncentInterstitialReady()) {
					AppLovin.ShowRewardedInterstitial();
					isSuccessful = true;
				}
			} else if (vRVid [i].Equals (AdsProvider.Leadbolt.ToString())) {
				if(AppTrackerUnitySDK.AppTrackerAndroid.isAdReady("video")) {
					AppTrackerUnitySDK.AppTrackerAndroid.loadModule("video");
					isSuccessful = true;
				}
			}

			if (isSuccessful)
				break;
		}

		// Only Chartboost is re-cached here. AppLovin reloads its rewarded ad from its hidden
		// event, and Vungle updates readiness through its playable event.
		ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);

		return isSuccessful;
	}

	/// <summary>
	/// Checks providers in a fixed order, regardless of the stored preference list. True means at
	/// least one provider is ready, but ShowRewardedVideoAds tries only the providers named in the
	/// list.
	/// </summary>
	public bool IsRewardedVideoAvailable() {
		if (Advertisement.IsReady (unityRewardedVideoZoneID))
			return true;

		if(AdColony.IsV4VCAvailable (adColonyRewardedVideoZoneID))
			return true;

		if (ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default))
			return true;

		if (isVungleCached)
			return true;

		if (AppLovin.IsIncentInterstitialReady())
			return true;

		return false;
	}

	/// <summary>
	/// Does not check noads; CrossPromoManager decides what is shown.
	/// </summary>
	public void ShowCrossPromoInterstitial() {
		CrossPromoManager.SharedInstance.ShowInterstitial ();
	}

	private void CacheCBCrossPromo() {
		if (PlayerPrefs.GetInt("noads",0) == 1) return;
		ChartboostSDK.Chartboost.cacheInterstitial(CB_CrossPromoLocation);
	}

	/// <summary>
	/// Shows the ad only if one is already cached, then requests another either way so a later
	/// fallback has one ready.
	/// </summary>
	private void ShowCBCrossPromo() {
		if (PlayerPrefs.GetInt("noads",0) == 1) return;
	
		if(ChartboostSDK.Chartboost.hasInterstitial(CB_CrossPromoLocation)) {
			ChartboostSDK.Chartboost.showInterstitial(CB_CrossPromoLocation);
		}

		CacheCBCrossPromo();
	}

	/// <summary>
	/// Every reward callback ends here. When no listener is subscribed, the reward is logged and
	/// then dropped.
	/// </summary>
	private void VideoWatchedCompletely(int reward) {
		Debug.Log ("Rewarded Video Finished!!!");

		if (OnRewardedVideoCompleted != null)
			OnRewardedVideoCompleted.Invoke(reward);
	}


	#region CrossPromo Event Handling

	/// <summary>
	/// Unsubscribes itself first so the handler runs once per batch. It then replays each queued
	/// index through ShowBanner and clears the queue.
	/// </summary>
	private void OnCrossPromoMoreGamesPlayClickedEvent() {
		CrossPromoManager.SharedInstance.OnMoreGamesPlayGameClicked -= OnCrossPromoMoreGamesPlayClickedEvent;

		//show pending active banners
		if (pendingBanners != null) {
			//show banners
			for (int i = 0; i < pendingBanners.Count; i++) {
				ShowBanner (pendingBanners [i]);
			}
			//clear pending banners array
			pendingBanners.Clear ();
		}
	}

	#endregion

	#region Chartboost Event Handling

	/// <summary>
	/// Pays videoReward instead of the amount Chartboost passes, then sets Time.timeScale back to 1
	/// to restore normal game speed.
	/// </summary>
	void OnChartboostRewardedVideoCompleted(ChartboostSDK.CBLocation location, int reward) {
		VideoWatchedCompletely (videoReward);

		Time.timeScale = 1;
	}

	void OnChartboostRewardedVideoFinished(string arg1, string arg2) {
		Time.timeScale = 1;
	}

	#endregion

	#region Unity Event Handling

	/// <summary>
	/// Only a Finished result pays out; Failed and Skipped just log. Time scale is restored to 1 in
	/// every case.
	/// </summary>
	void OnUnityRewardedVideoShown(ShowResult result) {
		switch (result) {
		case ShowResult.Failed:
			Debug.LogError ("Video failed to show.");
			break;
		case ShowResult.Skipped:
			Debug.LogWarning ("Video was skipped.");
			break;
		case ShowResult.Finished:
			VideoWatchedCompletely (videoReward);
			break;
		}
		Time.timeScale = 1;
	}

	#endregion

	#region Vungle Event Handling

	/// <summary>
	/// Rewards only a view that is marked complete and whose watched time equals the full duration,
	/// so a skipped or partial view pays nothing.
	/// </summary>
	void OnVungleAdFinishedEvent(AdFinishedEventArgs arg) {
		if (arg.IsCompletedView && arg.TotalDuration == arg.TimeWatched) {
			VideoWatchedCompletely (videoReward);
		}
	}

	void OnVungleAdPlayableEvent(bool playable) {
		isVungleCached = playable;
	}

	#endregion

	#region AppLovin Event Handling

	/// <summary>
	/// Matches substrings of the AppLovin event string. A reward approval pays out, and a hidden
	/// rewarded or hidden interstitial ad reloads that type so the next show has one ready.
	/// </summary>
	void onAppLovinEventReceived(string eventArgs) {
		if (eventArgs.Contains("REWARDAPPROVEDINFO")) {
			VideoWatchedCompletely (videoReward);
		} else if (eventArgs.Contains("HIDDENREWARDED")) {
			AppLovin.LoadRewardedInterstitial();
		} else if (eventArgs.Contains("HIDDENINTER")) {
			AppLovin.PreloadInterstitial();
		}
	}

	#endregion

	#region AdColony Event Handling

	void OnAdColonyVideoFinished(bool adWasShown) {
		Time.timeScale = 1;
	}

	/// <summary>
	/// The SDK's name and amount are ignored; success alone decides whether videoReward is paid.
	/// </summary>
	void OnAdColonyV4VCResult(bool success, string name, int amount) {
		if (success) {
			VideoWatchedCompletely (videoReward);
		} else {
			Debug.Log ("AdColony - V4VC FAILED!");
		}
	}

	#endregion

	#region Leadbolt Event Handling

	/// <summary>
	/// A Leadbolt video pays videoReward only when the view was completed.
	/// </summary>
	void OnLeadboltMediaFinished(bool viewCompleted) {
		if (viewCompleted)
			VideoWatchedCompletely (videoReward);
		else
			Debug.Log ("Leadbolt - Video not completed!!!");
	}

	#endregion

	/// <summary>
	/// Each key is read with the encrypted overload of SecurePlayerPrefs.GetString and an empty
	/// default, so a missing key leaves that ID empty.
	/// </summary>
	private void InitializeIDs() {
		admobBannerID = SecurePlayerPrefs.GetString (Constants.ADMOB_BANNER_ID, string.Empty);
		admobInterstitialID = SecurePlayerPrefs.GetString (Constants.ADMOB_INTER_ID, string.Empty);
		unityAdsID = SecurePlayerPrefs.GetString (Constants.UNITY_ADS_ID, string.Empty);
		chartboostAppID = SecurePlayerPrefs.GetString (Constants.CB_APP_ID, string.Empty);
		chartboostAppSignature = SecurePlayerPrefs.GetString (Constants.CB_APP_SIG, string.Empty);
		vungleAppID = SecurePlayerPrefs.GetString (Constants.VUNGLE_APP_ID, string.Empty);
		appLovinAppID = SecurePlayerPrefs.GetString (Constants.APP_LOVIN_APP_ID, string.Empty);
		adColonyAppID = SecurePlayerPrefs.GetString (Constants.AD_COLONY_APP_ID, string.Empty);
		leadboltAppID = SecurePlayerPrefs.GetString (Constants.LEADBOLT_APP_ID, string.Empty);
		unityRewardedVideoZoneID = SecurePlayerPrefs.GetString (Constants.UNITY_REWARDED_VIDEO_ZONE_KEY, string.Empty);
		adColonyVideoZoneID = SecurePlayerPrefs.GetString (Constants.AD_COLONY_VIDEO_ZONE_KEY, string.Empty);
		adColonyRewardedVideoZoneID = SecurePlayerPrefs.GetString (Constants.AD_COLONY_REWARDED_VIDEO_ZONE_KEY, string.Empty);
	}

	/// <summary>
	/// Tells Vungle when the app pauses and resumes; none of the other SDKs here gets such a call.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {
			Vungle.onPause ();
		} else {
			Vungle.onResume ();
		}
	}
}
