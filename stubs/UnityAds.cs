// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): no network, prints what a player would see.
using System;

namespace UnityEngine.Advertisements;

public enum ShowResult { Failed, Skipped, Finished }

public class ShowOptions { public Action<ShowResult> resultCallback; }

public static class Advertisement
{
    static bool ready;
    public static bool isSupported => true;
    public static void Initialize(string appId) => ready = !string.IsNullOrEmpty(appId);
    public static bool IsReady() => ready;
    public static bool IsReady(string zone) => ready && !string.IsNullOrEmpty(zone);
    public static void Show() { if (ready) Console.WriteLine("[Ad] Unity Ads video"); }
    public static void Show(string zone, ShowOptions options)
    {
        if (!IsReady(zone)) return;
        Console.WriteLine("[Ad] Unity Ads rewarded video (zone " + zone + ")");
        // Always reports Finished; the real SDK can also report Skipped or Failed.
        options?.resultCallback?.Invoke(ShowResult.Finished);
    }
}
