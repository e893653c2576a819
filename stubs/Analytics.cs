// Stand-in for the maker's analytics SDKs (MagicTavern, DeltaDNA, RenveVan); not their code. Each
// event is written to the log as one line, e.g. "[MagicTavern] TrackADS interstitial 3 1 Cooldown".
using UnityEngine;

public static class MagicTavernHelper
{
    public enum ADS_FAILED
    {
        None,
        Cooldown,
        NetworkNotReachable,
        NotReady,
        UserCancel,
    }

    /// <summary>
    /// The level reported with ad events.
    /// </summary>
    public static int Level;

    public static void Track(string eventName, params object[] args)
    {
        Log("MagicTavern", eventName, args);
    }

    public static void TrackADS(string adType, int action, int source, ADS_FAILED failed)
    {
        Log("MagicTavern", "TrackADS", adType, action, source, failed);
    }

    internal static void Log(string sdk, string eventName, params object[] args)
    {
        Debug.Log("[" + sdk + "] " + eventName + (args.Length > 0 ? " " + string.Join(" ", args) : ""));
    }
}

public static class DeltaDNAEventHelper
{
    public static void TrackInterstitialEvent(int level, string adPos)
    {
        MagicTavernHelper.Log("DeltaDNA", "Interstitial", level, adPos);
    }

    public static void TrackRewardedVideoEvent(int level, string adPos, string currencyId, int amount)
    {
        MagicTavernHelper.Log("DeltaDNA", "RewardedVideo", level, adPos, currencyId, amount);
    }
}

public static class RenveVanHelper
{
    public static void Track(string eventName, params object[] args)
    {
        MagicTavernHelper.Log("RenveVan", eventName, args);
    }
}
