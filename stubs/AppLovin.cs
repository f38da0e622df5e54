// Stand-in for the AppLovin SDK: no network, prints what a player would see.
using System;

public static class AppLovin
{
    static string who, key;
    static bool ok, inter, rew;
    public static void SetUnityAdListener(string gameObjectName) => who = gameObjectName;
    public static void SetSdkKey(string sdkKey) => key = sdkKey;
    public static void InitializeSdk() { ok = !string.IsNullOrEmpty(key); inter = rew = false; }
    /// <summary>
    /// Readiness is set at once here, with no network load, unlike AppLovin's asynchronous preload.
    /// </summary>
    public static void PreloadInterstitial() => inter = ok;
    public static bool HasPreloadedInterstitial() => inter;
    public static void LoadRewardedInterstitial() => rew = ok;
    public static bool IsIncentInterstitialReady() => rew;
    public static void ShowInterstitial() { if (inter) { inter = false; Play("interstitial", "HIDDENINTER"); } }
    public static void ShowRewardedInterstitial() { if (rew) { rew = false; Play("rewarded video", "REWARDAPPROVEDINFO", "HIDDENREWARDED"); } }
    static void Play(string kind, params string[] events)
    {
        Console.WriteLine("[Ad] AppLovin " + kind);
        foreach (var e in events)
            if (who != null) UnityEngine.GameObject.Find(who)?.SendMessage("onAppLovinEventReceived", e);
    }
}
