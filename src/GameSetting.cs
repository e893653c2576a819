/// <summary>
/// Tuning values shared by the level scripts.
/// </summary>
public static class GameSetting
{
    public static float CameraLerpSpeed = 3f;
    public static float PlayerMoveForce = 0.5f;
    public static float PlayerMaxSpeed = 5f;
    /// <summary>
    /// Units per second of the player's walk to a point.
    /// </summary>
    public static float PlayerWalkSpeed = 3f;
    /// <summary>
    /// Units per second of a pulled plug.
    /// </summary>
    public static float PlugMoveSpeed = 10f;
    public static float PlugMoveDistance = 5f;
    public static float HintShowTime = 1f;
    /// <summary>
    /// A hit at this speed or faster kills.
    /// </summary>
    public static float DeadObjectSpeed = 5f;
}
