/*
 * A level target that opens once a plug is pulled out. While a "Plug" body stays in its trigger,
 * opening is blocked. When the plug exits, the extinguisher counts as finished and opens 0.2
 * seconds later unless a plug is back. It closes after 2 more seconds and, if it is a key, has the
 * level target rechecked.
 */
using UnityEngine;

public class FireExtinguisherUnit : MonoBehaviour, ILevelTarget
{
    [SerializeField] private bool IsKey;
    private Animator m_Animator;
    private bool b_IsFinish;
    private bool b_CanOpen = true;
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

    // Use this for initialization
    void Start()
    {
        m_Animator = GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// Uses Stay, not Enter, so a plug still present after an exit clears the flag again before the
    /// open check runs.
    /// </summary>
    void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.attachedRigidbody == null)
        {
            return;
        }
        if (collision.attachedRigidbody.gameObject.CompareTag("Plug"))
        {
            b_CanOpen = false;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.attachedRigidbody == null)
        {
            return;
        }
        if (collision.attachedRigidbody.gameObject.CompareTag("Plug"))
        {
            // Finished is set on exit, before the open check, so IsUnlock becomes true even if the
            // extinguisher never opens.
            b_IsFinish = true;
            b_CanOpen = true;
            Invoke("CheckOpen", .2f);
        }
    }

    private void CheckOpen()
    {
        if (b_CanOpen)
        {
            Common.PlaySoundEffect("Common:extinguisher");
            m_Animator.SetTrigger("open");
            ReactivityTrigger.TriggerReact(ReactivityTrigger.EReact.Happy);
            Invoke("Close",2);
        }
    }

    private void Close()
    {
        // Only the first particle system among its children is turned off.
        ParticleSystem system = GetComponentInChildren<ParticleSystem>();
        if (system != null)
        {
            system.gameObject.SetActive(false);
        }
        m_Animator.SetTrigger("close");
        if (IsKey)
        {
            GameManager.Instance.CheckLevelTarget();
        }
    }

    void OnDrawGizmos()
    {
        if (IsKey)
        {
            Gizmos.DrawIcon(transform.position, "LevelTarget", false);
        }
    }
}
