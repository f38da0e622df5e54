// Stand-in for Android Native's billing, notifications, dialogs and share sheet: no device, prints what a player would see.
using System;
using System.Collections.Generic;
using UnityEngine;
using static System.Console;

public class GoogleProductTemplate
{
    public string SKU, Title, Description, LocalizedPrice, PriceCurrencyCode;
    public float Price;
}

public class GooglePurchaseTemplate { public string SKU; }

public class BillingResult { public bool IsSuccess; public string Message; public GooglePurchaseTemplate Purchase; }

public class AndroidInventory
{
    internal List<string> Paid = new List<string>();
    public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
    public List<GooglePurchaseTemplate> Purchases => Paid.ConvertAll(s => new GooglePurchaseTemplate { SKU = s });
}

public class AndroidNativeSettings
{
    public static AndroidNativeSettings Instance { get; } = new AndroidNativeSettings();
    public string base64EncodedPublicKey;
}

public class AndroidInAppPurchaseManager
{
    public static event Action<BillingResult> ActionBillingSetupFinished, ActionRetrieveProducsFinished, ActionProductPurchased, ActionProductConsumed;
    public static AndroidInAppPurchaseManager Client { get; private set; } = new AndroidInAppPurchaseManager();
    public AndroidInventory Inventory { get; } = new AndroidInventory();

    static AndroidInAppPurchaseManager()
    {
        Host.Resetting += () =>
        {
            ActionBillingSetupFinished = ActionRetrieveProducsFinished = ActionProductPurchased = ActionProductConsumed = null;
            Client = new AndroidInAppPurchaseManager();
        };
    }

    AndroidInAppPurchaseManager() { }

    static BillingResult R(bool ok, string msg, string sku = null) =>
        new BillingResult { IsSuccess = ok, Message = msg, Purchase = sku == null ? null : new GooglePurchaseTemplate { SKU = sku } };

    // Only tests call this: the player has paid for sku, so the store reports it owned.
    public void MarkPaid(string sku)
    {
        if (!Inventory.Paid.Contains(sku)) Inventory.Paid.Add(sku);
    }

    public void AddProduct(string sku) => Inventory.Products.Add(new GoogleProductTemplate { SKU = sku });

    public void Connect() => Host.Post(() => ActionBillingSetupFinished?.Invoke(R(true, "OK")));

    public void RetrieveProducDetails() => Host.Post(() =>
    {
        foreach (var p in Inventory.Products)
        {
            // Titles and prices are fixed here (title is the SKU, $0.99 USD), unlike Android
            // Native, which fills them from Google Play.
            p.Title = p.Description = p.SKU;
            p.Price = 0.99f; p.LocalizedPrice = "$0.99"; p.PriceCurrencyCode = "USD";
        }
        ActionRetrieveProducsFinished?.Invoke(R(true, "OK"));
    });

    public void Purchase(string sku)
    {
        // Succeeds only for SKUs passed to MarkPaid, and no purchase screen appears, unlike Google
        // Play billing.
        bool paid = Inventory.Paid.Contains(sku);
        var p = Inventory.Products.Find(x => x.SKU == sku);
        WriteLine("[Store] Google Play: buy " + sku + " " + p?.LocalizedPrice + " -> " + (paid ? "paid" : "payment not made"));
        var r = R(paid, paid ? "OK" : "Payment was not made for " + sku, sku);
        Host.Post(() => ActionProductPurchased?.Invoke(r));
    }

    public void Consume(string sku)
    {
        var r = Inventory.Paid.Remove(sku) ? R(true, "OK", sku) : R(false, "Item not owned: " + sku, sku);
        Host.Post(() => ActionProductConsumed?.Invoke(r));
    }
}

public enum AndroidDialogResult { RATED, REMIND, DECLINED }

public class AndroidRateUsPopUp
{
    static readonly Stack<AndroidRateUsPopUp> open = new Stack<AndroidRateUsPopUp>();
    static AndroidRateUsPopUp() { Host.Resetting += () => open.Clear(); }
    string url;
    public event Action<AndroidDialogResult> ActionComplete;

    public static AndroidRateUsPopUp Create(string title, string message, string url)
    {
        WriteLine("[Dialog] " + title + " " + message + " [Rate] [Later] [No, thanks]");
        open.Push(new AndroidRateUsPopUp { url = url });
        return open.Peek();
    }

    public static void Answer(AndroidDialogResult result)
    {
        if (open.Count == 0) return;
        var p = open.Pop();
        WriteLine("[Dialog] Player answered " + result);
        if (result == AndroidDialogResult.RATED) Application.OpenURL(p.url);
        p.ActionComplete?.Invoke(result);
    }
}

public static class AndroidMessage
{
    public static void Create(string title, string message) => WriteLine("[Dialog] " + title + " " + message + " [Ok]");
}

public class AndroidNotificationBuilder
{
    internal string Text;

    public AndroidNotificationBuilder(int id, string title, string message, int timeSeconds) =>
        Text = "#" + id + " in " + timeSeconds + "s: " + title + " - " + message;

    /// <summary>
    /// The argument is ignored here. In Android Native it decides whether the notification appears
    /// while the app is in front.
    /// </summary>
    public void ShowIfAppIsForeground(bool show) { }
    public void SetBigPicture(Texture2D t) => Text += ", picture " + t.width + "x" + t.height;
    public void SetIconName(string name) { if (!string.IsNullOrEmpty(name)) Text += ", icon " + name; }
    public void SetSoundName(string name) { if (!string.IsNullOrEmpty(name)) Text += ", sound " + name; }
    public void SetVibration(bool on) { if (on) Text += ", vibrates"; }
}

public class AndroidNotificationManager
{
    /// <summary>
    /// Only prints here; nothing is scheduled, unlike Android Native, which posts a local
    /// notification.
    /// </summary>
    public void ScheduleLocalNotification(AndroidNotificationBuilder b) => WriteLine("[Notification] Scheduled " + b.Text);
    public void CancelAllLocalNotifications() => WriteLine("[Notification] All cancelled");
}

public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message, string packageNamePattern) =>
        WriteLine("[Share] " + caption + ": " + message);

    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern) =>
        WriteLine("[Share] " + caption + ": " + message + " + image " + texture.width + "x" + texture.height);
}
