/*
 * Records the rigidbody's velocity every physics step, so collision handlers can read the speed
 * from before the impact.
 */
using UnityEngine;

public class DeadObjectSpeedUnit : MonoBehaviour, IVelocityBeforeCollision
{
    private Rigidbody2D m_Rigidbody;
    public Vector2 VelocityBeforeCollision { get; private set; }

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        VelocityBeforeCollision = m_Rigidbody.velocity;
    }

}
