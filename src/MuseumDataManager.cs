/*
 * Persists which museum items the player owns and which tourist events have fired, as two string
 * lists written as JSON under one PlayerPrefs key. Each add ignores duplicates and saves at once,
 * and the ownership check also accepts keys that MuseumSetting lists as defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MuseumData
{
    public List<string> Own = new List<string>();
    public List<string> Toursit = new List<string>();
}
public class MuseumDataManager : MonoBehaviour
{
    private const string DATA_KEY = "PlayerMuseumData";
    private MuseumData m_Data;
    public static MuseumDataManager Instance { get; private set; }
    void Awake()
    {
        Instance = this;
        Load();
    }

    public void Load()
    {
        // A missing key yields the empty default, which starts fresh data.
        string data = PlayerPrefs.GetString(DATA_KEY, string.Empty);
        if (string.IsNullOrEmpty(data))
        {
            m_Data = new MuseumData();
        }
        else
        {
            m_Data = JsonUtility.FromJson<MuseumData>(data);
        }
    }
    public void Save()
    {
        string data = JsonUtility.ToJson(m_Data);
        PlayerPrefs.SetString(DATA_KEY, data);
        PlayerPrefs.Save();
    }

    public void AddItem(string key)
    {
        // Returns before saving when the key is already present, so repeated unlocks do not
        // rewrite the prefs.
        if (m_Data.Own.Contains(key)) return;
        m_Data.Own.Add(key);
        Save();
    }
    /// <summary>
    /// 檢查是否擁有，是為True，否為False
    /// </summary>
    public bool CheckOwn(string key)
    {
        // True either from saved ownership or from the default list, so default items need no
        // saved entry.
        return m_Data.Own.Contains(key) || MuseumSetting.Instance.CheckIsDefault(key);
    }

    public void AddTourist(string key)
    {
        if (m_Data.Toursit.Contains(key)) return;
        m_Data.Toursit.Add(key);
        Save();
    }
    /// <summary>
    /// 得到Tour事件是否觸發，觸發為True，沒有為False
    /// </summary>
    public bool CheckTourist(string key)
    {
        return m_Data.Toursit.Contains(key);
    }
}
