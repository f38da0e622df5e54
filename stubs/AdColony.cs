// Stand-in for the AdColony SDK: no network, prints what a player would see.
using System;

public static class AdColony
{
    static string[] z = { };
    public static event Action<bool> OnVideoFinished;
    public static event Action<bool, string, int> OnV4VCResult;
    public static void Configure(string version, string appId, params string[] zoneIds) =>
        z = string.IsNullOrEmpty(appId) ? new string[0] : zoneIds;
    public static bool IsVideoAvailable(string zone) => !string.IsNullOrEmpty(zone) && Array.IndexOf(z, zone) >= 0;
    public static bool IsV4VCAvailable(string zone) => IsVideoAvailable(zone);
    public static void ShowVideoAd(string zone) { if (Play("video", zone)) OnVideoFinished?.Invoke(true); }
    /// <summary>
    /// popup is ignored here, unlike AdColony, where it first shows a confirmation dialog.
    /// </summary>
    public static void ShowV4VC(bool popup, string zone) { if (Play("rewarded video", zone)) OnV4VCResult?.Invoke(true, zone, 1); }
    static bool Play(string kind, string zone)
    {
        bool s = IsVideoAvailable(zone);
        if (s) Console.WriteLine("[Ad] AdColony " + kind + " (zone " + zone + ")");
        return s;
    }
}
