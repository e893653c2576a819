/*
 * Gates and shows interstitial and rewarded-video ads through WJUtils, and reports each play,
 * finish, failure and click to MagicTavernHelper.TrackADS. A Show call stores the content type and
 * its start and close callbacks in static fields. The WJUtils events that Awake subscribed then
 * reach the matching handler, which tracks the event, runs the stored callback once and clears it.
 * There is only one start slot and one close slot per ad kind, so each request replaces the
 * callbacks of the one before. Interstitials are also limited by the no-ads flag, a minimum level
 * and a real-time cooldown that is stamped when an interstitial starts and again when it closes.
 */
using UnityEngine;
using TORVILOR;

public class AdsManager : MonoBehaviour
{
    public static bool ShowAdsOnSceneLoaded = false;

    /// <summary>
    /// Content type of the most recent ShowInsertAds call. The start, close and click handlers all
    /// report it, so an interstitial event is credited to whatever was requested last.
    /// </summary>
    static EInserType m_InsertType;
    /// <summary>
    /// Minimum seconds of real time between interstitials, measured from Time_Last_InsertAds. Init
    /// can replace it.
    /// </summary>
    static float ADS_CD_INSERT = 22f;//22s
    static float ADS_CD_INSERT_BACK = 300f;//5mins

    /// <summary>
    /// Real-time stamp written when an interstitial starts and again when it closes, so the
    /// cooldown runs from the later of the two. Because it starts at 0, a request made within the
    /// first ADS_CD_INSERT seconds after launch also falls inside the cooldown.
    /// </summary>
    public static float Time_Last_InsertAds = 0;
    /// <summary>
    /// ShowInsertAds refuses interstitials while GameData.GetLevelIndex() is below this value. At
    /// 0, no non-negative level is blocked.
    /// </summary>
    static int ADS_START_LEVEL_INSERT = 0;//国内版关卡加入不出插屏

    /// <summary>
    /// One-shot action that OnSceneLoaded runs on the next scene load and then clears. Assign it
    /// before loading a scene.
    /// </summary>
    public static System.Action OnSceneLoadAds;
    static ModooAdsSource m_ModooAdsSource;

    public enum EAdsType
    {
        interstitial,
        rewardedVideo,
        banner,
        native,
    }

    //ads content
    public enum EInserType
    {
        /// <summary>
        /// These numbers are sent as the content code in interstitial tracking, so renumbering them
        /// changes the reported data.
        /// </summary>
        LevelWin = 1,
        LevelLose = 2,
        LevelReplay = 3,
        OverCountDown = 4,
        OverNoThanks = 5,
        OverReturnMain = 6,
    }

    //ads content
    public enum EActionType
    {
        /// <summary>
        /// Sent as the action code in every TrackADS call.
        /// </summary>
        Play = 1,
        Finish = 2,
        Fail = 3,
        Click = 4,
    }

    public enum ERewardVideoType
    {
        LevelHint = 1,
        GameOverMoreCoin = 2,
        GameOverFailHint = 3,
        VideoGetSkin = 4,//Get Skin from shop
        VideoCoin = 5,
        /// <summary>
        /// Members from here on have no explicit value and continue from 5, so SkinUnlock is 6 and
        /// MuseumTourist is 11. These integers are the tracked content codes.
        /// </summary>
        SkinUnlock,
        SlotMachine,
        MuseumRandomItem,
        MuseumInterview,
        MuseumItemUnlcok,
        MuseumTourist,
    }

    public enum ModooAdsSource
    {
        /// <summary>
        /// Used only as the content code for native ad clicks in OnAdsClick.
        /// </summary>
        WinOver = 1,
        FailOver = 2,
        Pause = 3,
    }

    /// <summary>
    /// Overrides the interstitial cooldown in seconds and the first level allowed to show
    /// interstitials. Both keep their field defaults until this runs.
    /// </summary>
    public static void Init(float insertCD, int insertLevel)
    {
        ADS_CD_INSERT = insertCD;
        ADS_START_LEVEL_INSERT = insertLevel;
    }

    static ERewardVideoType m_RewardVideoType;

