/*
 * Maps a level number to its config. GetLevelConfig first finds the chapter whose list holds that
 * level, then searches that list again. An unknown level gives null rather than throwing.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ChapterConfig
{
    public int ChapterIndex;
    public List<LevelConfig> Levels = new List<LevelConfig>();
}

/// <summary>
/// The chapters and the levels each one holds.
/// </summary>
public class LevelSetting : SettingScriptable<LevelSetting>
{
    public List<ChapterConfig> Chapters = new List<ChapterConfig>();

    public ChapterConfig GetLevelChapter(int level)
    {
        return Chapters.Find(x => x.Levels.Exists(y => y.Level == level));
    }

    public LevelConfig GetLevelConfig(int level)
    {
        return GetLevelChapter(level)?.Levels.Find(x => x.Level == level);
    }
}
