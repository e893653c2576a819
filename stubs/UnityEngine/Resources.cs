// Stand-in for Unity's Resources, ScriptableObject and TextAsset; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
}

public class TextAsset : Object
{
    public TextAsset(string text = "")
    {
        this.text = text;
    }

    public string text { get; }
}

/// <summary>
/// Load gives Resources/&lt;path&gt;.json beside the program (as a ScriptableObject or
/// TextAsset), else the asset the host registered, else a blank placeholder. A loaded asset is
/// kept, so loading a path again gives the same asset.
/// </summary>
public static class Resources
{
    private static readonly Dictionary<string, Object> Dic_Registered = new Dictionary<string, Object>();
    private static readonly Dictionary<(string, Type), Object> Dic_Loaded = new Dictionary<(string, Type), Object>();

    /// <summary>
    /// Host use. A GameObject given here leaves the scene and becomes a prefab asset whose
    /// scripts never run; its root is made active so copies come out active. Build it inactive
    /// (SetActive(false) before adding scripts) so nothing wakes before this call.
    /// </summary>
    public static void Register(string path, Object asset)
    {
        if (asset is GameObject go)
        {
            go.SetLive(false);
            go.b_Active = true;
        }
        Dic_Registered[path] = asset;
        Dic_Loaded.Clear();
    }

    public static T Load<T>(string path) where T : Object
    {
        if (!Dic_Loaded.TryGetValue((path, typeof(T)), out Object asset) || asset == null)
        {
            asset = Dic_Loaded[(path, typeof(T))] = Find(path, typeof(T));
        }
        return (T)asset;
    }

    private static Object Find(string path, Type type)
    {
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
        bool isScriptable = typeof(ScriptableObject).IsAssignableFrom(type);
        Object asset = null;
        if (File.Exists(file) && isScriptable)
        {
            asset = ScriptableObject.CreateInstance(type);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
        }
        else if (File.Exists(file) && type == typeof(TextAsset))
        {
            asset = new TextAsset(File.ReadAllText(file));
        }
        else if (Dic_Registered.TryGetValue(path, out Object registered))
        {
            GameObject go = registered as GameObject ?? (registered as Component)?.gameObject;
            return type.IsInstanceOfType(registered) ? registered : type == typeof(GameObject) ? go : go?.GetComponent(type);
        }
        else if (isScriptable)
        {
            asset = ScriptableObject.CreateInstance(type);
        }
        else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            GameObject go = new GameObject(Path.GetFileName(path), false);
            return type == typeof(GameObject) ? go : go.AddComponent(type);
        }
        else
        {
            asset = (Object)Activator.CreateInstance(type, true);
        }
        asset.name = Path.GetFileName(path);
        return asset;
    }

    internal static void Reset()
    {
        Dic_Registered.Clear();
        Dic_Loaded.Clear();
    }
}
