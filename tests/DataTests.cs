/*
 * Checks that GameData's saved player values, its login and AB-test rules, and the
 * LevelDataManager and MuseumDataManager stores behave as expected, each test starting from the
 * empty prefs file and clean state that EngineTest sets up. Values go in through the setters, the
 * prefs are reloaded, and the reads then show what was kept. The managers are built again with
 * Wake to show that their data comes back from prefs and that the newest instance becomes the
 * shared one. AB groups are compared with NewGroup, which derives the expected group from the
 * stub's device UID.
 */
using System;
using TORVILOR;
using UnityEngine;
using Xunit;
using G = GameData;

public class DataTests : EngineTest
{
    /// <summary>
    /// Reassigns the PlayerPrefs file path to its current value; each test calls this after its
    /// writes and before the reads that check what was kept.
    /// </summary>
    static void Reload() => PlayerPrefs.FilePath = PlayerPrefs.FilePath;
    /// <summary>
    /// Each call makes a new GameObject with a fresh T, so a second call builds a manager that has
    /// to load its data again rather than reuse the first one's fields.
    /// </summary>
    static T Wake<T>() where T : Component => new GameObject("Boot").AddComponent<T>();

    [Fact]
    public void Wallet()
    {
        (int, Vector3?) coin = default, dia = default;
        G.OnCoinUpdate = (n, p) => coin = (n, p);
        G.OnDiamondUpdate = (n, p) => dia = (n, p);
        G.SetCoin(10, Vector3.one);
        Assert.Equal((10, (Vector3?)Vector3.one), coin);
        // Coin changes add to the balance, so 10 then -3 gives 7, and a null position reaches the
        // listener unchanged.
        G.SetCoin(-3, null);
        Assert.Equal((7, (Vector3?)null), coin);
        G.SetDiamond(5, null);
        // The expected balance is 2, not 5 + 2 = 7, so with false as the third argument the
        // diamond count is replaced rather than added to.
        G.SetDiamond(2, Vector3.up, false);
        Assert.Equal((2, (Vector3?)Vector3.up), dia);
        G.OnCoinUpdate = null;
        G.OnDiamondUpdate = null;
        Reload();
        Assert.Equal(7, G.GetCoin());
        Assert.Equal(2, G.GetDiamond());
    }

    [Fact]
    public void Login()
    {
        G.SetLoginAwardGet(true);
        // The first login of a day clears the award-taken flag that was set just before it.
        G.SetLogin();
        Assert.False(G.GetLoginAwardGet());
        G.SetLoginAwardGet(true);
        // Each call adds one to the award index, so two calls from a fresh file give the 2 read
        // back below.
        G.SetLoginAwardIndex();
        G.SetLoginAwardIndex();
        Reload();
        Assert.Equal(1, G.GetLoginDays());
        Assert.Equal(DateTime.Today, G.GetLoginDate());
        Assert.True(G.GetLoginAwardGet());
        Assert.Equal(2, G.GetLoginAwardIndex());
    }

    [Fact]
    public void LoginRules()
    {
        G.SetLogin();
        G.SetLoginAwardGet(true);
        // A second login on the same day adds no day and leaves the award flag as it is.
        G.SetLogin();
        Assert.Equal(1, G.GetLoginDays());
        Assert.True(G.GetLoginAwardGet());
        // The stored date is written in the "yyyy-M-d" form. A date in the future, tomorrow or
        // next New Year's Day, counts as no new day: the award flag stays set, and the day count
        // gains nothing from these two logins.
        foreach (string d in new[] { DateTime.Today.AddDays(1).ToString("yyyy-M-d"), DateTime.Today.Year + 1 + "-1-1" })
        {
            PlayerPrefs.SetString("LoginDate", d);
            G.SetLogin();
            Assert.True(G.GetLoginAwardGet());
        }
        // A date in the past, five days ago or a fixed earlier year, counts as a new day: the flag
        // is cleared and the stored date becomes today.
        foreach (string d in new[] { DateTime.Today.AddDays(-5).ToString("yyyy-M-d"), "2020-12-31" })
        {
            PlayerPrefs.SetString("LoginDate", d);
            G.SetLoginAwardGet(true);
            G.SetLogin();
            Assert.False(G.GetLoginAwardGet());
            Assert.Equal(DateTime.Today, G.GetLoginDate());
        }
        // 1 from the first login, plus 1 for each of the two past dates, plus 0 for the two future
        // dates gives 3.
        Assert.Equal(3, G.GetLoginDays());
    }

