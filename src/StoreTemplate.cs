/*
 * Shop products loaded lazily: the first Tem call parses the JSON table through JsonUtility, and
 * later calls reuse that list. The lookup matches key exactly and gives null when no product has
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A product of the shop, read once from the data table Resources/Data/StoreTemplate.
/// </summary>
[Serializable]
public class StoreTemplate
{
    public string key;
    public string IapId;
    public int GetCoin;

    [Serializable]
    private class StoreTable
    {
        public List<StoreTemplate> Items = new List<StoreTemplate>();
    }

    private static List<StoreTemplate> List_Templates;

    public static StoreTemplate Tem(string key)
    {
        if (List_Templates == null)
        {
            List_Templates = JsonUtility.FromJson<StoreTable>(Resources.Load<TextAsset>("Data/StoreTemplate").text).Items;
        }
        return List_Templates.Find(x => x.key == key);
    }
}
