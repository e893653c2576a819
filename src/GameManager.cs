/*
 * Runs one play session of a level scene whose stages are the roots in m_LevelRoot, with the
 * static m_NowIndex choosing the stage that every lookup helper reads. SetConfigToLoadScene stores
 * the level config statically before loading, so SuperAwake in the new scene can set gravity from
 * it. SuperStart then resets the session state, places player and camera from named children of
 * the first stage and starts the intro coroutine. CheckLevelTarget is called as targets unlock,
 * and once all are unlocked it advances to the next stage or calls GameOver, which waits before
 * raising OnGameOver.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : PBase
{
    /// <summary>
    /// Static so it survives the scene load started by SetConfigToLoadScene and can be read by
    /// SuperAwake of the new scene's instance; null when a scene is opened without it.
    /// </summary>
    public static LevelConfig CurrentLevel = null;

    public static GameManager Instance { get; private set; }
    public int LevelTotalCount => m_LevelRoot.Length;

    /// <summary>
    /// Static, so it is shared across instances and scene loads, but SuperStart resets it to 0;
    /// GetLevelObjController, GetLevelObjControllers and GetLevelObjTransform all index m_LevelRoot
    /// with it.
    /// </summary>
    private static int m_NowIndex;
    public int NowLevelIndex => m_NowIndex < 0 ? 0 : m_NowIndex;

    public int MaxLevelIndex => m_LevelRoot.Length;

    /// <summary>
    /// 是否開啟提示
    /// </summary>
    public static bool IsShowHint;
    /// <summary>
    /// 遊戲是否結束?
    /// </summary>
    public bool IsGameOver { get; private set; }
    /// <summary>
    /// 遊戲計時時間
    /// </summary>
    public float GameTime { get; private set; }
    /// <summary>
    /// 是否勝利?
    /// </summary>
    public bool IsWin { get; private set; }
    /// <summary>
    /// 是否啟動提示?
    /// </summary>
    public bool IsNowLevelHint { get; private set; }

    [Header("Binding")][SerializeField]
    private GameObject[] m_LevelRoot;
    /// <summary>
    /// Played in array order by ShowHintStep.
    /// </summary>
    public PlugUnitBase[] m_PlugHintStep;

    /// <summary>
    /// Gates OnBannerShow, which ShowBannerAds schedules to repeat every 2 seconds; HideBannerAds
    /// clears it so later repeats return early without cancelling the schedule.
    /// </summary>
    private bool b_ShowBanner = true;

    protected override void SuperAwake()
    {
        base.SuperAwake();
        GameManager.Instance = this;
        
        #region 重力設定
        // Gravity is a global physics setting, so it is set on every awake to replace a
        // low-gravity value left by an earlier level; a null config falls back to normal gravity.
        if (CurrentLevel != null && CurrentLevel.IsLowGravity)
        {
            Physics2D.gravity = new Vector2(0, -1.6350001f);
        }
        else
        {
            Physics2D.gravity = new Vector2(0,-9.81f);
        }
        #endregion
    }

    // Use this for initialization
    protected override void SuperStart()
    {
        base.SuperStart();

        IsGameOver = false;
        IsWin = false;

        // Copies the static request for this level; _GameStartMovement clears the static flag, but
        // this copy keeps the value for the whole session.
        IsNowLevelHint = IsShowHint;

        PlugUnitBase.ResetLockState();

        // Reset before the lookups below so they read the first stage.
        m_NowIndex = 0;
        GameTime = 0;

        // Outside the scene named "GameScene", the player spawn, camera position and intro
        // movement are taken from the first stage's named children.
        if (SceneManager.GetActiveScene().name != "GameScene")
        {
            PlayerController.Instance.SetStartPoint(GetLevelObjTransform("PlayerSpawnPoint"));
            Vector3 temp = GetLevelObjTransform("CameraPoint").position;
            // The point's z is replaced with -10 so the camera stays in front of the 2D content
            // instead of taking the point's depth.
            temp.z = -10;
            Camera.main.transform.position = temp;

            StartCoroutine(_GameStartMovement());
        }
    }

    /// <summary>
    /// Returns the AsyncOperation only when isAsync is true; the synchronous path returns null.
    /// CurrentLevel is set first so the loaded scene can read it.
    /// </summary>
    public static AsyncOperation SetConfigToLoadScene(LevelConfig config, bool isAsync = false)
    {
        AsyncOperation ao = null;
        CurrentLevel = config;
        if (isAsync)
        {
            ao = SceneManager.LoadSceneAsync(CurrentLevel.SceneName, LoadSceneMode.Single);
        }
        else
        {
            SceneManager.LoadScene(CurrentLevel.SceneName, LoadSceneMode.Single);
        }
        return ao;
    }

    void Update()
    {
        GameTime += Time.deltaTime;
    }

    public void GameStart()
    {
        IsGameOver = false;
        OnGameStart?.Invoke();
    }
    IEnumerator _GameStartMovement()
    {
        // With no "PlayerStartPoint" child, the player is not moved and the hint check follows at
        // once.
        Transform startPoint = GetLevelObjTransform("PlayerStartPoint");
        if (startPoint != null)
        {
            PlayerController.Instance.MoveToPoint(startPoint);
            yield return new WaitWhile(() => PlayerController.Instance.IsMoveToPoint);
        }
        if (IsShowHint)
        {
            yield return new WaitForSeconds(0.5f);
            // Cleared before the hint plays, so the next level start does not replay it unless the
            // flag is set again.
            IsShowHint = false;
            StartCoroutine(ShowHintStep());
        }
    }

    void OnDestroy()
    {
        StopAllCoroutines();
        HideAds();
    }
    public void GameOver(bool win)
    {
        IsWin = win;
        StartCoroutine(_GameOverMovement(win));
    }
    IEnumerator _GameOverMovement(bool win)
    {
        // Set at once, so CheckLevelTarget and DestroyLevelTarget ignore calls during the delays
        // below.
        IsGameOver = true;
        Transform endPoint = GetLevelObjTransform("PlayerEndPoint");

        if (win && endPoint != null)
        {
            yield return new WaitForSeconds(2f);
            PlayerController.Instance.MoveToPoint(endPoint);

            // The walk to the end point gets at most 5 seconds: the wait ends on arrival or when
            // the countdown runs out, so a stalled player still reaches OnGameOver about 7 seconds
            // after GameOver (2 s plus 5 s).
            float duration = 5f;
            yield return new WaitUntil(() =>
            {
                duration -= Time.deltaTime;
                return PlayerController.Instance.IsMoveToPoint == false || duration <= 0;
            });
        }
        else
        {
            yield return new WaitForSeconds(1.5f);
        }
        OnGameOver?.Invoke(win);
    }
    #region Action for Game Component

    public Action OnGameStart;
    public Action OnLevelFinish;
    public Action<bool> OnGameOver;
    public Action OnPlugMove;

    /// <summary>
    /// Plug indices in the order moves were made; only appended to here, so it grows across every
    /// stage of the session.
    /// </summary>
    private List<int> List_PlugSequence = new List<int>();

    /// <summary>
    /// 檢查關卡全數Ground Unit存檔處理，在Ground Unit紅色Pipe接觸Player後，即進行Unlock執行
    /// </summary>
    public void CheckLevelTarget()
    {
        if (IsGameOver) return;

        // An empty target list counts as done.
        bool isDone = true;
        ILevelTarget[] objController = GetLevelObjControllers<ILevelTarget>();
        foreach (ILevelTarget controller in objController)
        {
            if (controller.IsUnlock == false)
            {
                isDone = false;
                break;
            }
        }
        if (isDone && PlayerController.Instance != null)
        {
            // While the player itself is not unlocked, only its happy run starts; the door, win
            // state and stage change happen on a later call once PlayerController reports
            // IsUnlock.
            if (PlayerController.Instance.IsUnlock == false)
            {
                PlayerController.Instance.StartMove(2f, PlayerController.EMoveType.RunHappy);
            }
            else
            {
                Transform door = GetLevelObjTransform("Door");
                if (door != null)
                {
                    door.GetComponent<Animation>().Play();
                }
                PlayerController.Instance.SetWinState();
                // With 3 stage roots, finishing index 0 or 1 moves to the next stage and finishing
                // index 2 ends the game as a win.
                if (m_NowIndex < m_LevelRoot.Length - 1)
                {
                    StartCoroutine(CheckNextLevel());
                }
                else
                {
                    GameOver(true);
                }
                // Raised in both branches, before the delayed stage change or game-over sequence
                // completes.
                OnLevelFinish?.Invoke();
            }
        }
    }
    IEnumerator CheckNextLevel()
    {
        // m_NowIndex only changes after the 2-second wait, so lookups during the wait still hit
        // the finished stage.
        yield return new WaitForSeconds(2f);
        m_NowIndex++;
        // Reads the next stage's "PlayerStartPoint" because the index was just incremented.
        PlayerController.Instance.MoveToPoint(GetLevelObjTransform("PlayerStartPoint"));
        CameraController.Instance.MotionState = CameraController.EState.Follow;
    }

    public Action OnHintStart;
    public Action OnHintOver;
    /// <summary>
    /// 開啟關卡移動提示
    /// </summary>
    /// <returns></returns>
    public IEnumerator ShowHintStep()
    {
        OnHintStart?.Invoke();
        // Every entry of m_PlugHintStep is shown in order. Null entries are skipped.
        for (int i = 0; i < m_PlugHintStep.Length; i++)
        {
            if (m_PlugHintStep[i] == null) continue;
            yield return m_PlugHintStep[i].DoHint();
        }
        OnHintOver?.Invoke();
    }

    /// <summary>
    /// Accumulates over the session; once the total reaches 15 the player is set to lose, e.g.
    /// three calls adding 5 lose on the third.
    /// </summary>
    private int destroyTreasureCount = 0;
    public void DestroyLevelTarget(int addValue)
    {
        if (IsGameOver) return;
        destroyTreasureCount += addValue;
        if (destroyTreasureCount >= 15)
        {
            PlayerController.Instance.SetFinishState(PlayerController.EFinishType.Lose, false);
        }
    }

    public void AddPlugSequence(int index)
    {
        List_PlugSequence.Add(index);
        OnPlugMove?.Invoke();
    }
    public string GetPlugSequence()
    {
        string sequence = string.Empty;
        // Each index is followed by a semicolon, so [3, 1, 4] gives "3;1;4;" and an empty list
        // gives an empty string.
        List_PlugSequence.ForEach(x => sequence += x + ";");
        return sequence;
    }

    #endregion
    #region Public Method

    public T GetLevelObjController<T>()
    {
        // Both lookups search only the current stage root and its active children; objects under
        // other stage roots are not found.
        return m_LevelRoot[m_NowIndex].GetComponentInChildren<T>();
    }
    public T[] GetLevelObjControllers<T>()
    {
        return m_LevelRoot[m_NowIndex].GetComponentsInChildren<T>();
    }
    public Transform GetLevelObjTransform(string name)
    {
        if (m_LevelRoot == null || m_LevelRoot[m_NowIndex] == null)
        {
            return null;
        }
        // With a plain name, Transform.Find searches only direct children of the stage root and
        // returns null when none matches.
        return m_LevelRoot[m_NowIndex].transform.Find(name);
    }

    public void ShowBannerAds()
    {
        b_ShowBanner = true;
        // Called by method name: the first call runs immediately, then every 2 seconds.
        InvokeRepeating("OnBannerShow", 0f, 2f);
    }
    public void HideBannerAds()
    {
        b_ShowBanner = false;
        WJUtils.HideAds();
    }
    /// <summary>
    /// Called by name from InvokeRepeating; while b_ShowBanner is false it returns before the base
    /// call.
    /// </summary>
    protected new void OnBannerShow()// invoke
    {
        if (b_ShowBanner == false) return;
        base.OnBannerShow();
    }
    #endregion
}
