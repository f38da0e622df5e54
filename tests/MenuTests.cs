/*
 * Boots the game through GameTest, drives the menus with command strings, and checks the printed
 * lines and which objects are shown. Boot reads the ad settings from the dashboard's data files,
 * stores them and starts the ad networks before the menu appears. BootWithout moves one file away,
 * or swaps in other content, for a single boot. Each test calls Boot before anything else.
 */
using AdsSDK;
using ChartboostSDK;
using Secure;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void BootStoresTheAdSettingsEncryptedStartsEveryNetworkAndShowsTheMenu()
    {
        string printed = Boot();

        // The banner ID reads back through SecurePlayerPrefs, but the raw PlayerPrefs value under
        // the same key is different, so it is stored encrypted.
        Assert.Equal("ca-app-pub-0000000000000000/1000000001", SecurePlayerPrefs.GetString(Constants.ADMOB_BANNER_ID));
        Assert.NotEqual("ca-app-pub-0000000000000000/1000000001", PlayerPrefs.GetString(Constants.ADMOB_BANNER_ID));
        Assert.Equal("UnityAds,AdColony,Chartboost,Vungle,AppLovin,Leadbolt", SecurePlayerPrefs.GetString(Constants.REWARDED_VIDEO_PREF_KEY));
        // One network's readiness is only kept in a private AdsManager field, so Field reads it by
        // reflection.
        Assert.True(Advertisement.IsReady("rewardedVideo") && Chartboost.hasInterstitial(CBLocation.Default) && AdColony.IsV4VCAvailable("vz0000000000000010")
            && AppLovin.HasPreloadedInterstitial() && AppTrackerUnitySDK.AppTrackerAndroid.isAdReady("inapp") && (bool)Field(AdsManager.SharedInstance, "isVungleCached"));
        Assert.Contains("[Scene] UI_Scene loaded", printed);
        Assert.Contains("[Text] MainMenuCash = 300", printed);
        Assert.Contains("[Banner] AdMob SmartBanner at Bottom shown", printed);
        Assert.True(Shown("MainMenu"));
    }

    [Fact]
    public void AnUnreachableSettingsServerLeavesTheLastStoredSettingsInForce()
    {
        // Only Host.Reset comes between this boot and the next, so the settings stored here are
        // what the next boot falls back on.
        Boot();
        Host.Reset();

        string printed = BootWithout("adSettings.json");

        Assert.True(Advertisement.IsReady());
        Assert.Contains("[Banner] AdMob SmartBanner at Bottom shown", printed);

        Host.Reset();
        // A reachable file that holds an HTML error page instead of settings must be handled like
        // a missing one.
        printed = BootWithout("adSettings.json", "<html>Service Unavailable</html>");
        Assert.Contains("[Scene] UI_Scene loaded", printed);
        Assert.True(Advertisement.IsReady("rewardedVideo"));
    }

    [Fact]
    public void MenusLeadFromPlayThroughHeroesAndLevelsIntoTheChosenEnvironmentAndBack()
    {
        Boot();

        // Play shows an ad on the way to hero selection, so at least one [Ad] line is printed.
        Assert.Contains("[Ad]", Run("UIManager.OnMainMenuPlayNextClicked"));
        Assert.True(Shown("HeroSelectionMenu") && !Shown("MainMenu"));
        Run("UIManager.OnUserHeroSelectionNextClicked");
        Assert.True(Shown("LevelsMenu"));
        Run("UIManager.OnLevelsMenuBackClicked");
        Assert.True(Shown("HeroSelectionMenu") && !Shown("LevelsMenu"));
        Run("UIManager.OnUserHeroSelectionBackClicked");
        Assert.True(Shown("MainMenu"));

        string printed = Run("UIManager.OnMainMenuPlayNextClicked", "UIManager.OnUserHeroSelectionNextClicked", "UIManager.environmentButton02");
        Assert.Equal(2, UIManager.SharedInstance.CurrentEnvironment);
        // The loading panel is shown before the scene load and hidden after it. Carriage returns
        // are removed so that the expected text, written with \n only, matches any console line
        // ending.
        Assert.Contains("[UI] LoadingPanel shown\n[Log] OnLevelsMenuNextClicked: load selected level with loading screen (if required).\n[Scene] 2 loaded\n[UI] LoadingPanel hidden", printed.Replace("\r", ""));
        Assert.True(Shown("GamePlayCanvas"));

        Assert.Contains("[Scene] 2 loaded", Run("UIManager.ShowGameClear", "UIManager.OnLevelClearPlayNextClicked"));
        Assert.Contains("[Scene] 2 loaded", Run("UIManager.OnPauseGameClicked", "UIManager.OnLevelRestartClicked"));
        // Restarting from pause must also close the pause menu and put timeScale back to 1, after
        // pause had set it to 0.
        Assert.False(Shown("GamePausedMenu"));
        Assert.Equal(1f, Time.timeScale);

        // After UI_Scene reloads, the only UIManager found is still SharedInstance.
        Assert.Contains("[Scene] UI_Scene loaded", Run("UIManager.OnMainMenuClicked"));
        Assert.True(Shown("MainMenu") && !Shown("GamePlay"));
        Assert.Same(UIManager.SharedInstance, Object.FindObjectOfType(typeof(UIManager)));

        // A value of 3 does not stick: CurrentEnvironment reads back as 1.
        UIManager.SharedInstance.CurrentEnvironment = 3;
        Assert.Equal(1, UIManager.SharedInstance.CurrentEnvironment);
    }

    [Fact]
    public void ALevelPickedIsRememberedForItsEnvironment()
    {
        Boot();
        Run("UIManager.OnMainMenuPlayNextClicked", "UIManager.OnUserHeroSelectionNextClicked");

        Assert.Contains("[Sound] levelButton", Run("7.OnLevelSelected"));
        // The level choice is saved in plain PlayerPrefs under a key that carries the environment
        // number, here 1.
        Assert.Equal(7, PlayerPrefs.GetInt("_CurrentSelectedLevel_1_"));

        // Level 11 is not kept as given: the value read back must be between 1 and 10.
        UIManager.SharedInstance.CurrentSelectedLevel = 11;
        Assert.InRange(UIManager.SharedInstance.CurrentSelectedLevel, 1, 10);
    }

    [Fact]
    public void PauseStopsTimeUntilResumeAndTheEndsOfALevelShowTheirMenus()
    {
        Boot();
        Run("UIManager.OnMainMenuPlayNextClicked", "UIManager.OnUserHeroSelectionNextClicked", "UIManager.environmentButton01");

        // Pause sets timeScale to 0, opens the pause menu, fills its cross-promotion image and
        // plays a video ad.
        string printed = Run("UIManager.OnPauseGameClicked");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("GamePausedMenu"));
        Assert.Contains("[Image] PauseMenuCrossPromo shows banner.png", printed);
        Assert.Contains("[Ad] Unity Ads video", printed);

        Run("UIManager.OnPauseMenuResumeClicked");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Shown("GamePlayCanvas") && !Shown("GamePausedMenu"));

        printed = Run("UIManager.ShowGameOver");
        Assert.Contains("[Sound] gameOver", printed);
        Assert.Contains("[Image] GameOverCrossPromo shows banner.png", printed);
        Assert.True(Shown("GameOverMenu") && !Shown("GamePlayCanvas"));

        printed = Run("UIManager.ShowGameClear");
        Assert.Contains("[Sound] gameComplete", printed);
        Assert.True(Shown("LevelClearMenu"));
    }

    [Fact]
    public void TheRestoreButtonIsHiddenOnAndroid()
    {
        // On Android the boot hides the restore button and prints that it did so.
        Assert.Contains("[UI] RestoreButton hidden", Boot());
        Assert.True(Shown("MainMenu") && !Shown("RestoreButton"));
    }
}
