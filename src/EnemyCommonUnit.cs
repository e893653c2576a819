/*
 * An enemy that is killed by hazards: fire, electricity, gas, deadly objects and hard impacts. Its
 * collision and trigger handlers sort the other object by tag and call Dead, which picks an
 * animator bool, freezes the enemy through SetFinishState, launches an optional drop item and, for
 * a key enemy, has the level target rechecked later. It also attacks the player and any enemy
 * named in List_KillEnemyName. Touching an object in List_FinishItem finishes it without dying.
 * The base class's chase logic uses the CompareObjectTag override defined here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyCommonUnit : EnemyController, ILevelTarget, IVelocityBeforeCollision
{
    /// <summary>
    /// Marks the enemy as a level target; a key enemy counts as unlocked only once it has finished.
    /// </summary>
    [SerializeField] protected bool IsKey;
    [SerializeField] private GameObject m_DropItemPrefab;
    [SerializeField] private GameObject[] DeadHide;
    /// <summary>
    /// Names of enemies this one hunts and kills on contact. A non-empty list also adds "Enemy" to
    /// the chase tags in Start.
    /// </summary>
    [Space, SerializeField] private List<string> List_KillEnemyName = new List<string>();
    /// <summary>
    /// Objects the chase raycast treats as targets, in addition to the tagged ones.
    /// </summary>
    [SerializeField] private List<GameObject> List_DetectItem = new List<GameObject>();
    /// <summary>
    /// Objects that finish this enemy alive on contact; each such object is destroyed when it
    /// touches the enemy. They are also chase targets.
    /// </summary>
    [SerializeField] private List<GameObject> List_FinishItem = new List<GameObject>();
    [SerializeField] private PlayerController.EFinishType PlayerDeadType = PlayerController.EFinishType.Stone;
    [SerializeField] private float m_DropForce = 10;//掉落道具力
    [SerializeField] private float m_DropTorque = 3f;//掉落道具扭矩
    public enum EDeadType
    {
        Normal = 1,
        Fire,
        Electric,
        Gas
    }

    public bool IsUnlock
    {
        get
        {
            return !IsKey || b_IsFinish;
        }
    }

    public bool IsLevelKey
    {
        get
        {
            return IsKey;
        }
    }

    /// <summary>
    /// The last velocity seen in a physics step before finishing; speed collisions compare it with
    /// the other body's value.
    /// </summary>
    public Vector2 VelocityBeforeCollision { get; private set; }

    protected override void Start()
    {
        base.Start();
        if (List_KillEnemyName.Count > 0)
        {
            List_OtherTag.Add("Enemy");
        }
    }

    void FixedUpdate()
    {
        if (b_IsFinish)
        {
            return;
        }
        VelocityBeforeCollision = m_Rigidbody.velocity;
    }

    protected override bool CompareObjectTag(GameObject obj)
    {
        // Another enemy is a target only if "Enemy" was added to the tags and its name is in the
        // kill list. Any other object passes on a tag match or by being in either item list.
        if (obj.tag == "Enemy")
        {
            return base.CompareObjectTag(obj) && List_KillEnemyName.Contains(obj.name);
        }
        else
        {
            return base.CompareObjectTag(obj) || List_DetectItem.Contains(obj) || List_FinishItem.Contains(obj);
        }
    }

    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        // Static colliders have no rigidbody, and every check below reads it.
        if (collision.rigidbody == null)
        {
            return;
        }
        // This runs before the finished check, so an enemy that has already finished still kills
        // hunted enemies it touches.
        if(collision.rigidbody.gameObject.CompareTag("Enemy"))
        {
            EnemyCommonUnit enemy = collision.rigidbody.gameObject.GetComponent<EnemyCommonUnit>();
            if(enemy!=null && List_KillEnemyName.Contains(collision.rigidbody.gameObject.name))
            {
                m_Animator.SetFloat("moveSpeed", 0f);
                m_Animator.SetTrigger("attack");
                // An enemy whose object is named "ElectricEel" kills with electricity; every other
                // name kills with the normal death.
                switch (gameObject.name)
                {
                    case "ElectricEel":
                        enemy.Dead(EDeadType.Electric);
                        break;
                    default:
                        enemy.Dead(EDeadType.Normal);
                        break;
                }

            }
        }
        if (b_IsFinish)
        {
            return;
        }
        // Sized by the contact count, so the hit particle can be placed at the first contact.
        ContactPoint2D[] contacts = new ContactPoint2D[collision.contactCount];
        collision.GetContacts(contacts);
        // Touching the player plays the attack and puts the player into its finish state with
        // PlayerDeadType.
        if (collision.rigidbody.gameObject.CompareTag("Player"))
        {
            m_Animator.SetFloat("moveSpeed", 0f);
            m_Animator.SetTrigger("attack");
            collision.rigidbody.gameObject.GetComponent<PlayerController>().SetFinishState(PlayerDeadType, true);
        }
        else if (List_FinishItem.Contains(collision.rigidbody.gameObject))
        {
            // A finish item ends the enemy without calling Dead. As a result, no death bool is
            // set, nothing drops and no delayed target check runs.
            SetFinishState();
            m_Animator.SetTrigger("finish");
            m_Animator.SetFloat("moveSpeed", 0f);
            Destroy(collision.rigidbody.gameObject);
        }
        else
        {
            switch (collision.rigidbody.gameObject.tag)
            {
                case "Hot":
                    Dead(EDeadType.Fire);
                    break;
                case "DeadObject":
                    // Mirrors the trigger path: the deadly object's own enemy death type is used,
                    // falling back to Normal when it has no DeadTargetUnit.
                    DeadTargetUnit target = collision.gameObject.GetComponent<DeadTargetUnit>();
                    if (target != null)
                    {
                        Dead(target.EnemyFinishType);
                        if (target.IsDelet)
                            Destroy(target.gameObject);
                    }
                    else
                    {
                        Dead(EDeadType.Normal);
                    }
                    break;
                case "DeadObjectSpeed":
                    // The other body is expected to carry IVelocityBeforeCollision. Both stored
                    // velocities and the relative velocity go to TUtility.CheckDeadObjectSpeed,
                    // which decides whether the hit kills.
                    IVelocityBeforeCollision velocityBeforeCollision = collision.rigidbody.GetComponent<IVelocityBeforeCollision>();
                    if (TUtility.CheckDeadObjectSpeed(VelocityBeforeCollision, velocityBeforeCollision.VelocityBeforeCollision, collision.relativeVelocity))
                    {
                        Dead(EDeadType.Normal);
                        ParticleSystem particle = Instantiate<ParticleSystem>(Resources.Load<ParticleSystem>("Particles/shouji"));
                        // The hit particle is placed at the first contact point, or at the other
                        // object's position when there are no contacts. It is destroyed after its
                        // main duration.
                        if (contacts.Length > 0)
                        {
                            particle.transform.position = contacts[0].point;
                        }
                        else
                        {
                            particle.transform.position = collision.transform.position;
                        }
                        Destroy(particle.gameObject, particle.main.duration);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    protected virtual void OnTriggerEnter2D(Collider2D collision)
    {
        if (b_IsFinish)
        {
            return;
        }
        ParticleSystem system = null;
        // Electric and Hot also spawn an effect at the enemy, which is removed after its main
        // duration at the end of the method.
        switch (collision.gameObject.tag)
        {
            case "Electric":
                Dead(EDeadType.Electric);
                system = Instantiate<ParticleSystem>(Resources.Load<ParticleSystem>("Particles/shandian"));
                system.transform.position = transform.position;
                break;
            case "Hot":
                Dead(EDeadType.Fire);
                system = Instantiate<ParticleSystem>(Resources.Load<ParticleSystem>("Particles/huoyan"));
                system.transform.position = transform.position;
                break;
            case "DeadObject":
                DeadTargetUnit target = collision.gameObject.GetComponent<DeadTargetUnit>();
                if (target != null)
                {
                    Dead(target.EnemyFinishType);
                    if (target.IsDelet)
                        Destroy(target.gameObject);
                }
                else
                {
                    Dead(EDeadType.Normal);
                }
                break;
            case "Gas":
                Dead(EDeadType.Gas);
                break;
            default:
                break;
        }
        if(system!=null)
        {
            Destroy(system.gameObject, system.main.duration);
        }
    }

    public virtual void Dead(EDeadType dead)
    {
        // Ignored once finished, so each enemy dies at most once.
        if (b_IsFinish)
        {
            return;
        }
        string deadState = "dead";
        switch (dead)
        {
            case EDeadType.Fire:
                deadState = "deadFire";
                break;
            case EDeadType.Electric:
                deadState = "deadElectric";
                break;
            case EDeadType.Gas:
                deadState = "deadGas";
                break;
            default:
                break;
        }
        // Uses the bool for the death type if the animator has it, and falls back to "dead"
        // otherwise. For example, Gas on an animator without "deadGas" sets "dead".
        if (Array.Exists(m_Animator.parameters, p => p.name == deadState))
        {
            m_Animator.SetBool(deadState, true);
        }
        else
        {
            m_Animator.SetBool("dead", true);
        }
        SetFinishState();
        // A gravity scale of 1 puts the finished body under normal gravity.
        m_Rigidbody.gravityScale = 1;
        if (m_DropItemPrefab != null)
        {
            GameObject dropItem = Instantiate<GameObject>(m_DropItemPrefab);
            // The drop spawns at the collider's vertical offset along the enemy's up axis. Its
            // upward impulse is multiplied by its mass, so m_DropForce works as a direct change in
            // speed. The torque impulse adds spin.
            dropItem.transform.position = transform.position + transform.up * m_Collider.offset.y;
            Rigidbody2D rigid = dropItem.GetComponent<Rigidbody2D>();
            rigid.AddForce(Vector2.up * m_DropForce * rigid.mass, ForceMode2D.Impulse);
            rigid.AddTorque(m_DropTorque, ForceMode2D.Impulse);
        }
        if (IsKey)
        {
            // For a key enemy, the game manager rechecks the level target 1.5 seconds after death
            // rather than immediately.
            StartCoroutine(WaitCheckTarget());
        }
        // Objects in DeadHide are hidden only by Dead, not by a finish item.
        foreach (var item in DeadHide)
        {
            item.SetActive(false);
        }
    }

    IEnumerator WaitCheckTarget()
    {
        yield return new WaitForSeconds(1.5f);
        GameManager.Instance.CheckLevelTarget();
    }

    /// <summary>
    /// Marks key enemies in the scene view with the "LevelTarget" icon.
    /// </summary>
    void OnDrawGizmos()
    {
        if (IsKey)
        {
            Gizmos.DrawIcon(transform.position, "LevelTarget", false);
        }
    }
}
