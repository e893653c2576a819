// Stand-in for the maker's ads and device SDK (WJUtils); not its code.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class WJUtils
{
    public enum AdActions
    {
        BannerClicked,
        InterstitialClicked,
        GetFreeRewardVideoClicked,
        ModooResourceClicked,
    }

    public static Action onInterstitialStart;
    public static Action onInterstitialStop;
    public static Action<string, int> OnGetFreeRewardVideoStart;
    public static Action<string, int> OnGetFreeRewardVideoClose;
    public static Action<int> onAdsClick;

    #region test state
    public static bool InterstitialReady = true;
    public static bool RewardVideoReady = true;
    /// <summary>
    /// When set, a rewarded video is closed before its end and its key is not unlocked.
    /// </summary>
    public static bool RewardVideoCancelled;
    public static bool? GDPRAdsConsent { get; private set; }
    public static bool AdsRemoved { get; private set; }
    public static bool IsBannerShown { get; private set; }
    private static readonly HashSet<string> Set_Unlocked = new HashSet<string>();

    public static void Reset()
    {
        onInterstitialStart = onInterstitialStop = null;
        OnGetFreeRewardVideoStart = OnGetFreeRewardVideoClose = null;
        onAdsClick = null;
        InterstitialReady = RewardVideoReady = true;
        RewardVideoCancelled = AdsRemoved = IsBannerShown = false;
        GDPRAdsConsent = null;
        Set_Unlocked.Clear();
    }
    #endregion

    public static void setGDPRAdsConsent(bool consent)
    {
        GDPRAdsConsent = consent;
    }

    public static string GetDeviceUID()
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
        return Convert.ToHexString(hash).ToLowerInvariant();
    }

    #region banner
    public static void ShowBanner()
    {
        if (AdsRemoved) return;
        IsBannerShown = true;
    }

    public static void HideAds()
    {
        IsBannerShown = false;
    }

    public static void RemoveAds()
    {
        SetAdsRemoved(true);
    }

    public static void SetAdsRemoved(bool removed)
    {
        AdsRemoved = removed;
        if (removed) IsBannerShown = false;
    }
    #endregion

    #region interstitial and rewarded video
    public static bool IsInterstitialReady()
    {
        return InterstitialReady;
    }

    public static void ShowInterstitial()
    {
        if (!InterstitialReady) return;
        Debug.Log("[WJUtils] interstitial shown");
        onInterstitialStart?.Invoke();
        onInterstitialStop?.Invoke();
    }

    public static bool IsGetFreeRewardVideoReady()
    {
        return RewardVideoReady;
    }

    public static void PlayGetFreeRewardVideo(string key)
    {
        OnGetFreeRewardVideoStart?.Invoke(key, 0);
        if (RewardVideoCancelled)
        {
            Set_Unlocked.Remove(key);
        }
        else
        {
            Set_Unlocked.Add(key);
        }
        Debug.Log("[WJUtils] rewarded video " + key + (RewardVideoCancelled ? " cancelled" : " played to its end"));
        OnGetFreeRewardVideoClose?.Invoke(key, RewardVideoCancelled ? 0 : 1);
    }

    public static bool IsGetFreeUnlocked(string key)
    {
        return Set_Unlocked.Contains(key);
    }
    #endregion
}