    #region insert
    /// <summary>
    /// Single-slot callbacks for the pending rewarded video. Each is cleared after it fires, so it
    /// runs at most once per request.
    /// </summary>
    static System.Action RewardStartHandle;
    static System.Action<bool> RewardCloseHandle;

    static System.Action InsertStartHandle;
    static System.Action InsertCloseHandle;

    void Awake()
    {
        // Every ad result arrives through these subscriptions, so an AdsManager must have awoken
        // before any Show call for its callbacks to run.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
        WJUtils.onInterstitialStart += OnInserAdsStart;
        WJUtils.onInterstitialStop += OnInserAdsClose;
        WJUtils.OnGetFreeRewardVideoStart += OnRewardAdsStart;
        WJUtils.OnGetFreeRewardVideoClose += OnRewardAdsClose;
        WJUtils.onAdsClick += OnAdsClick;
    }

    /// <summary>
    /// 场景切换回调
    /// </summary>
    void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        // The action is cleared after it runs, so it fires for one scene load only.
        if (OnSceneLoadAds != null)
        {
            OnSceneLoadAds();
            OnSceneLoadAds = null;
        }
    }
    /// <summary>
    /// 原生插屏广告内容  
    /// 1- level win  , 2- level lose  , 3- level replay 
    /// </summary>
    public static bool ShowInsertAds(EInserType type, System.Action onInsertStart = null, System.Action onInsertClose = null)
    {
        // Checks run in this order: no-ads purchase, minimum level, cooldown, network, then
        // readiness. The first two refuse without a tracking event; each of the others logs a Fail
        // with its own reason.
        if (GameData.GetNoAds())
            return false;

        if (GameData.GetLevelIndex() < ADS_START_LEVEL_INSERT)
        {
            return false;
        }

        // Type and callbacks are stored before the cooldown and network checks, so even a refused
        // call replaces the callbacks of an earlier request.
        m_InsertType = type;
        InsertStartHandle = onInsertStart;
        InsertCloseHandle = onInsertClose;

        // Example: with ADS_CD_INSERT at 22 and the last stamp at 100 s, a call at 115 s gives 15
        // < 22. When both GDPR getters also return true, the call is tracked as Cooldown and
        // refused.
        if (Time.realtimeSinceStartup - Time_Last_InsertAds < ADS_CD_INSERT && GameData.GetGDPR_ADS() && GameData.GetGDPR_Analytics())
        {
            MagicTavernHelper.TrackADS(EAdsType.interstitial.ToString(), (int)EActionType.Fail, (int)m_InsertType, MagicTavernHelper.ADS_FAILED.Cooldown);
            return false;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MagicTavernHelper.TrackADS(EAdsType.interstitial.ToString(), (int)EActionType.Fail, (int)m_InsertType, MagicTavernHelper.ADS_FAILED.NetworkNotReachable);
            return false;
        }
        Debug.Log("$$$$$===ShowInsertAds= " + type + "===" + Time.realtimeSinceStartup + "==Time_Last_InsertAds=" + Time_Last_InsertAds);
        if (WJUtils.IsInterstitialReady())
        {
            // Returning true means the show was requested. OnInserAdsStart and OnInserAdsClose
            // deliver the callbacks later.
            Common.ShowInterstitial();
            return true;
        }
        else
        {
            MagicTavernHelper.TrackADS(EAdsType.interstitial.ToString(), (int)EActionType.Fail, (int)m_InsertType, MagicTavernHelper.ADS_FAILED.NotReady);
        }

        return false;
    }

    void OnInserAdsStart()
    {
        MagicTavernHelper.TrackADS(EAdsType.interstitial.ToString(), (int)EActionType.Play, (int)m_InsertType, MagicTavernHelper.ADS_FAILED.None);
        Debug.Log("$$$$$===OnInserAdsStart= " + m_InsertType + "===" + Time.realtimeSinceStartup + "==Time_Last_InsertAds=" + Time_Last_InsertAds);

        if (InsertStartHandle != null)
            InsertStartHandle();
        InsertStartHandle = null;

        // Because the stamp is set at start, a second request made while this ad is still open
        // falls inside the cooldown.
        Time_Last_InsertAds = Time.realtimeSinceStartup;
    }

    void OnInserAdsClose()
    {
        MagicTavernHelper.TrackADS(EAdsType.interstitial.ToString(), (int)EActionType.Finish, (int)m_InsertType, MagicTavernHelper.ADS_FAILED.None);

        DeltaDNAEventHelper.TrackInterstitialEvent(MagicTavernHelper.Level, m_InsertType.ToString());

        Debug.Log("$$$$$===OnInserAdsClose= " + m_InsertType + "===" + Time.realtimeSinceStartup + "==Time_Last_InsertAds=" + Time_Last_InsertAds);
        if (InsertCloseHandle != null)
            InsertCloseHandle();
        InsertCloseHandle = null;

        // Stamped again on close so the cooldown counts from the end of the ad.
        Time_Last_InsertAds = Time.realtimeSinceStartup;
    }
    #endregion

    #region rewarded
    /// <summary>
    /// 激励视频广告内容
    /// </summary>
    public static bool ShowRewardAds(ERewardVideoType type, System.Action onRewardStart, System.Action<bool> onRewardClose, System.Action onOpenMsg, System.Action onCoseMsg)
    {
        // Unlike interstitials, rewarded videos have no no-ads, level or cooldown gate. Only the
        // network and readiness checks can refuse them.
        m_RewardVideoType = type;
        RewardStartHandle = onRewardStart;
        RewardCloseHandle = onRewardClose;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // On both refusal paths onOpenMsg runs before the floating tip. The two paths show
            // tips from different localization keys.
            if (onOpenMsg != null) onOpenMsg();
            UIManager.Instance.CreatFloatingTips(LocalizationSetting.Instance.GetString("1030"));
            MagicTavernHelper.TrackADS(EAdsType.rewardedVideo.ToString(), (int)EActionType.Fail, (int)m_RewardVideoType, MagicTavernHelper.ADS_FAILED.NetworkNotReachable);
            return false;
        }

        if (WJUtils.IsGetFreeRewardVideoReady())
        {
            // The enum name is passed as the placement string, for example "VideoCoin".
            WJUtils.PlayGetFreeRewardVideo(type.ToString());
            return true;
        }
        if (onOpenMsg != null) onOpenMsg();
        UIManager.Instance.CreatFloatingTips(LocalizationSetting.Instance.GetString("1032"));
        MagicTavernHelper.TrackADS(EAdsType.rewardedVideo.ToString(), (int)EActionType.Fail, (int)m_RewardVideoType, MagicTavernHelper.ADS_FAILED.NotReady);
        return false;
    }
    /// <summary>
    /// 激励视频开始播放
    /// </summary>
    void OnRewardAdsStart(string getFreeLockKey, int rewarded)
    {
        MagicTavernHelper.TrackADS(EAdsType.rewardedVideo.ToString(), (int)EActionType.Play, (int)m_RewardVideoType, MagicTavernHelper.ADS_FAILED.None);
        if (RewardStartHandle != null)
            RewardStartHandle();
        RewardStartHandle = null;

        Debug.Log("$$$$$===OnRewardAdsStart: " + Time.realtimeSinceStartup + "===" + Time_Last_InsertAds);
    }

    /// <summary>
    /// 玩家关闭激励广告
    /// </summary>
    void OnRewardAdsClose(string getFreeLockKey, int rewarded)
    {
        // Whether the reward was earned is decided only by WJUtils.IsGetFreeUnlocked for the key
        // passed back with the event, not by the rewarded argument.
        bool result = WJUtils.IsGetFreeUnlocked(getFreeLockKey);
        if (result)
        {
            MagicTavernHelper.TrackADS(EAdsType.rewardedVideo.ToString(), (int)EActionType.Finish, (int)m_RewardVideoType, MagicTavernHelper.ADS_FAILED.None);
            string adPos = string.Empty;
            string currencyId = string.Empty;
            int currencyAmount = 0;
            // Maps the type to the position, currency and amount for the second tracking event.
            // For example, VideoCoin yields GetEnoughCoins, Coin and 200.
            switch (m_RewardVideoType)
            {
                case ERewardVideoType.LevelHint:
                    adPos = "LevelHint";
                    currencyId = "Hint";
                    currencyAmount = 1;
                    break;
                case ERewardVideoType.GameOverMoreCoin:
                    adPos = "LevelWin";
                    currencyId = "Coin";
                    currencyAmount = 4;
                    break;
                case ERewardVideoType.GameOverFailHint:
                    adPos = "LevelFail";
                    currencyId = "Hint";
                    currencyAmount = 1;
                    break;
                case ERewardVideoType.VideoGetSkin:
                    adPos = "GetSkin_shop";
                    currencyId = "Skin";
                    currencyAmount = 1;
                    break;
                case ERewardVideoType.VideoCoin:
                    adPos = "GetEnoughCoins";
                    currencyId = "Coin";
                    currencyAmount = 200;
                    break;
                case ERewardVideoType.SkinUnlock:
                    adPos = "GetSkin_levelend";
                    currencyId = "skin";
                    currencyAmount = 1;
                    break;
                case ERewardVideoType.SlotMachine:
                    adPos = "GetExhibit_levelend";
                    currencyId = "exhibit";
                    currencyAmount = 1;
                    break;
                case ERewardVideoType.MuseumRandomItem:
                    adPos = "GetUpgradeItem_levelend";
                    currencyId = "upgrade item";
                    currencyAmount = 1;
                    break;
                case ERewardVideoType.MuseumInterview:
                    adPos = "Tips";
                    currencyId = "tips";
                    currencyAmount = 400;
                    break;
                case ERewardVideoType.MuseumItemUnlcok:
                    adPos = "GetUpgradeItem_museum";
                    currencyId = "upgrade item";
                    currencyAmount = 1;
                    break;
            }

            // MuseumTourist has no case, so its strings stay empty and only the TrackADS event
            // above is sent.
            if (adPos != string.Empty && currencyId != string.Empty)
                DeltaDNAEventHelper.TrackRewardedVideoEvent(MagicTavernHelper.Level, adPos, currencyId, currencyAmount);
        }
        else
        {
            MagicTavernHelper.TrackADS(EAdsType.rewardedVideo.ToString(), (int)EActionType.Fail, (int)m_RewardVideoType, MagicTavernHelper.ADS_FAILED.UserCancel);
        }

        // The close callback receives the same unlock result and runs whether or not the reward
        // was granted.
        if (RewardCloseHandle != null)
        {
            RewardCloseHandle(result);
        }
        RewardCloseHandle = null;
        Debug.Log("$$$$$===OnRewardAdsClose: " + getFreeLockKey + "===" + WJUtils.IsGetFreeUnlocked(getFreeLockKey) + Time.realtimeSinceStartup + "===" + Time_Last_InsertAds);
    }
    #endregion

    void OnAdsClick(int action)
    {
        Debug.Log("$$$$$===OnAdsClick: " + action);
        // Banner clicks use a fixed content code of 1, while interstitial, rewarded and native
        // clicks use the last stored type or source. Action codes not listed here are ignored.
        if (action == (int)WJUtils.AdActions.BannerClicked)
        {
            MagicTavernHelper.TrackADS(EAdsType.banner.ToString(), (int)EActionType.Click, 1, MagicTavernHelper.ADS_FAILED.None);
        }
        else if (action == (int)WJUtils.AdActions.InterstitialClicked)
        {
            MagicTavernHelper.TrackADS(EAdsType.interstitial.ToString(), (int)EActionType.Click, (int)m_InsertType, MagicTavernHelper.ADS_FAILED.None);
        }
        else if (action == (int)WJUtils.AdActions.GetFreeRewardVideoClicked)
        {
            MagicTavernHelper.TrackADS(EAdsType.rewardedVideo.ToString(), (int)EActionType.Click, (int)m_RewardVideoType, MagicTavernHelper.ADS_FAILED.None);
        }
        else if (action == (int)WJUtils.AdActions.ModooResourceClicked)
        {
            MagicTavernHelper.TrackADS(EAdsType.native.ToString(), (int)EActionType.Click, (int)m_ModooAdsSource, MagicTavernHelper.ADS_FAILED.None);
        }
    }
}
