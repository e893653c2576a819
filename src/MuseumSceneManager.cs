/*
 * Sets up and drives the museum scene camera. Code in another scene sets static start data through
 * SetMuseumAward or SetMuseumTourist before loading; Awake reads it to choose camera position,
 * zoom and which items and tourists show, and OnSceneUnloaded resets it when the scene is left.
 * Camera points are the children of the "CameraPoints" object in order, and each camera move runs
 * as a coroutine that sets IsMove while it runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;

public class MuseumSceneManager : MonoBehaviour
{
    public enum EStartMode
    {
        Normal,
        Interview,
        Tourist
    }

    /// <summary>
    /// Static so the mode chosen before loading survives the scene load; reset to Normal by
    /// OnSceneUnloaded.
    /// </summary>
    private static EStartMode m_StartType = EStartMode.Normal;

    public static MuseumSceneManager Instance { get; private set; }
    public static int InterViewChapter { get; private set; }
    public static EStartMode StartType => m_StartType;
    public static LevelConfig NextLevelConfig { get; private set; }
    public static string ShowAwardKey { get; private set; }
    public static TouristConfig ShowTouristConfig { get; private set; }

    public GameObject[] ChapterRoot;

    public GameObject InterviewRoot;

    [Space]
    public GameObject[] TouristRoot;
    public GameObject TouristShowRoot;

    public float MoveSpeed = 10f;
    public float SizeDuration = 1f;

    [Space]
    private List<MuseumItemUnit> List_Units;
    /// <summary>
    /// Read-only view of the list that Awake sorts by config Index.
    /// </summary>
    public IList<MuseumItemUnit> Units => List_Units.AsReadOnly();
    public bool IsMove { get; private set; }
    private Transform[] CameraPoints;

    void Awake()
    {
        Instance = this;

        // Subscribed on each Awake; the handler removes itself on the first unload, so handlers do
        // not pile up.
        SceneManager.sceneUnloaded += OnSceneUnloaded;

        List_Units = new List<MuseumItemUnit>(GetComponentsInChildren<MuseumItemUnit>());
        // Sorted before Init, so units are initialized in ascending config Index order.
        List_Units.Sort((x, y) => x.m_Config.Index.CompareTo(y.m_Config.Index));
        List_Units.ForEach(x => x.Init());

        IsMove = false;

        //獲取攝影機移動點
        Transform cpRoot = GameObject.Find("CameraPoints").transform;
        // Child order defines the points; ClampCameraPosition treats the first as the minimum x
        // and the last as the maximum, so children must run left to right.
        CameraPoints = new Transform[cpRoot.childCount];
        for (int i = 0; i < CameraPoints.Length; i++)
        {
            CameraPoints[i] = cpRoot.GetChild(i);
        }
        Camera.main.transform.position = CameraPoints[0].position;

        //依照進入地圖方式做攝影機移動處理
        switch (m_StartType)
        {
            case EStartMode.Interview:
                // Interview mode sets IsMove with no coroutine to clear it here; it stays true
                // until a later MoveTo, such as the one in CameraQuitInterview, finishes.
                Camera.main.transform.position = ChapterRoot[InterViewChapter].transform.Find("CameraPoint").position;
                InterviewRoot.transform.position = ChapterRoot[InterViewChapter].transform.Find("InterviewPoint").position;
                InterviewRoot.SetActive(true);
                Camera.main.orthographicSize = 6f;
                IsMove = true;
                break;
            case EStartMode.Tourist:
                TouristShowRoot.SetActive(true);
                Camera.main.transform.position = TouristShowRoot.transform.Find("CameraPoint").position;
                Camera.main.orthographicSize = 9f;
                break;
            case EStartMode.Normal:
                Camera.main.orthographicSize = 9.8f;
                break;
        }

        //如果有提供獎勵展示道具的名稱，在地圖中則是將展示Unit隱藏，並開啟獎勵展示處理，最後攝影機也為獎勵展示移動
        if (ShowAwardKey != string.Empty)
        {
            foreach (MuseumItemUnit item in List_Units)
            {
                if (item.m_Config.Key == ShowAwardKey)
                {
                    item.gameObject.SetActive(false);

                    if (m_StartType == EStartMode.Normal)
                    {
                        int chapterIndex = LevelSetting.Instance.GetLevelChapter(item.m_Config.UnlockLevel).ChapterIndex;
                        // Two chapters share one camera point: chapter index divided by 2, so
                        // chapters 4 and 5 both use point 2; the result is clamped to the last
                        // point.
                        int cpIndex = Mathf.Clamp(chapterIndex / 2, 0, CameraPoints.Length - 1);
                        Camera.main.transform.position = CameraPoints[cpIndex].position;
                    }
                    // The award item is hidden first and shown again by WaitShowAward after 1
                    // second.
                    StartCoroutine(WaitShowAward(item));
                    break;
                }
            }
        }

        //旅客處裡
        foreach (GameObject item in TouristRoot)
        {
            // Tourists already triggered walk at moveSpeed 1, the one being shown now appears with
            // its Animation stopped and moveSpeed 0, and all others are hidden.
            if (MuseumDataManager.Instance.CheckTourist(item.name))
            {
                item.SetActive(true);
                item.GetComponentInChildren<Animator>().SetFloat("moveSpeed", 1);
            }
            else if (ShowTouristConfig != null && item.name == ShowTouristConfig.Key)
            {
                item.SetActive(true);
                item.GetComponent<Animation>().Stop();
                item.GetComponentInChildren<Animator>().SetFloat("moveSpeed", 0);
            }
            else item.SetActive(false);
        }
    }

    IEnumerator WaitShowAward(MuseumItemUnit item)
    {
        IsMove = true;
        yield return new WaitForSeconds(1f);
        item.Show();
        IsMove = false;
    }
    /// <summary>
    /// 如果是第一次進入，來回來一次動畫
    /// </summary>
    /// <returns></returns>
    public IEnumerator FirstShowCameraMotion()
    {
        IsMove = true;
        // Eases to the last point with MoveTo, waits 1 second, then sweeps linearly back to point
        // 0 taking one second per camera point, e.g. 4 points give a 4-second sweep.
        yield return StartCoroutine(MoveTo(CameraPoints[CameraPoints.Length - 1].position, 0f));
        yield return new WaitForSeconds(1f);
        Camera.main.transform.position = CameraPoints[CameraPoints.Length - 1].position;
        float duration = CameraPoints.Length;
        float time = 0;
        yield return new WaitWhile(() =>
        {
            // time is read before it is incremented, so the first frame sits exactly on the last
            // point.
            Camera.main.transform.position = Vector3.Lerp(CameraPoints[CameraPoints.Length - 1].position, CameraPoints[0].position, time / duration);
            time += Time.deltaTime;
            return time < duration;
        });
        IsMove = false;
    }
    public Vector3 GetCameraPoint(int index)
    {
        return CameraPoints[index].position;
    }
    void OnSceneUnloaded(Scene current)
    {
        SceneManager.sceneUnloaded -= OnSceneUnloaded;
        m_StartType = EStartMode.Normal;
        NextLevelConfig = null;
        ShowAwardKey = string.Empty;
        ShowTouristConfig = null;
    }

    /// <summary>
    /// With a null chapter the mode is left as it was, Normal after an unload reset, and only the
    /// award key and next config are stored.
    /// </summary>
    public static void SetMuseumAward(int? chapter, LevelConfig nextConfig, string showKey)
    {
        if (chapter != null)
        {
            InterViewChapter = chapter.Value;
            m_StartType = EStartMode.Interview;
        }
        NextLevelConfig = nextConfig;
        ShowAwardKey = showKey;
    }
    public static void SetMuseumTourist(TouristConfig config)
    {
        ShowTouristConfig = config;
        m_StartType = EStartMode.Tourist;
    }

    public void ClampCameraPosition()
    {
        if (Camera.main.transform.position.x < CameraPoints[0].position.x)
        {
            Camera.main.transform.position = CameraPoints[0].position;
        }
        else if (Camera.main.transform.position.x > CameraPoints[CameraPoints.Length - 1].position.x)
        {
            Camera.main.transform.position = CameraPoints[CameraPoints.Length - 1].position;
        }
    }

    Coroutine Co_MoveTo;
    public void UnlockItemMove(int chapterIndex)
    {
        // Stops the previous tracked move first so two moves do not pull the camera at once; moves
        // started elsewhere are not tracked by Co_MoveTo.
        int cpIndex = Mathf.Clamp(chapterIndex / 2, 0, CameraPoints.Length - 1);
        if (Co_MoveTo != null)
        {
            StopCoroutine(Co_MoveTo);
        }
        Co_MoveTo = StartCoroutine(MoveTo(CameraPoints[cpIndex].position, 0f));
    }
    public IEnumerator MoveTo(Vector3 pos, float delay, float? moveSpeed = null, Action onMoveOver = null)
    {
        IsMove = true;
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);

        }
        if (moveSpeed == null)
        {
            moveSpeed = MoveSpeed;
        }
        yield return new WaitUntil(() =>
        {
            // Each frame covers Time.deltaTime times speed of the remaining gap, so the camera
            // slows near the target; at speed 10 and 60 fps that is about 17% per frame.
            // Vector2.Distance ignores z, and the final snap sets the exact position.
            Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, pos, Time.deltaTime * moveSpeed.Value);
            return Vector2.Distance(Camera.main.transform.position, pos) < 0.1f;
        });
        Camera.main.transform.position = pos;
        IsMove = false;
        onMoveOver?.Invoke();
    }
    IEnumerator LerpSize(float size, float? delay = null)
    {
        if (delay != null)
        {
            yield return new WaitForSeconds(delay.Value);
        }
        float duration = 0f;
        float oldSize = Camera.main.orthographicSize;
        yield return new WaitUntil(() =>
        {
            // Linear change over SizeDuration seconds from the size at the start.
            Camera.main.orthographicSize = Mathf.Lerp(oldSize, size, duration / SizeDuration);
            duration += Time.deltaTime;
            return duration >= SizeDuration;
        });
        Camera.main.orthographicSize = size;
    }

    public void CameraQuitInterview(Action onOver)
    {
        // Clamped to the last camera point, as in UnlockItemMove.
        Vector3 targetPos = CameraPoints[Mathf.Clamp(InterViewChapter / 2, 0, CameraPoints.Length - 1)].position;
        StartCoroutine(MoveTo(targetPos, 0f, onMoveOver: onOver));
        StartCoroutine(LerpSize(9.8f));
        InterviewRoot.SetActive(false);
    }
    public void CemeraQuitTourist(Action onOver)
    {
        TouristShowRoot.SetActive(false);
        // Both the move back to point 0 and the zoom to 9.8 wait 2 seconds before starting.
        StartCoroutine(MoveTo(GetCameraPoint(0), 2, onMoveOver: onOver));
        StartCoroutine(LerpSize(9.8f, 2));
    }

    [ContextMenu("Test Lerp Size")]
    void TestLerpSize()
    {
        StartCoroutine(LerpSize(9.8f));
    }
}
