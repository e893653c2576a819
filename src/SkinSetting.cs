/*
 * A settings asset that holds the default skin, named by its Key.
 */
using System;

[Serializable]
public class SkinConfig
{
    public string Key;
}

public class SkinSetting : SettingScriptable<SkinSetting>
{
    public SkinConfig DefaultSkin;
}
