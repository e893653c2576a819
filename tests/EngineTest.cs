using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: its own PlayerPrefs file, a clean engine and scene, the SDKs' state reset,
/// and the console captured so that tracked events can be read back from the log.
/// </summary>
public abstract class EngineTest : IDisposable
{
    private readonly string m_PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
    private readonly StringWriter m_Log = new StringWriter();
    private readonly TextWriter m_Out = Console.Out;

    protected EngineTest()
    {
        PlayerPrefs.FilePath = m_PrefsFile;
        Engine.Reset();
        WJUtils.Reset();
        IapManager.SetTestAnswer(IapManager.IapResult.Failed, "0", "");
        Gizmos.Clear();
        Physics2D.gravity = new Vector2(0, -9.81f);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        GameManager.CurrentLevel = null;
        GameManager.IsShowHint = false;
        AdsManager.Time_Last_InsertAds = 0;
        AdsManager.OnSceneLoadAds = null;
        Console.SetOut(m_Log);
    }

    protected string Log => m_Log.ToString();

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(m_Out);
        File.Delete(m_PrefsFile);
    }
}
