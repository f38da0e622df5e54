/*
 * Register has to run before Boot. It binds scene names to builder methods on the host and builds
 * every prefab once, marking each as an asset before any script is added, so prefab scripts wake
 * only in copies. Each scene builder makes its roots inactive, adds scripts and fills their
 * serialized fields by reflection through Add and Set. It activates the roots only at the end, so
 * every Awake and OnEnable already sees its fields set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AdsSDK;
using CrossPromoSDK;
using GoogleMobileAds.Api;
using LocalNotifications;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// The scenes and prefabs that the Unity editor would hold, built in code: what the player loads.
public static class Scenes
{
    /// <summary>
    /// Serves both as AdsManager's gameID and as RateUs's androidAppID.
    /// </summary>
    public const string OwnAndroidID = "com.example.streetracer";
    /// <summary>
    /// Each script gets its own copy of this list, so edits to the Android list, the iOS list and
    /// this one stay apart.
    /// </summary>
    public static readonly List<string> SKUs = new List<string> { "com.example.streetracer.noads", "com.example.streetracer.car1", "com.example.streetracer.car2" };

    public static void Register()
    {
        // Scenes "1" and "2" build the same gameplay scene. The host keeps names in
        // first-registration order: Boot, UI_Scene, 1, 2.
        Host.AddScene("Boot", BootScene);
        Host.AddScene("UI_Scene", Menus);
        Host.AddScene("1", GamePlay);
        Host.AddScene("2", GamePlay);
        Interstitial("Prefabs/CrossPromoInterstitialLandscape");
        Interstitial("Prefabs/CrossPromoInterstitialPortrait");
        MoreGames();
        Popup();
    }

    /// Loads the first scene and runs frames until the game waits for the player.
    public static void Boot()
    {
        SceneManager.LoadScene("Boot");
        Host.RunUntilIdle();
    }

    //===================================================================================
    static void BootScene()
    {
        GameObject ads = Root("AdsManager");
        Add<AdsManager>(ads, "banners", new[] { new Banner { bannerSize = BannerSize.SmartBanner, bannerPosition = AdPosition.Bottom } },
            "videoReward", 50, "accountUsed", AccountTitle.CaldaTro, "gameID", OwnAndroidID);
        // Both SDKs declare a ServerData script, so each is named with its namespace and gets its
        // own server URL.
        Add<AdsSDK.ServerData>(ads, "serverURL", "dashboard/adSettings.json");

        GameObject audio = Root("AudioManager");
        // Music and sound effects get separate AudioSources on one object, and each clip is a bare
        // named AudioClip.
        Add<AudioManager>(audio, "musicSource", audio.AddComponent<AudioSource>(), "sfxSource", audio.AddComponent<AudioSource>(),
            "buttonClip", Clip("button"), "levelButtonClip", Clip("levelButton"), "gameOverClip", Clip("gameOver"),
            "gameCompleteClip", Clip("gameComplete"), "menuBGClip", Clip("menuMusic"), "gamePlayBGClip", Clip("gamePlayMusic"));

        GameObject crossPromo = Root("CrossPromoManager");
        Add<CrossPromoManager>(crossPromo, "gameGenre", GameGenreType.Racing, "CrossPromoID", 1001L);
        Add<CrossPromoSDK.ServerData>(crossPromo, "serverURL", "dashboard/crossPromos.json");

        GameObject popup = Root("GenericPopup");
        Add<GenericPopup>(popup, "popupPrefab", Resources.Load("Prefabs/Popup"));

        GameObject iap = Root("IAPController");
        Add<IAPController>(iap, "androidSecretKey", "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA", "androidSKU", new List<string>(SKUs), "iosProductID", new List<string>(SKUs));

        GameObject notifications = Root("LocalNotificationManager");
        // Set finds fields by exact name, so localNotifiactions must be spelled just so. The
        // delays are one hour (3600 s) and one day (86400 s).
        Add<LocalNotificationManager>(notifications, "icon", new Texture2D(512, 256) { name = "notificationIcon" }, "localNotifiactions", new List<LocalNotificationModel> {
            new LocalNotificationModel { title = "Your car is waiting!", message = "Come back and win the next race.", timeDelayInSeconds = 3600 },
            new LocalNotificationModel { title = "Daily reward", message = "Your free cash is ready.", timeDelayInSeconds = 86400, useCustomParams = true,
                customParams = new LocalNotificationSettings { isVibrationEnabled = true, soundName = "reward", iconName = "ic_reward" } } });

        GameObject rateUs = Root("RateUs");
        Add<RateUs>(rateUs, "iOSAppID", "101001", "androidAppID", OwnAndroidID);

        // Activation follows this order, so the AdsManager scripts wake first and RateUs last.
        foreach (GameObject root in new[] { ads, audio, crossPromo, popup, iap, notifications, rateUs }) root.SetActive(true);
    }

    //-----------------------------------------------------------------------------------
    static void Menus()
    {
        GameObject canvas = Root("Canvas");
        // Each menu is created hidden under the canvas.
        GameObject mainMenu = Child("MainMenu", canvas, false);
        Text mainMenuCash = Child("MainMenuCash", mainMenu).AddComponent<Text>();
        GameObject restoreButton = Child("RestoreButton", mainMenu);
        restoreButton.AddComponent<Button>();
        Add<PlatformSpecificButton>(restoreButton, "enableAndroid", false);

        GameObject heroMenu = Child("HeroSelectionMenu", canvas, false);
        Text heroMenuCash = Child("HeroMenuCash", heroMenu).AddComponent<Text>();

        GameObject levelsMenu = Child("LevelsMenu", canvas, false);
        Text levelMenuCash = Child("LevelMenuCash", levelsMenu).AddComponent<Text>();
        // Ten level buttons, named "1" to "10", each carry a LevelView.
        for (int i = 1; i <= 10; i++)
        {
            Child(i.ToString(), levelsMenu).AddComponent<LevelView>();
        }

        GameObject pausedMenu = Child("GamePausedMenu", canvas, false);
        GameObject levelClearMenu = Child("LevelClearMenu", canvas, false);
        GameObject gameOverMenu = Child("GameOverMenu", canvas, false);

        // UIManager is added after every menu and text it references exists. The three cross-promo
        // banners sit inside the pause, game-over and level-clear menus.
        Add<UIManager>(canvas, "mainMenu", mainMenu, "userHeroSelectionMenu", heroMenu, "levelsMenu", levelsMenu,
            "gamePausedMenu", pausedMenu, "levelClearMenu", levelClearMenu, "gameOverMenu", gameOverMenu,
            "loadingPanel", Child("LoadingPanel", canvas, false), "pauseMenuCrossPromo", BannerView("PauseMenuCrossPromo", pausedMenu),
            "gameOverCrossPromo", BannerView("GameOverCrossPromo", gameOverMenu), "gameWinCrossPromo", BannerView("GameWinCrossPromo", levelClearMenu),
            "levelWinText", Child("LevelWinText", levelClearMenu).AddComponent<Text>(),
            "mainMenuCash", mainMenuCash, "levelMenuCash", levelMenuCash, "heroMenuCash", heroMenuCash);
        canvas.SetActive(true);
    }

    //-----------------------------------------------------------------------------------
    static void GamePlay()
    {
        GameObject root = Root("GamePlay");
        // The gameplay canvas child is active, but nothing wakes until the root is activated
        // below.
        Add<GamePlayController>(root, "gamePlayCanvas", Child("GamePlayCanvas", root));
        root.SetActive(true);
    }

    //===================================================================================
    static void Interstitial(string path)
    {
        GameObject root = Prefab(path);
        // Each interstitial prefab carries its view and image loader on the root itself.
        Add<CrossPromoInterstitialAdView>(root, "imageLoader", ImageLoader(root));
    }

    static void MoreGames()
    {
        GameObject root = Prefab("Prefabs/CrossPromoMoreGames");
        // Seven list items, Item1 to Item7, each get their own image loader.
        LazyImageLoader[] items = new LazyImageLoader[7];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = ImageLoader(Child("Item" + (i + 1), root));
        }
        Add<CrossPromoListView>(root, "items", items);
    }

    static void Popup()
    {
        GameObject root = Prefab("Prefabs/Popup");
        PopupView view = Add<PopupView>(root, "headingText", Label("Heading", root), "bodyText", Label("Body", root));
        foreach (string side in new[] { "left", "middle", "right" })
        {
            GameObject button = Child(side + "Button", root);
            // Field names are built from the side, giving leftButton, leftButtonText and the same
            // for middle and right. Set is used because the view already exists.
            Set(view, side + "Button", button.AddComponent<Button>());
            Set(view, side + "ButtonText", Label(side + "ButtonText", button));
        }
    }

    static GameObject BannerView(string name, GameObject parent)
    {
        GameObject banner = Child(name, parent);
        Add<CrossPromoBannerAdView>(banner, "imageLoader", ImageLoader(banner));
        return banner;
    }

    //===================================================================================
    static GameObject Root(string name)
    {
        GameObject root = new GameObject(name);
        // The root stays inactive until the builder finishes, so scripts added to it do not wake
        // yet.
        root.SetActive(false);
        return root;
    }

    static GameObject Prefab(string path)
    {
        // The object takes the last path segment as its name: "Prefabs/Popup" gives "Popup", and a
        // path without a slash is used whole.
        GameObject root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Host.AddPrefab(path, root);
        return root;
    }

    static GameObject Child(string name, GameObject parent, bool active = true)
    {
        GameObject child = new GameObject(name);
        // The parent is set before the active flag, so while any ancestor is inactive the child's
        // scripts still wait.
        child.transform.SetParent(parent.transform);
        child.SetActive(active);
        return child;
    }

    static Text Label(string name, GameObject parent)
    {
        return Child(name, parent).AddComponent<Text>();
    }

    static LazyImageLoader ImageLoader(GameObject go)
    {
        return Add<LazyImageLoader>(go, "image", go.AddComponent<Image>());
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    /// Adds a script and sets its serialized fields (name, value, ...), as the editor's inspector does.
    static T Add<T>(GameObject go, params object[] fields) where T : Component, new()
    {
        T component = go.AddComponent<T>();
        // Arguments are read in pairs, a name at the even index and its value after it, so
        // ("videoReward", 50) sets videoReward to 50.
        for (int i = 0; i < fields.Length; i += 2)
        {
            Set(component, (string)fields[i], fields[i + 1]);
        }
        return component;
    }

    static void Set(Component component, string name, object value)
    {
        FieldInfo field = null;
        // GetField does not return a base class's private fields, so the walk climbs the class
        // chain until one declares the name. A name that none declares runs the walk into null and
        // throws.
        for (Type type = component.GetType(); field == null; type = type.BaseType)
        {
            field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        // The value must fit the field's type, or SetValue throws an ArgumentException.
        field.SetValue(component, value);
    }
}
