/*
 * Persists player progress and settings in PlayerPrefs through static getters and setters, and
 * each setter calls PlayerPrefs.Save at once. The coin and diamond setters compute a new total and
 * pass it, with an optional start position, to OnCoinUpdate or OnDiamondUpdate. SetLogin compares
 * today with the stored last-login day to count login days and reset the daily award flag.
 * InitABType works out the A/B game mode and the Version_ABTest string, and SetTestModeABType
 * later reuses that base.
 */
using UnityEngine;
using System;
using TORVILOR;

public class GameData
{
    #region key value
    // Version
    private const string KEY_DATA_VERSION = "DataVersion";
    // GDPR
    private const string KEY_GDPR_EU_USER = "GDPR_EUUser";
    private const string KEY_GDPR_VERIFY = "GDPR_Verify";
    private const string KEY_GDPR_ANALYTICS = "GDPR_ANALYTICS";
    private const string KEY_GDPR_ADS = "GDPR_ADS";
    // AB Test
    static int DEFAULT_AB_VERSION = 0;
    private const string KEY_AB_TEST = "ABTest";
    private const string KEY_AB_INIT_VERSION = "ABInitVersion";
    private const int AB_GROUP_PART = 4;

    // New player guide
    private const string KEY_NEW_GUIDE = "NewGuide";
    // first login date
    private const string KEY_FIRST_LOGIN_DATE = "FirstLoginDate";
    // global
    private const string KEY_SCORE = "Score";
    private const string KEY_VIBRATE = "Vibrate";
    // login award
    private const string KEY_LOGIN_DAYS = "LoginDays"; // 玩家登录的累计天数
    private const string KEY_LOGIN_DATE = "LoginDate"; // 玩家最后一次登录的日期
    private const string KEY_PLAYER_NAME = "PlayerName";
    // coin and diamond
    private const string KEY_COIN = "Coin";
    private const string KEY_DIAMOND = "Diamond";

    private const string KEY_NO_ADS = "NoAds";

    private const string KEY_TOTAL_PLAY_TIMES = "TotalPlayTimes";
    // login award
    private const string KEY_LOGIN_AWARD_GET = "LoginAwardGET"; // 当天的奖励是否已经领取
    private const string KEY_LOGIN_AWARD_INDEX = "LoginAwardIndex"; // 登录奖励领取的索引
    // game level
    private const string KEY_LEVEL_INDEX = "LevelIndex";
    private const string KEY_LEVEL_DATA = "LevelData";
    private const string KEY_LEVEL_LAST_PLAY = "LevelLastPlay";
    // Own Key
    private const string KEY_OWN_KEY = "OwnKey";
    // Turntable played
    private const string KEY_TURNTABLE_PLAYED = "TurntablePlayed";
    private const string KEY_WATCH_VIDEO_TIMES = "WatchVideoTimes";

    private const string KEY_MT_BACKGROUND_PLAY = "MT_BackgroundPlay";

    #endregion

    #region function
    public static Action<int, Vector3?> OnDiamondUpdate;
    public static Action<int, Vector3> OnExpUpdate;
    #endregion

    #region GDPR
    public static void SetGDPR_EUUser(int type)
    {
        // Any stored value other than 1 reads back as a non-EU user.
        PlayerPrefs.SetInt(KEY_GDPR_EU_USER, type);
        PlayerPrefs.Save();
    }
    public static bool GetGDPR_EUUser()
    {
        return PlayerPrefs.GetInt(KEY_GDPR_EU_USER, 0) == 1;
    }
    public static void SetGDPR_Verify(bool verify)
    {
        PlayerPrefs.SetInt(KEY_GDPR_VERIFY, verify ? 1 : 0);
        PlayerPrefs.Save();
    }
    public static bool GetGDPR_Verify()
    {
        return PlayerPrefs.GetInt(KEY_GDPR_VERIFY, 0) == 1;
    }
    public static void SetGDPR_Analytics(bool allow)
    {
        PlayerPrefs.SetInt(KEY_GDPR_ANALYTICS, allow ? 1 : 0);
        PlayerPrefs.Save();
    }
    public static bool GetGDPR_Analytics()
    {
        // Analytics and ad consent default to allowed when never set, while the EU-user and verify
        // flags default to false.
        return PlayerPrefs.GetInt(KEY_GDPR_ANALYTICS, 1) == 1;
    }
    public static void SetGDPR_ADS(bool allow)
    {
        PlayerPrefs.SetInt(KEY_GDPR_ADS, allow ? 1 : 0);
        PlayerPrefs.Save();
    }
    public static bool GetGDPR_ADS()
    {
        return PlayerPrefs.GetInt(KEY_GDPR_ADS, 1) == 1;
    }
    public static void InitGDPRState()
    {
        // Ad consent is passed to WJUtils only for EU users; for everyone else nothing is sent.
        if (!GetGDPR_EUUser())
            return;

        WJUtils.setGDPRAdsConsent(GetGDPR_ADS());
    }
    #endregion

