/*
 * Exercises the ad, purchase, cut-scene and museum services by running Engine frames and checking
 * the shared Log text and live scene objects. Most ad tests start from Boot and then change
 * readiness flags, reachability or consent to send each show call down a different branch.
 * Purchases are answered through SetTestAnswer before ShopManager.RequestPurchase is called. The
 * museum tests build a scene with the Museum helper and check camera positions that follow from
 * the chapter layout it creates.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;
using static AdsManager;
using static WJUtils;
using static GameData;
using static IapManager;
using M = MuseumSceneManager;
using static CutSceneManager.ECutScenesType;
using static AdsManager.EInserType;
using static AdsManager.ERewardVideoType;

public class ServiceTests : EngineTest
{
    /// <summary>
    /// Both managers sit on one DontDestroyOnLoad object so they survive later scene loads; the
    /// UIManager is returned because tests read tips and windows from its children.
    /// </summary>
    static UIManager Boot()
    {
        var g = new GameObject("Game");
        Object.DontDestroyOnLoad(g);
        g.AddComponent<AdsManager>();
        return g.AddComponent<UIManager>();
    }

    /// <summary>
    /// Casts straight to Unity's NetworkReachability, so 0 is NotReachable and 2 is
    /// ReachableViaLocalAreaNetwork.
    /// </summary>
    static void Net(int n) => Application.internetReachability = (NetworkReachability)n;

    /// <summary>
    /// Each line only has to appear somewhere in Log, so order and extra entries are not checked.
    /// </summary>
    void Has(params string[] lines) => System.Array.ForEach(lines, l => Assert.Contains(l, Log));

    [Fact]
    public void Interstitial()
    {
        Boot();
        Init(0, 2);
        int s = 0, c = 0;
        // This first refusal happens before SetLevelIndex(2); each later refusal isolates one
        // blocker: the no-ads flag, no network, then an unready interstitial.
        Assert.False(ShowInsertAds(LevelWin));
        SetLevelIndex(2);
        SetNoAds(true);
        Assert.False(ShowInsertAds(LevelWin));
        SetNoAds(false);
        Net(0);
        Assert.False(ShowInsertAds(LevelWin));
        Net(2);
        InterstitialReady = false;
        Assert.False(ShowInsertAds(LevelWin));
        InterstitialReady = true;
        // With every gate open the show succeeds and runs both callbacks once each.
        Assert.True(ShowInsertAds(LevelLose, () => s++, () => c++));
        Assert.Equal((1, 1), (s, c));
        // The analytics entry carries LevelLose, the type passed to the one successful call.
        Has("interstitial 3 1 NetworkNotReachable", "interstitial 3 1 NotReady",
            "interstitial 1 2 None", "interstitial 2 2 None", "[DeltaDNA] Interstitial 0 LevelLose");
    }

    [Fact]
    public void CooldownNeedsBothConsents()
    {
        Boot();
        Init(.9f, 0);
        // Right after Init the replay interstitial is refused with reason Cooldown; the toggles
        // below show that turning off either GDPR consent lets the show through.
        Assert.False(ShowInsertAds(LevelReplay));
        Has("interstitial 3 3 Cooldown");
        SetGDPR_ADS(false);
        Assert.True(ShowInsertAds(LevelReplay));
        SetGDPR_ADS(true);
        SetGDPR_Analytics(false);
        Assert.True(ShowInsertAds(LevelReplay));
        SetGDPR_Analytics(true);
        // With both consents restored, 50 frames allow a show, and that show starts the wait
        // again, so 40 more frames are not enough.
        Engine.RunFrames(50);
        Assert.True(ShowInsertAds(LevelReplay));
        Engine.RunFrames(40);
        Assert.False(ShowInsertAds(LevelReplay));
    }

    [Fact]
    public void Rewarded()
    {
        Boot();
        bool? r = null;
        int s = 0;
        // A ready, uncancelled video passes true to the reward callback and runs the second
        // argument once.
        Assert.True(ShowRewardAds(VideoCoin, () => s++, x => r = x, null, null));
        Assert.True(r == true && s == 1);
        RewardVideoCancelled = true;
        // With RewardVideoCancelled set, the same kind of call passes false to the reward
        // callback.
        ShowRewardAds(LevelHint, null, x => r = x, null, null);
        Assert.False(r);
        // Exactly one analytics line exists, so the cancelled view sends no DeltaDNA event while
        // the completed coin video does.
        Assert.Single(Log.Split('\n'), l => l.StartsWith("[DeltaDNA]"));
        Has("rewardedVideo 1 5 None", "rewardedVideo 2 5 None",
            "[DeltaDNA] RewardedVideo 0 GetEnoughCoins Coin 200", "rewardedVideo 3 1 UserCancel");
    }

    [Fact]
    public void RewardFailureTips()
    {
        var ui = Boot();
        int o = 0;
        Net(0);
        // The reward callback would add 9 and the failure callback adds 1, so the final o of 2
        // shows each failure ran only the failure callback, once.
        Assert.False(ShowRewardAds(LevelHint, null, x => o += 9, () => o++, null));
        Net(2);
        RewardVideoReady = false;
        Assert.False(ShowRewardAds(VideoCoin, null, x => o += 9, () => o++, null));
        // The tips must be the only Text components under the UI, both named FloatingTips, in call
        // order: key 1030 for the offline case, then 1032 for the not-ready case.
        Assert.Equal(new[] { "1030", "1032" }.Select(k => "FloatingTips " + LocalizationSetting.Instance.GetString(k)),
            ui.GetComponentsInChildren<Text>().Select(t => t.name + " " + t.text));
        Assert.Equal(2, o);
        Has("rewardedVideo 3 1 NetworkNotReachable", "rewardedVideo 3 5 NotReady");
    }

    [Fact]
    public void ClicksAndSceneLoadAds()
    {
        Boot();
        Init(22, 0);
        ShowInsertAds(OverCountDown);
        ShowRewardAds(SlotMachine, null, null, null, null);
        // Clicking every AdActions value must leave click lines for the banner, interstitial,
        // rewarded video and native formats.
        foreach (var a in System.Enum.GetValues<AdActions>()) onAdsClick((int)a);
        Has("banner 4 1 None", "interstitial 4 4 None", "rewardedVideo 4 7 None", "native 4 0 None");
        int n = 0;
        OnSceneLoadAds = () => n++;
        // n ends at 1 after two loads, so the hook runs for only one of them.
        SceneManager.LoadScene("A");
        SceneManager.LoadScene("A");
        Assert.Equal(1, n);
    }

    [Fact]
    public void Banners()
    {
        Level.Load(1);
        var c = new GameObject("S").AddComponent<CommonSceneManager>();
        Engine.RunFrame();
        var g = GameManager.Instance;
        // The same banner checks are applied to two owners, the game manager and a common scene
        // manager.
        Banner(g.ShowBannerAds, g.HideBannerAds, g);
        Banner(c.ShowBannerAds, c.HideBannerAds, c);
    }

    /// <summary>
    /// A banner shown by an owner must survive the global HideAds call, go away through the owner's
    /// hide method, and also go away once the owner's GameObject is destroyed; 100 frames leave
    /// time for a delayed hide.
    /// </summary>
    static void Banner(System.Action show, System.Action hide, Component o)
    {
        show();
        Engine.RunFrame();
        Assert.True(IsBannerShown);
        HideAds();
        Engine.RunFrames(100);
        Assert.True(IsBannerShown);
        hide();
        Engine.RunFrames(100);
        Assert.False(IsBannerShown);
        // The banner is shown again so the destroy check starts from a visible banner.
        show();
        Engine.RunFrame();
        Object.Destroy(o.gameObject);
        Engine.RunFrame();
        Assert.False(IsBannerShown);
    }

    [Fact]
    public void Shop()
    {
        var menu = Boot().OpenWindow<UIMainMenu>(EUIName.MainMenu, null);
        var cp = new GameObject("CP").AddComponent<CrossPromoView>();
        int ok = 0;
        // With no test answer set, the purchase fails: a failure is logged, no coins are added and
        // the callback never runs, so the sum stays 0.
        ShopManager.RequestPurchase("Lucky Bundle", 10023, () => ok++);
        Has("iap 3 23 0 2");
        Assert.Equal(0, GetCoin() + ok);
        // The price string 4.99 shows up in the pay log below as 499 followed by the currency.
        SetTestAnswer(IapResult.Success, "4.99", "USD");
        ShopManager.RequestPurchase("Lucky Bundle", 10023, () => ok++);
        // The bundle grants 500 coins, sets both no-ads flags, and hides the main menu's no-ads
        // button and the cross-promo view created above.
        Assert.Equal((500, 1), (GetCoin(), ok));
        Assert.True(GetNoAds() && AdsRemoved);
        Assert.False(menu.Btn_NoAds.gameObject.activeSelf || cp.gameObject.activeSelf);
        Has("iap 2 23 0", "pay 23 Lucky Bundle 499.USD");
    }

    [Fact]
    public void PurchaseAnswers()
    {
        int ok = 0;
        // A cancelled answer leaves no-ads off; a repeated purchase still grants no-ads and runs
        // the callback, but neither answer writes a pay entry.
        SetTestAnswer(IapResult.UserCancelled, "1", "USD");
        ShopManager.RequestPurchase("NoAds", 5, () => ok++);
        Assert.False(GetNoAds());
        SetTestAnswer(IapResult.RepeatedPurchase, "1", "USD");
        ShopManager.RequestPurchase("NoAds", 5, () => ok++);
        Assert.True(GetNoAds() && ok == 1);
        Assert.DoesNotContain("pay", Log);
        Has("iap 3 5 1 1", "iap 3 5 1 3");
    }

    [Fact]
    public void CutScene()
    {
        CutSceneManager m = null;
        SceneManager.RegisterScene("CutScene", () => m = new GameObject("C").AddComponent<CutSceneManager>());
        var p = new GameObject();
        // The template stays inactive so FindObjectsOfType, which skips inactive objects, finds
        // only the director of the played cut scene.
        p.SetActive(false);
        var tl = ScriptableObject.CreateInstance<TimelineAsset>();
        var a = tl.CreateTrack<TrackAsset>("Audio Track");
        Level.Add("D", p.transform).AddComponent<PlayableDirector>().playableAsset = tl;
        Resources.Register("Timeline/Intro", p);
        // The muted audio-track assertion below depends on this preference being 1.
        PlayerPrefs.SetInt("isSound2DMuteBackground", 1);
        SceneManager.RegisterScene("Boot", () => new GameObject("Game").AddComponent<GameLauncher>());
        SceneManager.LoadScene("Boot");
        // Two frames let the launcher move on to Level1 before the cut scene is requested.
        Engine.RunFrames(2);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        var ui = UIManager.Instance;
        int n = 0;
        CutSceneManager.PlayCutScenes("Intro", () => n++);
        Engine.RunFrame();
        Assert.Equal(PlayState.Playing, Object.FindObjectsOfType<PlayableDirector>().Single().state);
        Assert.True(a.muted);
        Has("story 0 Intro");
        // Ending with false only runs the completion callback; ending with true opens the
        // preloading window, and one frame later Level1 is active again.
        m.OnTimelineOver(false);
        Assert.Equal(1, n);
        m.OnTimelineOver(true);
        Assert.NotNull(ui.GetOpenWindow<UIPreloading>(EUIName.Preloading));
        Engine.RunFrame();
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        CutSceneManager.SetCutScenesPlayed(Opening);
        Assert.True(CutSceneManager.GetCutScenesPlayed(Opening));
    }

    /// <summary>
    /// The Museum scene factory sets m during LoadScene, so the helper can return it right after
    /// loading. The layout puts chapter i at x = 10 * i, with a camera point at height 1 and an
    /// interview point at height 2, and gives only the first four chapters a CameraPoints entry and
    /// a tourist, so camera x spans 0 to 30.
    /// </summary>
    static M Museum(string data, int chapters = 4)
    {
        PlayerPrefs.SetString("PlayerMuseumData", data);
        M m = null;
        SceneManager.RegisterScene("Museum", () =>
        {
            new GameObject("Cam") { tag = "MainCamera" }.AddComponent<Camera>();
            new GameObject("D").AddComponent<MuseumDataManager>();
            var r = new GameObject("R").transform;
            foreach (var (i, k) in new[] { (2, "C"), (0, "B"), (1, "Item_Plant") })
                Level.Add(k, r).AddComponent<MuseumItemUnit>().m_Config = new MuseumItemConfig { Index = i, Key = k, UnlockLevel = 7 };
            var cp = Level.Add("CameraPoints", r).transform;
            m = r.gameObject.AddComponent<M>();
            m.ChapterRoot = new GameObject[chapters];
            m.TouristRoot = new GameObject[4];
            for (int i = 0; i < chapters; i++)
            {
                var ch = m.ChapterRoot[i] = Level.Add("Ch", r, 10 * i);
                Level.Add("CameraPoint", ch.transform, 10 * i, 1);
                Level.Add("InterviewPoint", ch.transform, 10 * i, 2);
                // Chapters past the fourth get a root with their points but no CameraPoints entry
                // or tourist; the ten-chapter case relies on this.
                if (i >= 4) continue;
                Level.Add("P", cp, 10 * i);
                var t = m.TouristRoot[i] = Level.Add("T" + i, r);
                t.AddComponent<Animation>().Play();
                Level.Add("A", t.transform).AddComponent<Animator>();
            }
            m.InterviewRoot = Level.Add("IR", r);
            m.InterviewRoot.SetActive(false);
            m.TouristShowRoot = Level.Add("TS", r);
            // Tourist mode starts the camera at this (5, 5) point.
            Level.Add("CameraPoint", m.TouristShowRoot.transform, 5, 5);
            m.TouristShowRoot.SetActive(false);
        });
        SceneManager.LoadScene("Museum");
        return m;
    }

    [Fact]
    public void MuseumScene()
    {
        M.SetMuseumAward(null, null, "C");
        var m = Museum("{\"Own\":[\"C\"],\"Toursit\":[\"T0\"]}");
        var cam = Camera.main.transform;
        // Units come back sorted by config Index, not by creation order, so C, with index 2, is
        // last.
        Assert.Equal("B Item_Plant C", string.Join(" ", m.Units.Select(u => u.m_Config.Key)));
        // Only Item_Plant starts active; B and the awarded C start hidden.
        Assert.Equal(new[] { false, true, false }, m.Units.Select(u => u.gameObject.activeSelf));
        Assert.Equal((10f, 9.8f), (cam.position.x, Camera.main.orthographicSize));
        // C turns on exactly on the 50th frame, and by then the camera has stopped moving.
        Engine.RunFrames(49);
        Assert.False(m.Units[2].gameObject.activeSelf);
        Engine.RunFrame();
        Assert.True(m.Units[2].gameObject.activeSelf && !m.IsMove);
        var t = m.TouristRoot;
        // T0, the tourist in the saved data, walks at moveSpeed 1 while T1 and T2 stay hidden.
        Assert.Equal(1f, t[0].GetComponentInChildren<Animator>().GetFloat("moveSpeed"));
        Assert.False(t[1].activeSelf || t[2].activeSelf);
        // The intro motion reaches the last point at x = 30 within 30 frames and settles back at x
        // = 0 within 300 more.
        m.StartCoroutine(m.FirstShowCameraMotion());
        Assert.True(Engine.RunUntil(() => cam.position.x == 30, 30));
        Engine.RunFrames(300);
        Assert.Equal(0f, cam.position.x, 3);
        float Pan(int c)
        {
            m.UnlockItemMove(c);
            Engine.RunUntil(() => !m.IsMove, 100);
            return cam.position.x;
        }
        // Unlocking with 5 pans to 20, while 99 ends at the last point, 30.
        Assert.Equal(20f, Pan(5));
        m.UnlockItemMove(0);
        Assert.Equal(30f, Pan(99));
        cam.position = new Vector3(-5, 0);
        // Clamping keeps camera x within the span of the camera points, 0 to 30.
        m.ClampCameraPosition();
        Assert.Equal(0f, cam.position.x);
        cam.position = new Vector3(35, 0);
        m.ClampCameraPosition();
        Assert.Equal(30f, cam.position.x);
        SceneManager.LoadScene("X");
        // Leaving the museum resets the award key to an empty string.
        Assert.Equal("", M.ShowAwardKey);
    }

    [Fact]
    public void MuseumStartModes()
    {
        M.SetMuseumAward(2, new LevelConfig(), null);
        var m = Museum("");
        var cam = Camera.main;
        // Award mode for chapter 2 starts the camera on that chapter's camera point (20, 1) at
        // size 6 and moves the interview root to its interview point (20, 2).
        Assert.Equal((new Vector3(20, 1), 6f), (cam.transform.position, cam.orthographicSize));
        Assert.Equal(new Vector3(20, 2), m.InterviewRoot.transform.position);
        bool done = false;
        // Quitting the interview hides its root at once; within 60 frames the camera is back at x
        // = 10, size 9.8, and the callback has run.
        m.CameraQuitInterview(() => done = true);
        Assert.False(m.InterviewRoot.activeSelf);
        Engine.RunFrames(60);
        Assert.Equal((true, 10f, 9.8f), (done, cam.transform.position.x, cam.orthographicSize));
        SceneManager.LoadScene("X");
        // Loading another scene resets the start mode to Normal and clears the next level config.
        Assert.True(M.StartType == M.EStartMode.Normal && M.NextLevelConfig == null);
        M.SetMuseumTourist(new TouristConfig { Key = "T1" });
        m = Museum("");
        cam = Camera.main;
        Assert.Equal((new Vector3(5, 5), 9f), (cam.transform.position, cam.orthographicSize));
        var t = m.TouristRoot;
        // Tourist mode for T1 shows T1 with its animation stopped and keeps T2 hidden.
        Assert.True(t[1].activeSelf && !t[1].GetComponent<Animation>().isPlaying && !t[2].activeSelf);
        m.CemeraQuitTourist(() => done = false);
        Assert.False(m.TouristShowRoot.activeSelf);
        // The camera holds at x = 5 for 99 frames after quitting, then within 60 more reaches x =
        // 0 at size 9.8, and the callback sets done back to false.
        Engine.RunFrames(99);
        Assert.Equal(5f, cam.transform.position.x);
        Engine.RunFrames(60);
        Assert.Equal((false, 0f, 9.8f), (done, cam.transform.position.x, cam.orthographicSize));
        SceneManager.LoadScene("X");
        // a chapter past the camera points returns to the last one
        M.SetMuseumAward(9, new LevelConfig(), null);
        m = Museum("", 10);
        m.CameraQuitInterview(() => done = true);
        Engine.RunFrames(60);
        Assert.Equal((true, 30f), (done, Camera.main.transform.position.x));
        SceneManager.LoadScene("X");
    }
}
