/*
 * Setting asset listing item keys that count as owned without unlocking; CheckIsDefault is an
 * exact-match lookup in that list.
 */
using System.Collections.Generic;
using UnityEngine;

public class MuseumSetting : SettingScriptable<MuseumSetting>
{
    public List<string> ObtainItems = new List<string>();
    /// <summary>
    /// 檢查是否為不需要解鎖的Item(因為位於解鎖區域外)
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool CheckIsDefault(string key)
    {
        return ObtainItems.Contains(key);
    }
}