    [Fact]
    public void Progress()
    {
        G.SetLevelIndex(4);
        G.SetLevelLastPlay(2);
        G.AddTotalPlayTimes();
        G.AddMTBackgroundPlay();
        G.AddMTBackgroundPlay();
        G.SetOwnKey(2);
        G.SetTurntablePlayed();
        G.SetVibrate(false);
        G.SetNoAds(true);
        G.SetDataVersion();
        G.SetPlayerName("Bob");
        G.SetLevelData("{}");
        Reload();
        Assert.Equal(4, G.GetLevelIndex());
        Assert.Equal(2, G.GetLevelLastPlay());
        Assert.Equal(1, G.GetTotalPlayTimes());
        Assert.Equal(2, G.GetMTBackgroundPlay());
        Assert.Equal(2, G.GetOwnKey());
        Assert.True(G.GetTurntablePlayed());
        Assert.False(G.GetVibrate());
        Assert.True(G.GetNoAds());
        Assert.Equal(1, G.GetDataVersion());
        Assert.Equal("Bob", G.GetPlayerName());
        Assert.Equal("{}", G.GetLevelData());
        // Passing true resets the background-play count to 0 instead of adding to it.
        G.AddMTBackgroundPlay(true);
        Assert.Equal(0, G.GetMTBackgroundPlay());
    }

    [Fact]
    public void ProgressRules()
    {
        G.SetLevelIndex(5);
        // The level index never goes down: after 5, setting 3 still reads back 5.
        G.SetLevelIndex(3);
        Assert.Equal(5, G.GetLevelIndex());
        // A request for 9 keys reads back as 3.
        G.SetOwnKey(9);
        Assert.Equal(3, G.GetOwnKey());
        G.SetDataVersion(3);
        // Without an argument the data version goes up by one, so 3 becomes 4; on a fresh file it
        // goes from 0 to 1, as in Progress.
        G.SetDataVersion();
        Assert.Equal(4, G.GetDataVersion());
        SettingAsset s = IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject;
        SystemLanguage was = s.Language;
        // The settings asset is shared by every test, so its language is put back in finally even
        // when an assertion fails.
        try
        {
            s.Language = SystemLanguage.English;
            Assert.Equal("Player", G.GetPlayerName());
            s.Language = SystemLanguage.Chinese;
            // Both Chinese and ChineseSimplified give the Chinese default name; English gives
            // "Player".
            Assert.Equal("玩家", G.GetPlayerName());
            s.Language = SystemLanguage.ChineseSimplified;
            Assert.Equal("玩家", G.GetPlayerName());
        }
        finally { s.Language = was; }
    }

    [Fact]
    public void Consent()
    {
        G.SetGDPR_Verify(true);
        G.SetGDPR_Analytics(false);
        G.SetGDPR_ADS(false);
        // While the EU-user value is unset, loading the consent state passes nothing to the ad
        // SDK, so its consent stays null.
        G.InitGDPRState();
        Assert.Null(WJUtils.GDPRAdsConsent);
        // Once the EU-user value is 1, the saved ads choice (false) reaches WJUtils on the next
        // InitGDPRState.
        G.SetGDPR_EUUser(1);
        Reload();
        G.InitGDPRState();
        Assert.False(WJUtils.GDPRAdsConsent);
        Assert.True(G.GetGDPR_Verify());
        Assert.False(G.GetGDPR_Analytics());
    }

    static G.GameModeType NewGroup()
    {
        string uid = WJUtils.GetDeviceUID();
        // Reads the last six hex digits of the device UID as a number and takes it modulo 2, so
        // the group is 0 or 1; a UID ending in "00000b" gives 11 % 2 = 1.
        return (G.GameModeType)(Convert.ToInt32(uid[^6..], 16) % 2);
    }