    #region player name
    public static void SetPlayerName(string name)
    {
        PlayerPrefs.SetString(KEY_PLAYER_NAME, name);
        PlayerPrefs.Save();
    }
    public static string GetPlayerName()
    {
        // A stored name always takes precedence. Without one, the default depends on the
        // configured language: Chinese or Chinese Simplified gets the Chinese word, and any other
        // language gets "Player".
        return PlayerPrefs.GetString(KEY_PLAYER_NAME, (IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.Language == SystemLanguage.Chinese || IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.Language == SystemLanguage.ChineseSimplified) ? "玩家" : "Player");
    }
    #endregion

    #region data version
    public static void SetDataVersion(int? version = null)
    {
        // With no argument the version goes up by one, so a stored 3 becomes 4. A given value
        // overwrites it.
        PlayerPrefs.SetInt(KEY_DATA_VERSION, version.HasValue ? version.Value : GetDataVersion() + 1);
        PlayerPrefs.Save();
    }
    public static int GetDataVersion()
    {
        return PlayerPrefs.GetInt(KEY_DATA_VERSION, 0);
    }
    #endregion

    #region coin
    public static void SetCoin(int num, Vector3? startPos, bool isAdd = true)
    {
        // With isAdd, num is added to the stored total, so a negative num spends: 50 stored and
        // num -20 saves and reports 30. Otherwise num replaces the total.
        int total = isAdd ? GetCoin() + num : num;
        PlayerPrefs.SetInt(KEY_COIN, total);
        PlayerPrefs.Save();
        if (OnCoinUpdate != null)
            OnCoinUpdate(total, startPos);
    }

    public static int GetCoin()
    {
        return PlayerPrefs.GetInt(KEY_COIN, 0);
    }
    /// <summary>
    /// Listeners receive the new total and the optional position passed to SetCoin.
    /// </summary>
    public static Action<int, Vector3?> OnCoinUpdate = null;
    #endregion

    #region diamond
    public static void SetDiamond(int num, Vector3? startPos, bool isAdd = true)
    {
        // Same add-or-replace rule as SetCoin, reported through OnDiamondUpdate.
        int total = isAdd ? GetDiamond() + num : num;
        PlayerPrefs.SetInt(KEY_DIAMOND, total);
        PlayerPrefs.Save();
        if (OnDiamondUpdate != null)
            OnDiamondUpdate(total, startPos);
    }
    public static int GetDiamond()
    {
        return PlayerPrefs.GetInt(KEY_DIAMOND, 0);
    }
    #endregion

    #region Ads
    public static void SetNoAds(bool remove)
    {
        PlayerPrefs.SetInt(KEY_NO_ADS, remove ? 1 : 0);
        PlayerPrefs.Save();
    }
    public static bool GetNoAds()
    {
        return PlayerPrefs.GetInt(KEY_NO_ADS, 0) == 1;
    }
    #endregion

    #region setting
    public static bool GetVibrate()
    {
        return PlayerPrefs.GetInt(KEY_VIBRATE, 1) == 1;
    }
    public static void SetVibrate(bool open)
    {
        PlayerPrefs.SetInt(KEY_VIBRATE, open ? 1 : 0);
        PlayerPrefs.Save();
    }
    #endregion

