// Stand-in for the Leadbolt SDK: no network, prints what a player would see.
using System;
using System.Collections.Generic;

namespace AppTrackerUnitySDK;

public static class AppTrackerAndroid
{
    static bool ok;
    static readonly HashSet<string> c = new HashSet<string>();
    public static event Action<bool> onMediaFinishedEvent;
    /// <summary>
    /// autoCache is ignored here; placements are cached only through loadModuleToCache.
    /// </summary>
    public static void startSession(string appId, bool autoCache) { ok = !string.IsNullOrEmpty(appId); c.Clear(); }
    public static void loadModuleToCache(string placement) { if (ok && !string.IsNullOrEmpty(placement)) c.Add(placement); }
    public static bool isAdReady(string placement) => c.Contains(placement);
    public static void loadModule(string placement)
    {
        if (!c.Remove(placement)) return;
        bool v = placement == "video";
        Console.WriteLine("[Ad] Leadbolt " + (v ? "rewarded video" : "interstitial") + " (" + placement + ")");
        if (v) onMediaFinishedEvent?.Invoke(true);
    }
}
