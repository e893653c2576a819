/*
 * A base enemy that chases a target it sees. Each frame it casts a ray right, and left if needed,
 * and pushes its body toward a hit that passes CompareObjectTag, flipping the skeleton to face it.
 * SetFinishState stops this permanently. Start fetches the components, so subclasses that override
 * Start call the base first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    protected Animator m_Animator;
    protected Spine.Unity.SkeletonAnimator m_Skeleton;
    protected Collider2D m_Collider;
    protected Rigidbody2D m_Rigidbody;
    private LayerMask CastLayer;
    protected bool b_IsFinish;
    protected Vector3 rayOrigin;
    protected RaycastHit2D hit;

    protected List<string> List_OtherTag = new List<string>();
    protected virtual void Awake()
    {
        // Rays hit only these four layers; each layer index is shifted into its own bit of the
        // mask.
        CastLayer = (1 << LayerMask.NameToLayer("Default"))
            | (1 << LayerMask.NameToLayer("Character"))
            | (1 << LayerMask.NameToLayer("LevelObstacle"))
            | (1 << LayerMask.NameToLayer("LevelItem"));
    }

    protected virtual void Start()
    {
        m_Animator = GetComponent<Animator>();
        m_Skeleton = GetComponentInChildren<Spine.Unity.SkeletonAnimator>();
        m_Collider = GetComponent<Collider2D>();
        m_Rigidbody = GetComponent<Rigidbody2D>();
        // "Player" is always a chase target; subclasses may add more tags.
        List_OtherTag.Add("Player");
    }

    [ContextMenu("DebugColliderOffset")]
    private void DebugColliderOffset()
    {
        Debug.Log(GetComponent<Collider2D>().offset);
    }

    protected virtual bool CompareObjectTag(GameObject obj)
    {
        return List_OtherTag.Contains(obj.tag);
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        if (b_IsFinish)
        {
            return;
        }
        // Rays start half a unit up along the enemy's up axis and reach 30 units.
        rayOrigin = transform.position + transform.up * .5f;
        hit = Physics2D.Raycast(rayOrigin, Vector2.right, 30, CastLayer);
        // The left ray is cast only when the right one misses or hits a non-target. Each ray
        // reports only its first hit, so a blocking object hides anything behind it.
        if (hit.rigidbody == null || !CompareObjectTag(hit.rigidbody.gameObject))
        {
            hit = Physics2D.Raycast(rayOrigin, Vector2.left, 30, CastLayer);
        }
        if (hit.rigidbody != null && CompareObjectTag(hit.rigidbody.gameObject))
        {
            m_Animator.SetFloat("moveSpeed", 1f);
            float dot = Vector2.Dot(hit.collider.transform.position - transform.position, Vector2.left);
            // A target on the left gives a positive dot, so FlipX is false and x speed decreases.
            // A target on the right sets FlipX and increases x speed.
            m_Skeleton.skeleton.FlipX = dot < 0;
            Vector2 velocity = m_Rigidbody.velocity;
            velocity.x += GameSetting.PlayerMoveForce * (m_Skeleton.skeleton.FlipX ? 1 : -1);
            // Speed grows by PlayerMoveForce every frame, clamped to plus or minus PlayerMaxSpeed.
            // For example, with a force of 1 and a maximum of 5, speed from rest reaches 5 in five
            // frames.
            velocity.x = Mathf.Clamp(velocity.x, -GameSetting.PlayerMaxSpeed, GameSetting.PlayerMaxSpeed);
            m_Rigidbody.velocity = velocity;
        }
        else
        {
            m_Animator.SetFloat("moveSpeed", 0f);
        }
    }

    public void SetFinishState()
    {
        b_IsFinish = true;
        // The layer change also takes the enemy out of the laser's cast, which excludes
        // "OnlyDefault".
        gameObject.layer = LayerMask.NameToLayer("OnlyDefault");
    }
}
