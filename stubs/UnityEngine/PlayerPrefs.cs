// Stand-in for Unity's PlayerPrefs, kept in a JSON file so values last from run to run; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine;

/// <summary>
/// Every change is written to FilePath at once, so values last from run to run.
/// </summary>
public static class PlayerPrefs
{
    private static string m_FilePath;
    private static Dictionary<string, object> Dic_Values;

    /// <summary>
    /// Defaults to the env var PLAYERPREFS_FILE, else PlayerPrefs.json in the current
    /// directory; setting it reloads the values from that file.
    /// </summary>
    public static string FilePath
    {
        get
        {
            string env = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
            return m_FilePath ??= string.IsNullOrEmpty(env) ? Path.GetFullPath("PlayerPrefs.json") : env;
        }
        set
        {
            m_FilePath = value;
            Dic_Values = null;
        }
    }

    private static Dictionary<string, object> Values
    {
        get
        {
            if (Dic_Values == null)
            {
                Dic_Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (JProperty p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                    {
                        Dic_Values[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value
                            : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
                    }
                }
            }
            return Dic_Values;
        }
    }

    private static void Set(string key, object value)
    {
        Values[key] = value;
        Save();
    }

    public static void SetInt(string key, int value) => Set(key, value);
    public static void SetFloat(string key, float value) => Set(key, value);
    public static void SetString(string key, string value) => Set(key, value);
    public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
    public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    public static bool HasKey(string key) => Values.ContainsKey(key);

    public static void DeleteKey(string key)
    {
        Values.Remove(key);
        Save();
    }

    public static void DeleteAll()
    {
        Values.Clear();
        Save();
    }

    public static void Save()
    {
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
    }
}
