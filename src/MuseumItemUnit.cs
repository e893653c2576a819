/*
 * Museum exhibits: Init shows the object only if MuseumDataManager reports its config key as
 * owned. Show activates it and plays its Animation when one is attached.
 */
using System;
using UnityEngine;

[Serializable]
public class MuseumItemConfig
{
    public int Index;
    public string Key;
    public int UnlockLevel;
}

/// <summary>
/// An exhibit of the museum, shown only once owned.
/// </summary>
public class MuseumItemUnit : MonoBehaviour
{
    public MuseumItemConfig m_Config = new MuseumItemConfig();

    public void Init()
    {
        gameObject.SetActive(MuseumDataManager.Instance.CheckOwn(m_Config.Key));
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Animation anim = GetComponent<Animation>();
        if (anim != null)
        {
            anim.Play();
        }
    }
}
