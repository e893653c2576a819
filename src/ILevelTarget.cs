/// <summary>
/// A level object that must be unlocked before the stage is done; IsLevelKey marks the ones that
/// ask for the level check themselves.
/// </summary>
public interface ILevelTarget
{
    bool IsUnlock { get; }
    bool IsLevelKey { get; }
}