    #region login
    public static void SetLogin()
    {
        // Written as year-month-day without zero padding, which is the format GetLoginDate splits
        // on '-' and parses back.
        string currentDate = string.Format("{0}-{1}-{2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        DateTime lastLogin = GetLoginDate();
        // The first-login date is written once and never changed here.
        if (!PlayerPrefs.HasKey(KEY_FIRST_LOGIN_DATE))
        {
            PlayerPrefs.SetString(KEY_FIRST_LOGIN_DATE, currentDate);
            PlayerPrefs.Save();
        }

        // The whole dates are compared, so a clock moved backwards does not reset the daily award.
        if (DateTime.Now.Date > lastLogin)
        {
            // On a new day the award flag is cleared and the login-day count rises by one. Further
            // calls on the same day leave both unchanged.
            SetLoginAwardGet(false);
            PlayerPrefs.SetInt(KEY_LOGIN_DAYS, GetLoginDays() + 1);
            PlayerPrefs.SetString(KEY_LOGIN_DATE, currentDate);
            PlayerPrefs.Save();
        }
    }
    public static DateTime GetLoginDate()
    {
        // When no login is stored, the default parses to a day far in the past, so the first
        // SetLogin counts as a new day.
        string[] loginDate = PlayerPrefs.GetString(KEY_LOGIN_DATE, "1970-1-1").Split('-');
        return new DateTime(int.Parse(loginDate[0]), int.Parse(loginDate[1]), int.Parse(loginDate[2]));
    }
    public static int GetLoginDays()
    {
        return PlayerPrefs.GetInt(KEY_LOGIN_DAYS, 0);
    }
    public static void SetLoginAwardIndex()
    {
        PlayerPrefs.SetInt(KEY_LOGIN_AWARD_INDEX, GetLoginAwardIndex() + 1);
        PlayerPrefs.Save();
    }
    public static int GetLoginAwardIndex()
    {
        return PlayerPrefs.GetInt(KEY_LOGIN_AWARD_INDEX, 0);
    }
    public static void SetLoginAwardGet(bool isGet)
    {
        PlayerPrefs.SetInt(KEY_LOGIN_AWARD_GET, isGet ? 1 : 0);
        PlayerPrefs.Save();
    }
    public static bool GetLoginAwardGet()
    {
        // No default is passed, so a missing key reads as 0 and the award counts as not yet taken.
        return PlayerPrefs.GetInt(KEY_LOGIN_AWARD_GET) == 1;
    }
    #endregion

    #region Play Times
    public static void AddTotalPlayTimes()
    {
        PlayerPrefs.SetInt(KEY_TOTAL_PLAY_TIMES, GetTotalPlayTimes() + 1);
        PlayerPrefs.Save();
    }

    public static int GetTotalPlayTimes()
    {
        return PlayerPrefs.GetInt(KEY_TOTAL_PLAY_TIMES, 0);
    }
    #endregion

    #region MT Background Play
    public static void AddMTBackgroundPlay(bool reset = false)
    {
        // reset stores 0; otherwise the count goes up by one.
        PlayerPrefs.SetInt(KEY_MT_BACKGROUND_PLAY, reset ? 0 : (GetMTBackgroundPlay() + 1));
        PlayerPrefs.Save();

    }

    public static int GetMTBackgroundPlay()
    {
        return PlayerPrefs.GetInt(KEY_MT_BACKGROUND_PLAY, 0);
    }

    #endregion

    #region level index
    public static void SetLevelIndex(int index)
    {
        // The level index only moves forward: with 5 stored, 3 or 5 is ignored and 7 is saved.
        if (index <= GetLevelIndex())
            return;
        PlayerPrefs.SetInt(KEY_LEVEL_INDEX, index);
        PlayerPrefs.Save();
    }

    public static int GetLevelIndex()
    {
        return PlayerPrefs.GetInt(KEY_LEVEL_INDEX, 0);
    }
    #endregion

    #region level data
    public static void SetLevelData(string json)
    {
        PlayerPrefs.SetString(KEY_LEVEL_DATA, json);
        PlayerPrefs.Save();
    }
    public static string GetLevelData()
    {
        return PlayerPrefs.GetString(KEY_LEVEL_DATA, string.Empty);
    }
    #endregion

    #region level last play
    public static void SetLevelLastPlay(int index)
    {
        PlayerPrefs.SetInt(KEY_LEVEL_LAST_PLAY, index);
        PlayerPrefs.Save();
    }

    public static int GetLevelLastPlay()
    {
        return PlayerPrefs.GetInt(KEY_LEVEL_LAST_PLAY, 0);
    }
    #endregion

    #region turntable key
    public static void SetOwnKey(int num)
    {
        // The key count is capped at 3.
        if (num > 3)
            num = 3;
        PlayerPrefs.SetInt(KEY_OWN_KEY, num);
        PlayerPrefs.Save();
    }
    public static int GetOwnKey()
    {
        return PlayerPrefs.GetInt(KEY_OWN_KEY, 0);
    }

    public static void SetTurntablePlayed(int turned = 1)
    {
        PlayerPrefs.SetInt(KEY_TURNTABLE_PLAYED, turned);
        PlayerPrefs.Save();
    }
    public static bool GetTurntablePlayed()
    {
        // Only a stored 1 reads as played, so after SetTurntablePlayed(2) this returns false.
        return PlayerPrefs.GetInt(KEY_TURNTABLE_PLAYED, 0) == 1;
    }
    #endregion

    #region AB Test
    public static GameModeType ABGameType
    {
        get;
        private set;
    }

    public static string Version_ABTest { get; private set; }

    public enum GameModeType
    {
        Mode_Default = 0,
        Mode_Tourist = 1,
        Mode_OldUser = 2,
    }

    public static void InitABType(GameModeType? forceSetType = null)
    {
        // "1.1.1" becomes "111", which is padded to "1110", so DEFAULT_AB_VERSION is 1110.
        string versionText = "1.1.1".Replace(".", string.Empty);
        versionText = versionText.PadRight(4, '0');
        GameData.DEFAULT_AB_VERSION = int.Parse(versionText);

        if (forceSetType.HasValue)
        {
            ABGameType = forceSetType.Value;
        }
        else if (GameData.GetUserABTest())
        {
            // A user counts as old when the recorded init version differs, or when the install
            // flag is set but no init version was ever saved. Because GetABInitVersion has a
            // default, a missing key alone does not trip the first test.
            if (GetABInitVersion() != "1.1.1" || (PlayerPrefs.GetInt("_MT_INSTALL", 0) != 0 && !HadSetABVersionBefore()))
            {
                ABGameType = GameModeType.Mode_OldUser;
            }
            else
            {
                string uid = WJUtils.GetDeviceUID();
                // Needs a UID of at least six characters that ends in hex digits; otherwise
                // Substring or Convert.ToInt32 throws.
                uid = uid.Substring(uid.Length - 6, 6);
                int uidValue = Convert.ToInt32(uid, 16);

                // With three modes enumMax is 2, so the remainder is 0 or 1 and new users split
                // between Default and Tourist. For example, a tail of 00000B is 11, and 11 % 2 = 1
                // gives Tourist.
                int enumMax = Enum.GetValues(typeof(GameModeType)).Length - 1;
                uidValue = enumMax > 0 ? uidValue % enumMax : 0;
                Debug.Log("##########AB Test uid New User===========modulo=" + enumMax);

                switch (uidValue)
                {
                    case 0:
                        ABGameType = GameModeType.Mode_Default;
                        break;
                    case 1:
                        ABGameType = GameModeType.Mode_Tourist;
                        break;
                    default:
                        ABGameType = GameModeType.Mode_OldUser;
                        break;
                }
            }
        }
        else
            ABGameType = GameModeType.Mode_Default;

        // The mode's integer is added to the base, giving "1110" for Default, "1111" for Tourist
        // and "1112" for OldUser.
        Version_ABTest = (GameData.DEFAULT_AB_VERSION + (int)ABGameType).ToString();
        Debug.Log("##########AB Test version ========IsOpen: " + GameData.GetUserABTest() + "===Version: " + Version_ABTest);
    }

    public static void SetTestModeABType(GameModeType type)
    {
        // Reuses DEFAULT_AB_VERSION, so InitABType must run first. Before that the base is 0 and
        // the version is just "0", "1" or "2".
        ABGameType = type;
        Version_ABTest = (GameData.DEFAULT_AB_VERSION + (int)ABGameType).ToString();
    }

    public static void SetUserABTest(bool doTest)
    {
        PlayerPrefs.SetInt(KEY_AB_TEST, doTest ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static bool GetUserABTest()
    {
        return PlayerPrefs.GetInt(KEY_AB_TEST, 0) == 1;
    }

    public static void SetABInitVersion()
    {
        PlayerPrefs.SetString(KEY_AB_INIT_VERSION, "1.1.1");
        PlayerPrefs.Save();
    }

    public static string GetABInitVersion()
    {
        return PlayerPrefs.GetString(KEY_AB_INIT_VERSION, "1.1.1");
    }

    public static bool HadSetABVersionBefore()
    {
        // Reads with an empty default so that a missing key can be detected, which
        // GetABInitVersion cannot show.
        return PlayerPrefs.GetString(KEY_AB_INIT_VERSION, string.Empty) != string.Empty;
    }
    #endregion
}
