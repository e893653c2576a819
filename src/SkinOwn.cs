/*
 * Serializable skin ownership record; a new one selects SkinSetting's default skin and zeroes the
 * index and progress counters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SkinOwn
{
    public int ShowIndex;

    public int ProgressValue;

    public string UseSkin;
    public List<string> Own = new List<string>();

    public SkinOwn()
    {
        UseSkin = SkinSetting.Instance.DefaultSkin.Key;
        ProgressValue = 0;
        ShowIndex = 0;
    }
}
