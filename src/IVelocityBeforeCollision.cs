using UnityEngine;

/// <summary>
/// The velocity sampled in the last physics step, before a collision changed it.
/// </summary>
public interface IVelocityBeforeCollision
{
    Vector2 VelocityBeforeCollision { get; }
}
