// Stand-in for the Vungle SDK: no network, prints what a player would see.
using System;
using System.Collections.Generic;

/// <summary>
/// Fakes ads offline: a non-empty Android ID enables play; each play prints a line and raises both
/// events immediately.
/// </summary>
public class AdFinishedEventArgs
{
    public bool IsCompletedView { get; set; }
    public double TotalDuration { get; set; }
    public double TimeWatched { get; set; }
}

public static class Vungle
{
    static bool ok;
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;
    public static event Action<bool> adPlayableEvent;
    public static void init(string androidAppId, string iosAppId, string windowsAppId)
    {
        bool was = ok;
        ok = !string.IsNullOrEmpty(androidAppId);
        if (ok || was) adPlayableEvent?.Invoke(ok);
    }
    // incentivized: watched to the end; plain video: skipped after 5 s
    public static void playAdWithOptions(Dictionary<string, object> options)
    {
        if (!ok) return;
        bool r = options?.GetValueOrDefault("incentivized") is true;
        Console.WriteLine(r ? "[Ad] Vungle rewarded video" : "[Ad] Vungle video");
        onAdFinishedEvent?.Invoke(new AdFinishedEventArgs { IsCompletedView = r, TotalDuration = 15, TimeWatched = r ? 15 : 5 });
        adPlayableEvent?.Invoke(true);
    }
    public static void onPause() { }
    public static void onResume() { }
}
