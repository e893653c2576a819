// Stand-in for Unity's scene loading (SceneManager, Scene); not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode
{
    Single,
    Additive
}

public struct Scene
{
    public string name { get; internal set; }
}

public static class SceneManager
{
    private static readonly Dictionary<string, Action> Dic_Layouts = new Dictionary<string, Action>();
    private static Scene m_Active = new Scene { name = "" };

    public static event Action<Scene, LoadSceneMode> sceneLoaded;
    public static event Action<Scene> sceneUnloaded;

    /// <summary>
    /// Host use: the code that lays out the named scene.
    /// </summary>
    public static void RegisterScene(string name, Action layout)
    {
        Dic_Layouts[name] = layout;
    }

    public static Scene GetActiveScene() => m_Active;

    public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

    /// <summary>
    /// Single: destroys what is not DontDestroyOnLoad, raises sceneUnloaded and makes the new
    /// scene active. Then lays the scene out (its scripts wake once all of it is built) and
    /// raises sceneLoaded.
    /// </summary>
    public static void LoadScene(string sceneName, LoadSceneMode mode)
    {
        Scene scene = new Scene { name = sceneName };
        if (mode == LoadSceneMode.Single)
        {
            Engine.List_Objects.FindAll(go => go.transform.parent == null && !go.b_DontDestroy).ForEach(Engine.DestroyNow);
            sceneUnloaded?.Invoke(m_Active);
            m_Active = scene;
        }
        if (Dic_Layouts.TryGetValue(sceneName, out Action layout))
        {
            List<MonoBehaviour> pending = Engine.List_PendingWake = new List<MonoBehaviour>();
            try
            {
                layout();
            }
            finally
            {
                Engine.List_PendingWake = null;
            }
            pending.ForEach(Engine.Wake);
        }
        sceneLoaded?.Invoke(scene, mode);
    }

    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
    {
        LoadScene(sceneName, mode);
        return new AsyncOperation();
    }

    internal static void Reset()
    {
        Dic_Layouts.Clear();
        sceneLoaded = null;
        sceneUnloaded = null;
        m_Active = new Scene { name = "" };
    }
}
