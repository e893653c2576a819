using UnityEngine;

public static class TUtility
{
    /// <summary>
    /// True when the hit is fast enough to kill: the speed of the other body against this one
    /// before the impact, or the relative velocity of the contact, reaches GameSetting.DeadObjectSpeed.
    /// </summary>
    public static bool CheckDeadObjectSpeed(Vector2 self, Vector2 other, Vector2 relative)
    {
        return Mathf.Max((other - self).magnitude, relative.magnitude) >= GameSetting.DeadObjectSpeed;
    }
}
