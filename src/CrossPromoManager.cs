/*
 * Singleton that fetches cross-promotion games through ServerData, narrows them to the configured
 * genre, and builds an interstitial view and a "more games" list view from Resources prefabs. Each
 * view reports back through events: a cached event sets a flag, a shown event clears or sets
 * state, and ShowInterstitial and ShowMoreGamesIfLoaded act only when their flag is set. Callers
 * supply banner views through LoadBannerAd. These are tracked by the ID of the game each one
 * shows, so no game appears in two banners, and a clicked banner is refilled with another game.
 * Start must run before any banner is loaded, and the pickers read genreBasedCrossPromoAds, which
 * is built only after a successful load.
 */
using CrossPromoSDK;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CrossPromoManager : MonoBehaviour
{
    /// <summary>
    /// Raised after the list's play-game button hides the list view.
    /// </summary>
    public Action OnMoreGamesPlayGameClicked;

    /// <summary>
    /// Raised each time the list view reports it was shown.
    /// </summary>
    public Action OnMoreGamesDisplayed;

    [SerializeField]
    private GameGenreType gameGenre;

    /// <summary>
    /// ID of the running game; every picker skips entries with this ID so the game never promotes
    /// itself.
    /// </summary>
    [SerializeField]
    private long CrossPromoID;

    /// <summary>
    /// Null until ServerData reports; an empty list after a failed load.
    /// </summary>
    private List<CrossPromoModel> crossPromoAds;

    /// <summary>
    /// Entries of crossPromoAds whose genre equals gameGenre; a picker uses this list only when it
    /// holds more than five entries.
    /// </summary>
    private List<CrossPromoModel> genreBasedCrossPromoAds;

    private CrossPromoInterstitialAdView crossPromoInter = null;

    /// <summary>
    /// Set by the interstitial's cached event and cleared by its shown event; ShowInterstitial
    /// needs it set.
    /// </summary>
    private bool isCrossPromoInterCached = false;

    /// <summary>
    /// Keys are the IDs of games currently in a banner, and GetBannerCrossPromo uses them as the
    /// set to avoid.
    /// </summary>
    private Dictionary<long, CrossPromoBannerAdView> crossPromoBanners = null;

    private CrossPromoListView crossPromoListView = null;

    private bool isCrossPromoListCached = false;

    private bool isCrossPromoListDisplayed = false;

    private static CrossPromoManager _instance = null;

    public static CrossPromoManager SharedInstance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// The first instance becomes the shared one and survives scene loads; any later copy destroys
    /// its whole GameObject at once, so a reloaded scene doesn't produce a second manager.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Both handlers are attached before Init starts the download so neither result event is
        // missed.
        ServerData.SharedInstance.OnDataLoadedSuccess += OnDataLoadedSuccessEventHandler;
        ServerData.SharedInstance.OnDataLoadedFailed += OnDataLoadedFailedEventHandler;
        ServerData.SharedInstance.Init();

        crossPromoBanners = new Dictionary<long, CrossPromoBannerAdView>();
    }

    /// <summary>
    /// Always landscape, so CacheInterstitial always loads the landscape prefab.
    /// </summary>
    public bool IsDeviceOrientationLandscape()
    {
        return true;
    }

    /// <summary>
    /// Returns false without showing when the "noads" preference is 1 or no interstitial has
    /// finished caching. After a show, the shown event clears the flag and the closed event caches
    /// the next one.
    /// </summary>
    public bool ShowInterstitial()
    {
        if (PlayerPrefs.GetInt("noads", 0) == 1)
        {
            return false;
        }

        if (isCrossPromoInterCached && crossPromoInter != null)
        {
            crossPromoInter.ShowAd();
            return true;
        }

        return false;
    }

    /// <summary>
    /// viewGO must carry a CrossPromoBannerAdView. Returns false and leaves the view untouched when
    /// the picker finds no game that isn't already in a banner.
    /// </summary>
    public bool LoadBannerAd(GameObject viewGO)
    {
        CrossPromoBannerAdView bannerView = viewGO.GetComponent<CrossPromoBannerAdView>();
        CrossPromoModel banner = GetBannerCrossPromo();
        if (banner != null)
        {
            // A reused view is still registered under the ID of the model it shows, so that entry
            // is removed and its handlers detached before they are attached again below.
            if (crossPromoBanners.ContainsValue(bannerView)) //remove if any of the new banner is same as old one
            {
                crossPromoBanners[bannerView.Model.ID].OnCrossPromoBannerClicked -= OnCrossPromoBannerClickedEvent;
                crossPromoBanners[bannerView.Model.ID].OnCrossPromoBannerShown -= OnCrossPromoBannerShownEvent;
                crossPromoBanners.Remove(bannerView.Model.ID);
            }

            // Add throws on a duplicate key, but the picker never returns an ID already in the
            // dictionary.
            crossPromoBanners.Add(banner.ID, bannerView);
            bannerView.OnCrossPromoBannerClicked += OnCrossPromoBannerClickedEvent;
            bannerView.OnCrossPromoBannerShown += OnCrossPromoBannerShownEvent;
            bannerView.InitAd(banner);
            return true;
        }

        return false;
    }

    public bool ShowMoreGamesIfLoaded()
    {
        if (isCrossPromoListCached && crossPromoListView != null)
        {
            // The GameObject is reactivated because OnPlayGameClicked deactivates it.
            crossPromoListView.gameObject.SetActive(true);
            crossPromoListView.ShowAd();
            return true; ;
        }

        return false;
    }

    public bool IsMoreGamesDisplayed()
    {
        return this.isCrossPromoListDisplayed;
    }

    /// <summary>
    /// Does nothing while a cached interstitial is still waiting to be shown. The picker runs
    /// before crossPromoInter is cleared, so it can skip the game the previous interstitial showed.
    /// When nothing qualifies, crossPromoInter stays null and ShowInterstitial keeps returning
    /// false.
    /// </summary>
    private void CacheInterstitial()
    {
        if (!isCrossPromoInterCached)
        {
            CrossPromoModel crossPromoAd = GetInterstitialCrossPromo();
            crossPromoInter = null;

            if (crossPromoAd != null)
            {
                string prefabPath = IsDeviceOrientationLandscape() ? "Prefabs/CrossPromoInterstitialLandscape" : "Prefabs/CrossPromoInterstitialPortrait";
                GameObject prefabGO = Resources.Load(prefabPath) as GameObject;
                GameObject childUI = Utility.CreateChildUI(prefabGO, transform);

                crossPromoInter = childUI.GetComponent<CrossPromoInterstitialAdView>();
                crossPromoInter.OnCrossPromoInterCached += OnCrossPromoInterCachedEvent;
                crossPromoInter.OnCrossPromoInterShown += OnCrossPromoInterShownEvent;
                crossPromoInter.OnCrossPromoInterClosed += OnCrossPromoInterClosedEvent;
                crossPromoInter.InitAd(crossPromoAd);
            }
        }
    }

    /// <summary>
    /// The list prefab is instantiated even when GetListCrossPromos returns an empty list.
    /// </summary>
    private void CacheListView()
    {
        if (!isCrossPromoListCached)
        {
            List<CrossPromoModel> crossPromoAds = GetListCrossPromos();
            crossPromoListView = null;

            GameObject prefabGO = Resources.Load("Prefabs/CrossPromoMoreGames") as GameObject;
            GameObject childUI = Utility.CreateChildUI(prefabGO, transform);

            crossPromoListView = childUI.GetComponent<CrossPromoListView>();
            crossPromoListView.OnCrossPromoListCached += OnCrossPromoListCachedHandler;
            crossPromoListView.OnCrossPromoListShown += OnCrossPromoListShownHandler;
            crossPromoListView.OnCrossPromoListClicked += OnCrossPromoListClickedHandler;
            crossPromoListView.OnCrossPromoPlayGameClicked += OnPlayGameClicked;
            crossPromoListView.InitAd(crossPromoAds);
        }
    }

    /// <summary>
    /// Walks the list cyclically from a random start, for at most one full pass. Returns the first
    /// entry that is neither the current interstitial's game nor the running game, or null if none
    /// qualifies. Example: 4 entries and start 2 check indexes 2, 3, 0, 1.
    /// </summary>
    private CrossPromoModel GetInterstitialCrossPromo()
    {
        if(crossPromoAds.Count <= 0)
        {
            return null;
        }

        int crossPromoAdIndex = -1;
        CrossPromoModel crossPromoAd = null;

        List<CrossPromoModel> targetList = null;
        if (genreBasedCrossPromoAds.Count > 5)
        {
            targetList = genreBasedCrossPromoAds;
        }
        else
        {
            targetList = crossPromoAds;
        }

        crossPromoAdIndex = UnityEngine.Random.Range(0, targetList.Count);
        int checkedCount = 0;
        while (crossPromoAd == null && checkedCount++ < targetList.Count)
        {
            if (crossPromoInter == null || crossPromoInter.Model.ID != targetList[crossPromoAdIndex].ID)
            {
                if (targetList[crossPromoAdIndex].ID != CrossPromoID)
                {
                    crossPromoAd = targetList[crossPromoAdIndex];
                }
            }
            // The index is incremented first, then taken modulo the count, so it wraps to 0 after
            // the last entry.
            crossPromoAdIndex = ++crossPromoAdIndex % targetList.Count;
        }

        return crossPromoAd;
    }

    /// <summary>
    /// Returns null before data loads, or once the banners hold at least one fewer game than the
    /// full list. Otherwise it walks cyclically from a random start with no pass limit. With
    /// distinct IDs, the count checks leave at least two unused entries, so at least one that isn't
    /// the running game is found.
    /// </summary>
    private CrossPromoModel GetBannerCrossPromo()
    {
        if (crossPromoAds == null || crossPromoBanners.Count >= crossPromoAds.Count - 1)
        {
            return null;
        }

        int crossPromoAdIndex = -1;
        CrossPromoModel crossPromoAd = null;

        List<CrossPromoModel> targetList = null;
        // The genre list is used only if it has more than five entries and at least two more than
        // there are banners.
        if (genreBasedCrossPromoAds.Count > 5 && genreBasedCrossPromoAds.Count - 1 > crossPromoBanners.Count)
        {
            targetList = genreBasedCrossPromoAds;
        }
        else
        {
            targetList = crossPromoAds;
        }

        crossPromoAdIndex = UnityEngine.Random.Range(0, targetList.Count);
        while (crossPromoAd == null)
        {
            if (!crossPromoBanners.ContainsKey(targetList[crossPromoAdIndex].ID) && targetList[crossPromoAdIndex].ID != CrossPromoID)
            {
                crossPromoAd = targetList[crossPromoAdIndex];
            }
            crossPromoAdIndex = ++crossPromoAdIndex % targetList.Count;
        }

        return crossPromoAd;
    }

    /// <summary>
    /// Returns up to seven entries without the running game. With seven or fewer candidates, it
    /// copies the whole list and drops the running game if present. Otherwise it wraps forward from
    /// a random start. Example: 10 entries and start 8 take 8, 9, 0, 1, 2, 3, 4 when none is the
    /// running game.
    /// </summary>
    private List<CrossPromoModel> GetListCrossPromos()
    {
        List<CrossPromoModel> targetList = null;
        if (genreBasedCrossPromoAds.Count > 5)
        {
            targetList = genreBasedCrossPromoAds;
        }
        else
        {
            targetList = crossPromoAds;
        }

        List<CrossPromoModel> listCrossPromos = new List<CrossPromoModel>();
        if (targetList.Count <= 7)
        {
            listCrossPromos.AddRange(targetList);

            int currentGameIndex = -1;
            for (int i = 0; i < listCrossPromos.Count; i++)
            {
                if (listCrossPromos[i].ID == CrossPromoID)
                {
                    currentGameIndex = i;
                }
            }
            if (currentGameIndex != -1)
            {
                listCrossPromos.RemoveAt(currentGameIndex);
            }
        }
        else
        {
            int randomFirstIndex = UnityEngine.Random.Range(0, targetList.Count);
            CrossPromoModel crossPromo = null;
            for (int i = 0; i < 7; i++)
            {
                crossPromo = targetList[randomFirstIndex % targetList.Count];
                if (crossPromo.ID != CrossPromoID)
                {
                    listCrossPromos.Add(crossPromo);
                }
                else
                {
                    // Undoing the step means a skipped running game doesn't count toward the
                    // seven; with more than seven entries, enough others always remain.
                    i--;
                }
                randomFirstIndex++;
            }
        }

        return listCrossPromos;
    }

    /// <summary>
    /// A new list is built each time, so calling this again replaces the previous subset.
    /// </summary>
    private void FilterByGameGenre()
    {
        genreBasedCrossPromoAds = new List<CrossPromoModel>();
        for (int i = 0; i < crossPromoAds.Count; i++)
        {
            if (crossPromoAds[i].GameGenre == gameGenre)
            {
                genreBasedCrossPromoAds.Add(crossPromoAds[i]);
            }
        }
    }

    #region EventHandlers
    /// <summary>
    /// Filtering must come before both Cache calls because the pickers read
    /// genreBasedCrossPromoAds.
    /// </summary>
    private void OnDataLoadedSuccessEventHandler(List<CrossPromoModel> list)
    {
        ServerData.SharedInstance.OnDataLoadedSuccess -= OnDataLoadedSuccessEventHandler;
        crossPromoAds = list;

        FilterByGameGenre();

        CacheInterstitial();
        CacheListView();
    }

    /// <summary>
    /// Nothing is cached and genreBasedCrossPromoAds stays null. The empty list makes
    /// GetBannerCrossPromo return null, and the success handler stays attached.
    /// </summary>
    private void OnDataLoadedFailedEventHandler()
    {
        ServerData.SharedInstance.OnDataLoadedFailed -= OnDataLoadedFailedEventHandler;
        this.crossPromoAds = new List<CrossPromoModel>();
    }

    /// <summary>
    /// Each view handler detaches itself, so it runs once per subscription.
    /// </summary>
    private void OnCrossPromoInterCachedEvent()
    {
        crossPromoInter.OnCrossPromoInterCached -= OnCrossPromoInterCachedEvent;

        isCrossPromoInterCached = true;
    }

    private void OnCrossPromoInterShownEvent()
    {
        crossPromoInter.OnCrossPromoInterShown -= OnCrossPromoInterShownEvent;

        isCrossPromoInterCached = false;
    }

    /// <summary>
    /// Closing caches a new interstitial, which avoids the game just shown.
    /// </summary>
    private void OnCrossPromoInterClosedEvent(bool isClickedOnAd)
    {
        crossPromoInter.OnCrossPromoInterClosed -= OnCrossPromoInterClosedEvent;

        CacheInterstitial();
    }

    /// <summary>
    /// adKey must still be in the dictionary, or the indexer throws KeyNotFoundException.
    /// </summary>
    private void OnCrossPromoBannerShownEvent(long adKey)
    {
        crossPromoBanners[adKey].OnCrossPromoBannerShown -= OnCrossPromoBannerShownEvent;

        Utility.Log("CrossPromoManager", "OnCrossPromoBannerShownEvent", "Banner Displayed");
    }

    /// <summary>
    /// The clicked banner is removed before reloading, so LoadBannerAd treats its view as new and
    /// picks a replacement; the clicked game's ID is freed and may be picked again.
    /// </summary>
    private void OnCrossPromoBannerClickedEvent(long adKey)
    {
        crossPromoBanners[adKey].OnCrossPromoBannerClicked -= OnCrossPromoBannerClickedEvent;
        CrossPromoBannerAdView bannerAdView = crossPromoBanners[adKey];
        crossPromoBanners.Remove(adKey);

        LoadBannerAd(bannerAdView.gameObject);
    }

    private void OnCrossPromoListCachedHandler()
    {
        crossPromoListView.OnCrossPromoListCached -= OnCrossPromoListCachedHandler;
        isCrossPromoListCached = true;
    }

    private void OnCrossPromoListShownHandler()
    {
        crossPromoListView.OnCrossPromoListShown -= OnCrossPromoListShownHandler;
        isCrossPromoListDisplayed = true;

        if (OnMoreGamesDisplayed != null)
        {
            OnMoreGamesDisplayed();
        }
    }

    private void OnCrossPromoListClickedHandler(long id)
    {
        crossPromoListView.OnCrossPromoListClicked -= OnCrossPromoListClickedHandler;
    }

    /// <summary>
    /// The shown handler detached itself when it ran, so re-attaching it here lets the next
    /// ShowMoreGamesIfLoaded raise OnMoreGamesDisplayed again.
    /// </summary>
    private void OnPlayGameClicked()
    {
        this.crossPromoListView.gameObject.SetActive(false);
        this.isCrossPromoListDisplayed = false;
        this.crossPromoListView.OnCrossPromoListShown += OnCrossPromoListShownHandler;
        if (OnMoreGamesPlayGameClicked != null)
        {
            OnMoreGamesPlayGameClicked();
        }
    }
    #endregion
}
