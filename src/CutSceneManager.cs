/*
 * Plays a cut-scene timeline in its own scene and hands control back afterwards. PlayCutScenes
 * stores the prefab name and a finish callback in static fields, which survive loading the
 * CutScene scene. Start in that scene instantiates the prefab from Resources under Timeline, mutes
 * its audio tracks according to the saved preference and plays it. OnTimelineOver then runs the
 * oldest queued callback, or opens the preloading window when none is queued.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using TORVILOR;


public class CutSceneManager : MonoBehaviour
{
    public static CutSceneManager Instance { get; private set; }

    public enum ECutScenesType
    {
        None = 0,
        Opening = 1,
    }

    /// <summary>
    /// FIFO of finish callbacks: each PlayCutScenes call adds one and each OnTimelineOver removes
    /// one.
    /// </summary>
    static Queue<Action> onPlayOver = new Queue<Action>();
    static string onloadedPlay = null;

    PlayableDirector m_Director;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (onloadedPlay == null)
            return;
        var ts = Instantiate(Resources.Load<GameObject>("Timeline/" + onloadedPlay));

        m_Director = ts.GetComponentInChildren<PlayableDirector>();

        m_Director.Stop();

        var timelineAsset = m_Director.playableAsset as TimelineAsset;
        foreach (TrackAsset track in timelineAsset.GetOutputTracks())
        {
            // Only tracks whose names contain "Audio Track" are changed; they are muted when the
            // stored preference equals 1.
            if (track.name.Contains("Audio Track"))
                track.muted = PlayerPrefs.GetInt("isSound2DMuteBackground") == 1;
        }

        m_Director.Play();

        MagicTavernHelper.Track("story", 0, onloadedPlay);
    }

    void Update()
    {
    }

    public static void SetCutScenesPlayed(ECutScenesType type)
    {
        // The key is built from the enum name, for example "CutScenes_Opening".
        PlayerPrefs.SetInt("CutScenes_" + type, 1);
        PlayerPrefs.Save();
    }

    public static bool GetCutScenesPlayed(ECutScenesType type)
    {
        return PlayerPrefs.GetInt("CutScenes_" + type, 0) == 1;
    }

    public static void PlayCutScenes(string _prefab, Action _onPlayOver)
    {
        onloadedPlay = _prefab;
        onPlayOver.Enqueue(_onPlayOver);
        SceneManager.LoadScene("CutScene");
    }

    public void OnTimelineOver(bool skip)
    {
        // Story event code: 0 at start, 1 when finished, 2 when skipped.
        MagicTavernHelper.Track("story", skip ? 2 : 1, onloadedPlay);
        if (onPlayOver.Count > 0)
        {
            Action action = onPlayOver.Dequeue();
            action();
        }
        else if (UIManager.Instance != null)
        {
            UIManager.Instance.OpenWindow<UIPreloading>(EUIName.Preloading, null);
        }
    }
}
