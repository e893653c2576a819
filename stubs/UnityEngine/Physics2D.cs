// Stand-in for Unity's 2D physics (colliders, rigidbodies, raycasts, contacts); not Unity's code.
using System;

namespace UnityEngine;

public enum ForceMode2D
{
    Force,
    Impulse
}

public static class Physics2D
{
    public static Vector2 gravity = new Vector2(0, -9.81f);

    /// <summary>
    /// Nearest enabled collider on the masked layers along the ray, axis-aligned; a collider
    /// holding the origin (edge included) is skipped. collider is null on a miss.
    /// </summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = ~0)
    {
        Vector2 dir = direction.normalized;
        RaycastHit2D best = default;
        best.distance = float.PositiveInfinity;
        foreach (Collider2D col in Object.FindObjectsOfType<Collider2D>())
        {
            // The default mask here is ~0, which includes the Ignore Raycast layer, and a collider
            // holding the origin is skipped. Unity's default mask leaves out Ignore Raycast, and
            // by default Unity reports a collider holding the origin at distance 0.
            if (!col.enabled || (layerMask & (1 << col.gameObject.layer)) == 0 || col.Contains(origin))
            {
                continue;
            }
            if (col.Cast(origin, dir, out float t, out Vector2 normal) && t <= distance && t < best.distance)
            {
                best = new RaycastHit2D
                {
                    collider = col,
                    rigidbody = col.attachedRigidbody,
                    point = origin + dir * t,
                    normal = normal,
                    distance = t
                };
            }
        }
        return best.collider == null ? default : best;
    }
}

public struct RaycastHit2D
{
    public Collider2D collider;
    public Rigidbody2D rigidbody;
    public Vector2 point;
    public Vector2 normal;
    public float distance;
}

public abstract class Collider2D : Behaviour
{
    public Vector2 offset;
    public bool isTrigger;

    public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

    protected Vector2 Center => (Vector2)transform.position + offset;

    internal abstract bool Contains(Vector2 point);

    /// <summary>Entry distance along a unit direction from an origin outside the collider.</summary>
    internal abstract bool Cast(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal);
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size = new Vector2(1, 1);

    internal override bool Contains(Vector2 p)
    {
        Vector2 d = p - Center;
        return Math.Abs(d.x) <= size.x / 2 && Math.Abs(d.y) <= size.y / 2;
    }

    internal override bool Cast(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal)
    {
        // Only offset and size set the box here; Unity's BoxCollider2D also turns and scales with
        // its transform.
        Vector2 min = Center - size / 2, max = Center + size / 2;
        float near = float.NegativeInfinity, far = float.PositiveInfinity;
        normal = default;
        for (int axis = 0; axis < 2; axis++)
        {
            float o = axis == 0 ? origin.x : origin.y;
            float d = axis == 0 ? dir.x : dir.y;
            float lo = axis == 0 ? min.x : min.y;
            float hi = axis == 0 ? max.x : max.y;
            if (d == 0)
            {
                if (o < lo || o > hi)
                {
                    distance = 0;
                    return false;
                }
                continue;
            }
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            if (Math.Min(t1, t2) > near)
            {
                near = Math.Min(t1, t2);
                normal = axis == 0 ? new Vector2(-Math.Sign(d), 0) : new Vector2(0, -Math.Sign(d));
            }
            far = Math.Min(far, Math.Max(t1, t2));
        }
        distance = near;
        return near >= 0 && near <= far;
    }
}

public class CircleCollider2D : Collider2D
{
    public float radius = 0.5f;

    internal override bool Contains(Vector2 p)
    {
        // The radius is not scaled by the transform here, unlike Unity.
        return (p - Center).sqrMagnitude <= radius * radius;
    }

    internal override bool Cast(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal)
    {
        Vector2 m = origin - Center;
        float b = Vector2.Dot(m, dir);
        float disc = b * b - (m.sqrMagnitude - radius * radius);
        distance = -b - MathF.Sqrt(Math.Max(disc, 0));
        normal = (origin + dir * distance - Center).normalized;
        return disc >= 0 && distance >= 0;
    }
}

/// <summary>Keeps velocities for a host; nothing moves by itself.</summary>
public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float angularVelocity;
    public float gravityScale = 1;
    public float mass = 1;

    public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
    {
        // Velocity changes at once here; Unity applies the force at the next physics step.
        velocity += force * Step(mode);
    }

    public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
    {
        // Divides by mass here, where Unity divides torque by the body's rotational inertia.
        angularVelocity += torque * Step(mode);
    }

    private float Step(ForceMode2D mode)
    {
        return (mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime) / mass;
    }
}

public struct ContactPoint2D
{
    public ContactPoint2D(Vector2 point, Vector2 normal)
    {
        this.point = point;
        this.normal = normal;
    }

    public Vector2 point { get; set; }
    public Vector2 normal { get; set; }
}

/// <summary>A contact a host fills and sends with SendMessage("OnCollisionEnter2D", collision).</summary>
public class Collision2D
{
    private Rigidbody2D m_Rigidbody;
    private bool b_RigidbodySet;

    public Collision2D(Collider2D collider, Vector2 relativeVelocity = default, params ContactPoint2D[] contacts)
    {
        this.collider = collider;
        this.relativeVelocity = relativeVelocity;
        this.contacts = contacts;
    }

    /// <summary>The other object's collider.</summary>
    public Collider2D collider { get; set; }
    public Vector2 relativeVelocity { get; set; }
    public ContactPoint2D[] contacts { get; set; }

    /// <summary>Defaults to collider.attachedRigidbody until set.</summary>
    public Rigidbody2D rigidbody
    {
        get => b_RigidbodySet ? m_Rigidbody : collider.attachedRigidbody;
        set
        {
            m_Rigidbody = value;
            b_RigidbodySet = true;
        }
    }

    public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    public Transform transform => gameObject.transform;
    public int contactCount => contacts.Length;

    public int GetContacts(ContactPoint2D[] array)
    {
        int count = Math.Min(array.Length, contacts.Length);
        Array.Copy(contacts, array, count);
        return count;
    }
}
