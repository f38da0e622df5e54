// Stand-in for the Chartboost SDK: no network, prints what a player would see.
using System;
using System.Collections.Generic;

namespace ChartboostSDK;

public class CBLocation
{
    string n;
    CBLocation(string name) { n = name; }
    public static readonly CBLocation Default = new CBLocation("Default");
    public static CBLocation locationFromName(string name) => new CBLocation(name);
    public override string ToString() => n;
}

public static class Chartboost
{
    static bool ok;
    static readonly HashSet<string> c = new HashSet<string>();
    public static event Action<CBLocation, int> didCompleteRewardedVideo;
    public static void CreateWithAppId(string appId, string appSignature) { ok = !string.IsNullOrEmpty(appId); c.Clear(); }
    static string I(CBLocation l) => "interstitial (" + l + ")";
    static string R(CBLocation l) => "rewarded video (" + l + ")";
    static void Cache(string k) { if (ok && !k.EndsWith("()")) c.Add(k); }
    static bool Show(string k) { bool s = c.Remove(k); if (s) Console.WriteLine("[Ad] Chartboost " + k); return s; }
    public static void cacheInterstitial(CBLocation l) => Cache(I(l));
    public static bool hasInterstitial(CBLocation l) => c.Contains(I(l));
    public static void showInterstitial(CBLocation l) => Show(I(l));
    public static void cacheRewardedVideo(CBLocation l) => Cache(R(l));
    public static bool hasRewardedVideo(CBLocation l) => c.Contains(R(l));
    /// <summary>
    /// The reward is always 0 here, unlike Chartboost, which passes the amount set for the
    /// location.
    /// </summary>
    public static void showRewardedVideo(CBLocation l) { if (Show(R(l))) didCompleteRewardedVideo?.Invoke(l, 0); }
}
