/*
 * One fluid particle that reacts to collisions by state. Water boils off on hot or stone contact,
 * may turn into a bubble on bubble or soap contact, and passes electricity to other water. Lava
 * turns into two stones on cold or stone contact. Gas and None do nothing here.
 */
using UnityEngine;

public class FluidUnit : MonoBehaviour
{
    [SerializeField] private Rigidbody2D m_Rigidbody;
    [SerializeField] private Collider2D m_Collider;
    /// <summary>
    /// Serialized so each prefab fixes its fluid type; Delete is the only code that changes it.
    /// </summary>
    [SerializeField] private State m_CurrentState;
    private bool b_IsElectric;

    public enum State
    {
        None,
        Water,
        Lava,
        Gas
    }

    public State FluidType
    {
        get
        {
            return m_CurrentState;
        }
    }

    public Rigidbody2D Rigidbody
    {
        get
        {
            return m_Rigidbody;
        }
    }

    public bool IsElectric
    {
        get
        {
            return b_IsElectric;
        }
    }
    private void Delete()
    {
        // Destroy takes effect at the end of the frame, so the state is set to None first. Any
        // later callbacks in that frame then match no case.
        m_CurrentState = State.None;
        Destroy(gameObject);
    }

    private void ChangeToStone()
    {
        Delete();
        // Two stones share this particle's parent and position, which are still readable because
        // destruction is deferred.
        for (int i = 0; i < 2; i++)
        {
            GameObject stone = Instantiate<GameObject>(Resources.Load<GameObject>("Objectitem/Stone"), transform.parent);
            stone.transform.position = transform.position;
        }
    }

    private bool ChangeToBubble()
    {
        Delete();
        // The integer overload excludes its maximum, giving 1 to 10, so 1 to 3 is a 30% chance of
        // a bubble. The particle is removed either way.
        if (Random.Range(1, 11) <= 3)
        {
            Common.PlaySoundEffect("Common:bubble");
            GameObject bubble = Instantiate<GameObject>(Resources.Load<GameObject>("Objectitem/Bubble"), transform.parent);
            bubble.transform.position = transform.position;
            return true;
        }
        return false;
    }

    public void SetElectric()
    {
        // Only the first call shows the child "Electric" effect.
        if (b_IsElectric)
        {
            return;
        }
        b_IsElectric = true;
        Transform effect = transform.Find("Electric");
        if (effect != null)
            effect.gameObject.SetActive(true);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        switch (m_CurrentState)
        {
            case State.Water:
                if (collision.gameObject.CompareTag("Hot")|| collision.gameObject.CompareTag("Stone"))
                {
                    Delete();
                    ParticleSystem system = Instantiate<ParticleSystem>(Resources.Load<ParticleSystem>("Particles/yanwu"));
                    system.transform.position = transform.position;
                    Destroy(system.gameObject, system.main.duration);
                    Common.PlaySoundEffect("Common:chiiiii");
                }
                else if (collision.gameObject.CompareTag("Bubble")|| collision.gameObject.CompareTag("Soap"))
                {
                    ChangeToBubble();
                }
                else if (collision.gameObject.layer == LayerMask.NameToLayer("Water"))
                {
                    FluidUnit unit = collision.gameObject.GetComponent<FluidUnit>();
                    // Electricity spreads through touching water one particle at a time.
                    if (unit != null && unit.IsElectric && !b_IsElectric)
                    {
                        SetElectric();
                    }
                }
                break;
            case State.Lava:
                if (collision.gameObject.CompareTag("Cold") || collision.gameObject.CompareTag("Stone"))
                {
                    ChangeToStone();
                    ReactivityTrigger.TriggerReact(ReactivityTrigger.EReact.Happy);
                }
                break;
            default:
                break;

        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Water also becomes electric inside "Electric" triggers, not only through ElectricUnit.
        if (m_CurrentState == State.Water && collision.gameObject.CompareTag("Electric"))
        {
            SetElectric();
        }
    }
}
