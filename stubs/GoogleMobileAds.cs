// Stand-in for the Google Mobile Ads SDK: no network, prints what a player would see.
using System;

namespace GoogleMobileAds.Api;

public class AdRequest { public class Builder { public AdRequest Build() => new AdRequest(); } }

public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

public class AdSize
{
    string n;
    AdSize(string s) { n = s; }
    public AdSize(int width, int height) : this(width + "x" + height) { }
    public static readonly AdSize Banner = new AdSize(320, 50), IABBanner = new AdSize(468, 60),
        Leaderboard = new AdSize(728, 90), MediumRectangle = new AdSize(300, 250), SmartBanner = new AdSize("SmartBanner");
    public override string ToString() => n;
}

public class BannerView
{
    string tag;
    bool on;
    public BannerView(string adUnitId, AdSize size, AdPosition position) =>
        tag = string.IsNullOrEmpty(adUnitId) ? null : "[Banner] AdMob " + size + " at " + position + " ";
    public void LoadAd(AdRequest request) { on = tag != null; Show(); }
    public void Show() => Say("shown");
    public void Hide() => Say("hidden");
    public void Destroy() { Say("destroyed"); on = false; }
    void Say(string s) { if (on) Console.WriteLine(tag + s); }
}

public class InterstitialAd
{
    bool ok, ready;
    public InterstitialAd(string adUnitId) { ok = !string.IsNullOrEmpty(adUnitId); }
    /// <summary>
    /// The ad is ready at once whenever an ad unit id was given, while the real SDK loads over the
    /// network and can fail.
    /// </summary>
    public void LoadAd(AdRequest request) => ready = ok;
    public bool IsLoaded() => ready;
    public void Show() { if (ready) Console.WriteLine("[Ad] AdMob interstitial"); ready = false; }
}
