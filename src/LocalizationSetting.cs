using System;
using System.Collections.Generic;

[Serializable]
public class LocalizationEntry
{
    public string Key;
    public string Value;
}

/// <summary>
/// Texts by key, kept as a list since settings assets hold no dictionaries. A missing key gives
/// the key itself.
/// </summary>
public class LocalizationSetting : SettingScriptable<LocalizationSetting>
{
    public List<LocalizationEntry> Entries = new List<LocalizationEntry>();

    public string GetString(string key)
    {
        LocalizationEntry entry = Entries.Find(x => x.Key == key);
        return entry != null ? entry.Value : key;
    }
}