    [Fact]
    public void ABGroup()
    {
        G.InitABType();
        // A user outside the AB test gets the base version "1110".
        Assert.Equal("1110", G.Version_ABTest);
        G.SetUserABTest(true);
        G.InitABType();
        Assert.Equal(NewGroup(), G.ABGameType);
        // Inside the test the version is 1110 plus the group number, so group 1 gives "1111".
        Assert.Equal((1110 + (int)NewGroup()).ToString(), G.Version_ABTest);
        G.SetTestModeABType(G.GameModeType.Mode_Tourist);
        Assert.Equal("1111", G.Version_ABTest);
        // Passing a mode to InitABType overrides the UID-derived group, and the version becomes
        // "1112" for OldUser.
        G.InitABType(G.GameModeType.Mode_OldUser);
        Assert.Equal("1112", G.Version_ABTest);
    }

    [Fact]
    public void ABOldUser()
    {
        G.SetUserABTest(true);
        // Either an earlier saved init version or the _MT_INSTALL marker puts the user in OldUser.
        // Once SetABInitVersion has stored the current version, the UID-derived group is used
        // again.
        PlayerPrefs.SetString("ABInitVersion", "1.0.9");
        G.InitABType();
        Assert.Equal(G.GameModeType.Mode_OldUser, G.ABGameType);
        PlayerPrefs.DeleteKey("ABInitVersion");
        PlayerPrefs.SetInt("_MT_INSTALL", 1);
        G.InitABType();
        Assert.Equal(G.GameModeType.Mode_OldUser, G.ABGameType);
        G.SetABInitVersion();
        G.InitABType();
        Assert.Equal(NewGroup(), G.ABGameType);
    }

    [Fact]
    public void LevelStats()
    {
        LevelDataManager m = Wake<LevelDataManager>();
        m.AddPlayTimes(5);
        m.AddPlayTimes(5);
        m.AddReviveTimes(5);
        m.AddHintTimes(5);
        Assert.Equal(0, m.GetFirstClearTimes(5));
        m.SetLevelClear(5);
        m = Wake<LevelDataManager>();
        // The first clear freezes its counts: two plays and one hint before SetLevelClear give (2,
        // 1), and they survive the rebuild.
        Assert.Equal((2, 1), (m.GetFirstClearTimes(5), m.GetFirstClearHintTimes(5)));
        m.AddPlayTimes(5);
        m.AddReviveTimes(5);
        m.AddHintTimes(5);
        // After the third Wake, Instance points at the newest manager. The total counts the extra
        // play (3), while the first-clear play, revive and hint counts keep their values from
        // before the clear.
        m = Wake<LevelDataManager>();
        Assert.Same(m, LevelDataManager.Instance);
        Assert.Equal(3, m.GetTotalTimes(5));
        Assert.Equal(2, m.GetFirstClearTimes(5));
        Assert.Equal(1, m.GetFirstClearReviveTimes(5));
        Assert.Equal(1, m.GetFirstClearHintTimes(5));
    }

    [Fact]
    public void LevelDuplicateKey()
    {
        G.SetLevelData("{\"List_Data\":[{\"Key\":1,\"TotalTimes\":2},{\"Key\":1,\"TotalTimes\":5}]}");
        // When the saved list has the same Key twice, the later entry, with 5, is the one read.
        Assert.Equal(5, Wake<LevelDataManager>().GetTotalTimes(1));
    }

    [Fact]
    public void Museum()
    {
        MuseumDataManager m = Wake<MuseumDataManager>();
        m.AddItem("Vase");
        m.AddItem("Vase");
        m.AddTourist("Bob");
        m.AddTourist("Bob");
        m = Wake<MuseumDataManager>();
        Assert.True(m.CheckOwn("Vase"));
        // "Item_Plant" counts as owned without ever being added.
        Assert.True(m.CheckOwn("Item_Plant"));
        Assert.False(m.CheckOwn("Cup"));
        Assert.True(m.CheckTourist("Bob"));
        Assert.False(m.CheckTourist("Ann"));
        MuseumData d = JsonUtility.FromJson<MuseumData>(PlayerPrefs.GetString("PlayerMuseumData"));
        // Adding the same item or tourist twice stores it once in the saved JSON; the tourist list
        // is read under the field name Toursit.
        Assert.Single(d.Own);
        Assert.Single(d.Toursit);
    }

    /// <summary>
    /// A new SkinOwn starts with "Skin_Default" as the skin in use.
    /// </summary>
    [Fact]
    public void Skin() => Assert.Equal("Skin_Default", new SkinOwn().UseSkin);
}
