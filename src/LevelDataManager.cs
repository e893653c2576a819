/*
 * Keeps per-level play statistics stored as one JSON string through GameData. PlayerLevelData
 * keeps them in a dictionary keyed by level key and copies it to and from a serialized list around
 * JsonUtility conversion, since JsonUtility does not write dictionaries. LevelDataManager loads on
 * Awake; each counter method creates the entry on demand, updates it and saves at once.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class LevelData
{
    public int Key;
    public int TotalTimes;
    /// <summary>
    /// The first-clear counters only grow while IsClear is false, so they count the plays, revives
    /// and hints used before the first clear.
    /// </summary>
    public int FirstClearTimes;
    public int FirstClearReviveTimes;
    public int FirstClearHintTimes;
    public bool IsClear;

    public LevelData(int key)
    {
        Key = key;
    }
}
[Serializable]
public class PlayerLevelData : ISerializationCallbackReceiver
{
    [SerializeField]
    private List<LevelData> List_Data = new List<LevelData>();
    public Dictionary<int, LevelData> Dic_Data = new Dictionary<int, LevelData>();

    /// <summary>
    /// Rebuilds the list just before JsonUtility writes, so only List_Data reaches the JSON.
    /// </summary>
    public void OnBeforeSerialize()
    {
        List_Data = new List<LevelData>(Dic_Data.Values);
    }
    public void OnAfterDeserialize()
    {
        // Indexer assignment: a duplicate key in the list keeps the later entry instead of
        // throwing.
        foreach (LevelData data in List_Data)
        {
            Dic_Data[data.Key] = data;
        }
    }
}
public class LevelDataManager : MonoBehaviour
{
    protected PlayerLevelData m_Data;
    public static LevelDataManager Instance { get; private set; }
    void Awake()
    {
        Instance = this;
        Load();
    }

    public void Load()
    {
        string data = GameData.GetLevelData();
        // A missing or empty saved string starts fresh data.
        if (string.IsNullOrEmpty(data))
        {
            m_Data = new PlayerLevelData();
        }
        else
        {
            m_Data = JsonUtility.FromJson<PlayerLevelData>(data);
        }
    }
    public void Save()
    {
        string data = JsonUtility.ToJson(m_Data);
        GameData.SetLevelData(data);
    }

    public void AddPlayTimes(int key)
    {
        if (m_Data == null) m_Data = new PlayerLevelData();
        if (m_Data.Dic_Data.ContainsKey(key) == false)
        {
            m_Data.Dic_Data.Add(key, new LevelData(key));
        }
        // Three plays before the first clear and two after give TotalTimes 5 and FirstClearTimes
        // 3.
        m_Data.Dic_Data[key].TotalTimes++;
        if (m_Data.Dic_Data[key].IsClear == false)
        {
            m_Data.Dic_Data[key].FirstClearTimes++;
        }
        Save();
    }
    public void AddReviveTimes(int key)
    {
        if (m_Data == null) m_Data = new PlayerLevelData();
        if (m_Data.Dic_Data.ContainsKey(key) == false)
        {
            m_Data.Dic_Data.Add(key, new LevelData(key));
        }
        // Revives after the first clear are neither counted nor saved.
        if (m_Data.Dic_Data[key].IsClear == false)
        {
            m_Data.Dic_Data[key].FirstClearReviveTimes++;
            Save();
        }
    }
    public void AddHintTimes(int key)
    {
        if (m_Data == null) m_Data = new PlayerLevelData();
        if (m_Data.Dic_Data.ContainsKey(key) == false)
        {
            m_Data.Dic_Data.Add(key, new LevelData(key));
        }
        if (m_Data.Dic_Data[key].IsClear == false)
        {
            m_Data.Dic_Data[key].FirstClearHintTimes++;
            Save();
        }
    }
    /// <summary>
    /// Does nothing when the key has never been played.
    /// </summary>
    public void SetLevelClear(int key)
    {
        if (m_Data == null || m_Data.Dic_Data.ContainsKey(key) == false) return;
        m_Data.Dic_Data[key].IsClear = true;
        Save();
    }

    public int GetTotalTimes(int key)
    {
        if (m_Data == null) return 0;
        if (m_Data.Dic_Data.ContainsKey(key))
        {
            return m_Data.Dic_Data[key].TotalTimes;
        }
        return 0;
    }
    public int GetFirstClearTimes(int key)
    {
        if (m_Data == null) return 0;
        if (m_Data.Dic_Data.ContainsKey(key))
        {
            // Returns 0 until the level is cleared, even after recorded attempts.
            return m_Data.Dic_Data[key].IsClear ? m_Data.Dic_Data[key].FirstClearTimes : 0;
        }
        return 0;
    }
    public int GetFirstClearReviveTimes(int key)
    {
        if (m_Data == null) return 0;
        if (m_Data.Dic_Data.ContainsKey(key))
        {
            return m_Data.Dic_Data[key].IsClear ? m_Data.Dic_Data[key].FirstClearReviveTimes : 0;
        }
        return 0;
    }
    public int GetFirstClearHintTimes(int key)
    {
        if (m_Data == null) return 0;
        if (m_Data.Dic_Data.ContainsKey(key))
        {
            return m_Data.Dic_Data[key].IsClear ? m_Data.Dic_Data[key].FirstClearHintTimes : 0;
        }
        return 0;
    }
}
