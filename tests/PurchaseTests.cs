/*
 * Tests in-app purchases. Each test marks a product as paid on the Android store client, or on
 * PaymentManager for restores, then runs the purchase or restore command and checks the
 * PlayerPrefs flags the game sets. Scenes.SKUs is indexed with 0 for no-ads, 1 for the car bought
 * as non-consumable and 2 for the car bought as consumable.
 */
using SA.IOSNative.StoreKit;
using UnityEngine;
using Xunit;

public class PurchaseTests : GameTest
{
    [Fact]
    public void NoAdsIsRefusedUnpaidAndOncePaidStopsBannersAndInterstitials()
    {
        Boot();

        // Before payment the purchase fails, noads stays 0 and interstitials still show.
        Assert.Contains("[Log] InApp Purchase Failed", Run("UIManager.OnNoAdsButton"));
        Assert.Equal(0, PlayerPrefs.GetInt("noads"));
        Assert.Contains("[Ad]", Run("AdsManager.ShowInterstitialAds"));

        // After SKU 0 is paid, the same button prints a destruction and sets noads to 1. From then
        // on neither interstitials nor banner 0 print any ad.
        AndroidInAppPurchaseManager.Client.MarkPaid(Scenes.SKUs[0]);
        Assert.Contains("destroyed", Run("UIManager.OnNoAdsButton"));
        Assert.Equal(1, PlayerPrefs.GetInt("noads"));
        Assert.DoesNotContain("[Ad]", Run("AdsManager.ShowInterstitialAds", "AdsManager.ShowBanner 0"));
    }

    [Fact]
    public void PaidCarsUnlockAndPaidConsumablesAreConsumed()
    {
        Boot();
        AndroidInAppPurchaseManager.Client.MarkPaid(Scenes.SKUs[1]);
        AndroidInAppPurchaseManager.Client.MarkPaid(Scenes.SKUs[2]);

        Run("IAPController.PurchaseNonConsumableProduct 1");
        Assert.Equal(1, PlayerPrefs.GetInt("_currentCar1"));
        Assert.Contains(Scenes.SKUs[1], AndroidInAppPurchaseManager.Client.Inventory.Purchases.ConvertAll(p => p.SKU));

        // The consumable is consumed right after purchase: the car flag is set, but the SKU leaves
        // the inventory. Buying again finds nothing paid, so nothing is consumed.
        Assert.Contains("[Log] OnAndroidProductConsumed " + Scenes.SKUs[2], Run("IAPController.PurchaseConsumableProduct 2"));
        Assert.Equal(1, PlayerPrefs.GetInt("_currentCar2"));
        Assert.DoesNotContain(Scenes.SKUs[2], AndroidInAppPurchaseManager.Client.Inventory.Purchases.ConvertAll(p => p.SKU));

        Assert.DoesNotContain("Consumed", Run("IAPController.PurchaseConsumableProduct 2"));
    }

    [Fact]
    public void APurchaseOwnedAtStartIsAwardedAndTheRestoreButtonReportsRestoredOnes()
    {
        // Because SKU 0 is paid before boot, the start finds it in the inventory and awards no-ads
        // without any button press.
        AndroidInAppPurchaseManager.Client.MarkPaid(Scenes.SKUs[0]);
        Boot();
        Assert.Equal(1, PlayerPrefs.GetInt("noads"));

        // Restore changes nothing until PaymentManager holds SKU 2 as paid; after that, the same
        // restore sets _currentCar2.
        Run("UIManager.OnRestoreIAPsButton");
        Assert.Equal(0, PlayerPrefs.GetInt("_currentCar2"));
        PaymentManager.Instance.MarkPaid(Scenes.SKUs[2]);
        Run("UIManager.OnRestoreIAPsButton");
        Assert.Equal(1, PlayerPrefs.GetInt("_currentCar2"));
    }

    [Fact]
    public void ProductDetailsComeFromTheStoresListByIndexOrId()
    {
        Boot();

        // Lookup by index follows the order of Scenes.SKUs and includes the store's localized
        // price. An unknown ID returns a product whose productId is null, not a null product.
        IAPProduct car = IAPController.SharedController.GetProductDetails(1);
        Assert.Equal(Scenes.SKUs[1], car.productId);
        Assert.Equal("$0.99", car.localizedPrice);
        Assert.Equal(Scenes.SKUs[2], IAPController.SharedController.GetProductDetails(Scenes.SKUs[2]).productId);
        Assert.Null(IAPController.SharedController.GetProductDetails("unknown").productId);
    }
}
