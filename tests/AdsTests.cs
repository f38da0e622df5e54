/*
 * Checks the ad flow through the game's commands. A rewarded video must add to the cash,
 * interstitials must take the first ready provider from the preference lists and pass over
 * networks with blanked ids, banners of each size must show, hide and be destroyed by index, and
 * More Games and Like Us must open their pages. Each test starts with Boot or BootWithout, drives
 * the game with Run, whose returned text the asserts search, and checks the managers' state.
 * Settings are changed by writing SecurePlayerPrefs and then calling AdsManager.Init again so the
 * new values are read.
 */
using AdsSDK;
using GoogleMobileAds.Api;
using Secure;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class AdsTests : GameTest
{
    [Fact]
    public void ARewardedVideoWatchedToTheEndPaysTheRewardIntoTheCash()
    {
        Boot();

        string printed = Run("UIManager.OnMainMenuEarnCashClicked");

        Assert.Contains("[Ad] Unity Ads rewarded video", printed);
        // Cash is 300 when no reward is paid, as the next test asserts, so 350 means one reward of
        // 50.
        Assert.Equal(350, UIManager.SharedInstance.PlayerCash);
        Assert.Contains("[Text] MainMenuCash = 350", printed);
        Assert.Contains("[Text] HeroMenuCash = 350", printed);

        // Blanking the Unity Ads rewarded zone and re-running Init sends the same request on to
        // AdColony.
        SecurePlayerPrefs.SetString(Constants.UNITY_REWARDED_VIDEO_ZONE_KEY, string.Empty);
        AdsManager.SharedInstance.Init();
        Assert.Contains("[Ad] AdColony rewarded video", Run("UIManager.OnMainMenuEarnCashClicked"));
    }

    [Fact]
    public void NoCashWithoutAReadyNetworkOrForASkippedOrFailedVideo()
    {
        // With adSettings.json withheld at boot, no rewarded video is available and asking for one
        // reports false.
        BootWithout("adSettings.json");
        Assert.False(AdsManager.SharedInstance.IsRewardedVideoAvailable());
        Assert.False(AdsManager.SharedInstance.ShowRewardedVideoAds());

        Run("UIManager.OnMainMenuEarnCashClicked");
        // Skipped and Failed results are sent straight to the AdsManager object. Neither may pay,
        // so the cash stays at 300.
        GameObject.Find("AdsManager").SendMessage("OnUnityRewardedVideoShown", ShowResult.Skipped);
        GameObject.Find("AdsManager").SendMessage("OnUnityRewardedVideoShown", ShowResult.Failed);
        Assert.Equal(300, UIManager.SharedInstance.PlayerCash);
    }

    [Fact]
    public void InterstitialsTakeTheFirstReadyProviderPassOverOnesWithoutAnIdAndFallBack()
    {
        Boot();
        // With the stored settings, Chartboost is the first ready network for interstitials, at
        // the Default location.
        Assert.Contains("[Ad] Chartboost interstitial (Default)", Run("AdsManager.ShowInterstitialAds"));

        // An empty Chartboost app id takes Chartboost out of the choice after Init, so AdMob
        // answers next.
        SecurePlayerPrefs.SetString(Constants.CB_APP_ID, string.Empty);
        AdsManager.SharedInstance.Init();
        Assert.Contains("[Ad] AdMob interstitial", Run("AdsManager.ShowInterstitialAds"));

        SecurePlayerPrefs.SetString(Constants.CB_APP_ID, "cb");
        // Each preference list now names a single network with an empty id. With Chartboost's id
        // restored, both the interstitial and the video interstitial end up as a Chartboost
        // interstitial at the CrossPromo location.
        SecurePlayerPrefs.SetString(Constants.INTER_PREF_KEY, AdsProvider.Leadbolt.ToString());
        SecurePlayerPrefs.SetString(Constants.LEADBOLT_APP_ID, string.Empty);
        SecurePlayerPrefs.SetString(Constants.VIDEO_PREF_KEY, AdsProvider.Vungle.ToString());
        SecurePlayerPrefs.SetString(Constants.VUNGLE_APP_ID, string.Empty);
        AdsManager.SharedInstance.Init();
        Assert.Contains("[Ad] Chartboost interstitial (CrossPromo)", Run("AdsManager.ShowInterstitialAds"));
        Assert.Contains("[Ad] Chartboost interstitial (CrossPromo)", Run("AdsManager.ShowVideoInterstitialAds"));

        // ShowAds may show a network ad or the landscape cross-promo interstitial; either output
        // passes.
        Assert.Matches(@"\[Ad\]|CrossPromoInterstitialLandscape shown", Run("AdsManager.ShowAds"));
        AdsManager.SharedInstance.DisableAllAds();
        Assert.DoesNotContain("[Ad]", Run("AdsManager.ShowInterstitialAds", "AdsManager.ShowVideoInterstitialAds", "AdsManager.ShowAds"));
    }

    [Fact]
    public void BannersOfEverySizeShowHideAndGoAndWaitWhileMoreGamesIsOpen()
    {
        Boot();
        // Six banner slots replace the configured ones before Init. The default Banner shows as a
        // SmartBanner at the bottom, and the Custom one uses its own 300x120.
        SetField(AdsManager.SharedInstance, "banners", new[] {
            new Banner(), new Banner { bannerSize = BannerSize.Banner, bannerPosition = AdPosition.Top },
            new Banner { bannerSize = BannerSize.IABBanner }, new Banner { bannerSize = BannerSize.Leaderboard },
            new Banner { bannerSize = BannerSize.MediumRectangle }, new Banner { bannerSize = BannerSize.Custom, width = 300, height = 120 } });
        AdsManager.SharedInstance.Init();

        string printed = Run("AdsManager.ShowBanner 0", "AdsManager.ShowBanner 1", "AdsManager.ShowBanner 2", "AdsManager.ShowBanner 3", "AdsManager.ShowBanner 4", "AdsManager.ShowBanner 5");
        Assert.Contains("SmartBanner at Bottom shown", printed);
        Assert.Contains("320x50 at Top shown", printed);
        Assert.Contains("468x60", printed);
        Assert.Contains("728x90", printed);
        Assert.Contains("300x250", printed);
        Assert.Contains("300x120", printed);

        Assert.Contains("hidden", Run("AdsManager.HideBanner 1"));
        Assert.Contains("destroyed", Run("AdsManager.DestoryBanner 1"));
        // Banner 1 was already destroyed, so of the six slots only five report hidden and five
        // report destroyed.
        Assert.Equal(5, Run("AdsManager.HideAllBanners").Split("hidden").Length - 1);
        Assert.Equal(5, Run("AdsManager.DestroyAllBanners").Split("destroyed").Length - 1);
        // Valid indexes run from 0 to 5. Indexes 6, -1 and 9 are each rejected with an error that
        // names the refused action.
        Assert.Contains("[Error] Banner Index is out of Range, not showing ads. Index = 6", Run("AdsManager.ShowBanner 6"));
        Assert.Contains("[Error] Banner Index is out of Range, not hiding ads. Index = -1", Run("AdsManager.HideBanner -1"));
        Assert.Contains("[Error] Banner Index is out of Range, not destroying ads. Index = 9", Run("AdsManager.DestoryBanner 9"));

        // While More Games is open, a banner request prints nothing. Pressing play closes the
        // list, banner 0 then appears, and the list is no longer shown.
        Assert.True(CrossPromoManager.SharedInstance.ShowMoreGamesIfLoaded());
        Assert.DoesNotContain("[Banner]", Run("AdsManager.ShowBanner 0"));
        Assert.Contains("SmartBanner at Bottom shown", Run("CrossPromoSDK.CrossPromoListView.OnPlayGameClicked"));
        Assert.False(Shown("CrossPromoMoreGames"));
    }

    [Fact]
    public void MoreGamesOpensThePublishersPageAndLikeUsTheFacebookPage()
    {
        Boot();

        Assert.Contains("[URL] https://play.google.com/store/apps/developer?id=Sample+Publisher+One", Run("UIManager.OnMainMenuMoreGamesClicked"));
        Assert.Contains("[URL] https://www.facebook.com/mirivio/", Run("UIManager.OnMainMenuLikeUsClicked"));

        // Switching accountUsed to RaldeRen changes the publisher page that ShowMoreGames opens.
        SetField(AdsManager.SharedInstance, "accountUsed", AccountTitle.RaldeRen);
        Assert.Contains("id=Sample+Publisher+Two", Run("AdsManager.ShowMoreGames"));
    }
}
