using System;

/// <summary>
/// One level: the scene that holds it and its gravity. LevelSetting finds it by Level.
/// </summary>
[Serializable]
public class LevelConfig
{
    public int Level;
    public string SceneName;
    public bool IsLowGravity;
}
