/*
 * Checks the cross-promo flow against the dashboard files. The loaded list must feed the
 * interstitial, the pause and win banners and the More Games list with other games of the game's
 * genre. A list holding only the game itself, or an unreachable server, must leave the game
 * running with no cross-promo and no error. Downloaded images are saved under persistentDataPath
 * and reused until the hash given for them changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CrossPromoSDK;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class CrossPromoTests : GameTest
{
    /// <summary>
    /// The dashboard id of the game itself, which must never be promoted.
    /// </summary>
    const long OwnGame = 1001;

    [Fact]
    public void TheServerListFeedsInterstitialsBannersAndMoreGamesWithOtherGamesOfTheGenre()
    {
        Boot();
        List<CrossPromoModel> games = (List<CrossPromoModel>)Field(CrossPromoManager.SharedInstance, "crossPromoAds");
        Assert.Equal(10, games.Count);
        // Ten games survive loading, and the entries with ids 1007 and 1011 are not among them.
        Assert.DoesNotContain(games, g => g.ID == 1007 || g.ID == 1011);

        Assert.True(CrossPromoManager.SharedInstance.ShowInterstitial());
        CrossPromoInterstitialAdView inter = (CrossPromoInterstitialAdView)Object.FindObjectOfType(typeof(CrossPromoInterstitialAdView));
        long shown = inter.Model.ID;
        Assert.Equal(GameGenreType.Racing, inter.Model.GameGenre);
        Assert.NotEqual(OwnGame, shown);
        // A second interstitial is refused while one is open. Clicking the open one opens its
        // store page and destroys the view, after which another one showing a different game is
        // allowed.
        Assert.False(CrossPromoManager.SharedInstance.ShowInterstitial());
        Assert.Contains("[URL] market://details?id=" + inter.Model.AndroidID, Run("CrossPromoSDK.CrossPromoInterstitialAdView.OnAdClicked"));
        // Unity's == on a destroyed object gives true against null, which is how this checks that
        // the view is gone.
        Assert.True(inter == null);
        Assert.True(CrossPromoManager.SharedInstance.ShowInterstitial());
        Assert.NotEqual(shown, ((CrossPromoInterstitialAdView)Object.FindObjectOfType(typeof(CrossPromoInterstitialAdView))).Model.ID);
        Run("CrossPromoSDK.CrossPromoInterstitialAdView.OnCloseClicked");
        // Closing also frees the slot, so another interstitial can show.
        Assert.True(CrossPromoManager.SharedInstance.ShowInterstitial());

        // The pause menu and the win screen get different games. Clicking the pause banner opens
        // the store and loads a new image, and its new game must differ from both the win banner's
        // game and the game itself.
        Run("UIManager.OnPauseGameClicked", "UIManager.ShowGameClear");
        CrossPromoBannerAdView pause = GameObject.Find("PauseMenuCrossPromo").GetComponent<CrossPromoBannerAdView>();
        CrossPromoBannerAdView win = GameObject.Find("GameWinCrossPromo").GetComponent<CrossPromoBannerAdView>();
        Assert.NotEqual(pause.Model.ID, win.Model.ID);
        string clicked = Run("PauseMenuCrossPromo.OnBannerClicked");
        Assert.Contains("[URL] market://details?id=", clicked);
        Assert.Contains("[Image] PauseMenuCrossPromo shows", clicked);
        Assert.DoesNotContain(pause.Model.ID, new[] { win.Model.ID, OwnGame });

        // The models the list view holds after InitAd: five Racing games, none of them the game
        // itself.
        List<CrossPromoModel> listed = (List<CrossPromoModel>)Field(Field(CrossPromoManager.SharedInstance, "crossPromoListView"), "models");
        Assert.Equal(5, listed.Count);
        Assert.All(listed, g => Assert.True(g.GameGenre == GameGenreType.Racing && g.ID != OwnGame));
        bool displayed = false;
        CrossPromoManager.SharedInstance.OnMoreGamesDisplayed = () => displayed = true;
        Assert.True(CrossPromoManager.SharedInstance.ShowMoreGamesIfLoaded());
        // Five models fill Item1 to Item5, and InitAd hides the remaining slots, so Item6 is not
        // shown.
        Assert.True(displayed && CrossPromoManager.SharedInstance.IsMoreGamesDisplayed() && Shown("Item5") && !Shown("Item6"));
        // Index 1 is the second model in the list.
        Assert.Contains("[URL] market://details?id=" + listed[1].AndroidID, Run("CrossPromoSDK.CrossPromoListView.OnItemClicked 1"));
        Run("CrossPromoSDK.CrossPromoListView.OnPlayGameClicked");
        displayed = false;
        // Once play has closed the list, it can be shown again, and OnMoreGamesDisplayed fires a
        // second time.
        Assert.True(CrossPromoManager.SharedInstance.ShowMoreGamesIfLoaded());
        Assert.True(displayed && CrossPromoManager.SharedInstance.IsMoreGamesDisplayed());
    }

    [Fact]
    public void AListWithNoOtherGameBootsWithNoInterstitialAndTheEmptyMoreGamesHidden()
    {
        // Keeps only the game's own entry from crossPromos.json, leaving nothing to promote.
        string ownGameOnly = new JArray(JArray.Parse(File.ReadAllText(Path.Combine(Dashboard, "crossPromos.json"))).Where(g => (long)g["_id"] == OwnGame)).ToString();

        // Boots on a task with a ten-second limit, so a boot that never finishes fails the test
        // instead of hanging it.
        Assert.True(Task.Run(() => BootWithout("crossPromos.json", ownGameOnly)).Wait(TimeSpan.FromSeconds(10)));
        Assert.False(CrossPromoManager.SharedInstance.ShowInterstitial());
        Assert.True(Shown("MainMenu") && !Shown("CrossPromoMoreGames"));
    }

    [Fact]
    public void AnUnreachableCrossPromoServerMeansNoCrossPromoAndNoCrash()
    {
        // With crossPromos.json withheld, no interstitial, banner or More Games may load, and
        // nothing may print an error.
        string printed = BootWithout("crossPromos.json") + Run("UIManager.OnPauseGameClicked");

        Assert.False(CrossPromoManager.SharedInstance.ShowInterstitial());
        Assert.False(CrossPromoManager.SharedInstance.LoadBannerAd(GameObject.Find("PauseMenuCrossPromo")));
        Assert.False(CrossPromoManager.SharedInstance.ShowMoreGamesIfLoaded());
        Assert.DoesNotContain("[Error]", printed);
    }

    [Fact]
    public void ImagesAreSavedThenServedFromDiskUntilTheirHashChanges()
    {
        Boot();
        // Boot has already saved the list image of game 1002, named by id and "_listItem", under
        // CrossPromoAds.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "CrossPromoAds", "1002_listItem")));
        Run("UIManager.OnPauseGameClicked");
        LazyImageLoader loader = GameObject.Find("PauseMenuCrossPromo").GetComponent<LazyImageLoader>();
        Image image = loader.GetComponent<Image>();
        string saved = Utility.GetImageDownloadPath("test"), hash = Utility.GetSHA1Hash(Path.Combine(Dashboard, "images", "banner.png"));
        // Builds an image resource named test that points at the dashboard's banner.png, with the
        // hash given as h.
        Func<string, ImageResource> resource = h => ImageResource.CreateObjectFromDictionary(
            new Dictionary<string, object> { { "_imgName", "test" }, { "imageURL", "dashboard/images/banner.png" }, { "hash", h } });

        image.sprite = null;
        // On a first load the image is downloaded, so the sprite stays empty until
        // Host.RunUntilIdle finishes the pending work. The saved file must then have the given
        // hash.
        loader.LoadImage(resource(hash));
        Assert.Null(image.sprite);
        Host.RunUntilIdle();
        Assert.Equal(hash, Utility.GetSHA1Hash(saved));

        image.sprite = null;
        // With the same hash, the saved file is used at once, so the sprite is set without running
        // the host. 640 is the width read from the PNG header.
        loader.LoadImage(resource(hash));
        Assert.Equal(640, image.sprite.texture.width);

        image.sprite = null;
        // A different hash deletes the saved file at once, and the next run downloads and saves it
        // again.
        loader.LoadImage(resource("changed"));
        Assert.False(File.Exists(saved));
        Host.RunUntilIdle();
        Assert.True(File.Exists(saved));
        Assert.NotNull(image.sprite);
    }
}
