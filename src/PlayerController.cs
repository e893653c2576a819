using System.Collections;
using UnityEngine;

/// <summary>
/// The player: walks to the level's points, runs once the level is unlocked, then wins or ends in
/// a loss of some kind.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public enum EMoveType
    {
        RunHappy
    }

    public enum EFinishType
    {
        Lose,
        Stone,
        Fire
    }

    public static PlayerController Instance { get; private set; }

    public bool IsMoveToPoint { get; private set; }
    /// <summary>
    /// Set when the run after the stage's unlock is over; cleared by the next walk.
    /// </summary>
    public bool IsUnlock { get; private set; }

    private Animator m_Animator;
    private Transform m_MovePoint;
    private Coroutine Co_Run;
    private bool b_IsFinish;

    void Awake()
    {
        Instance = this;
        m_Animator = GetComponentInChildren<Animator>();
    }

    void Update()
    {
        if (!IsMoveToPoint)
        {
            return;
        }
        Vector3 offset = m_MovePoint.position - transform.position;
        float step = GameSetting.PlayerWalkSpeed * Time.deltaTime;
        if (offset.magnitude <= step)
        {
            transform.position = m_MovePoint.position;
            IsMoveToPoint = false;
            m_Animator.SetFloat("moveSpeed", 0f);
        }
        else
        {
            transform.position += offset.normalized * step;
        }
    }

    public void SetStartPoint(Transform point)
    {
        transform.position = point.position;
    }

    public void MoveToPoint(Transform point)
    {
        m_MovePoint = point;
        IsMoveToPoint = true;
        IsUnlock = false;
        m_Animator.SetFloat("moveSpeed", 1f);
    }

    /// <summary>
    /// Runs for duration seconds, then reports the unlock to the GameManager.
    /// </summary>
    public void StartMove(float duration, EMoveType type)
    {
        if (Co_Run != null || b_IsFinish)
        {
            return;
        }
        Co_Run = StartCoroutine(_Run(duration));
    }

    IEnumerator _Run(float duration)
    {
        m_Animator.SetBool("run", true);
        yield return new WaitForSeconds(duration);
        m_Animator.SetBool("run", false);
        Co_Run = null;
        IsUnlock = true;
        GameManager.Instance.CheckLevelTarget();
    }

    public void SetWinState()
    {
        IsMoveToPoint = false;
        m_Animator.SetFloat("moveSpeed", 0f);
        m_Animator.SetTrigger("win");
    }

    /// <summary>
    /// Ends the level in a loss of that kind, once, unless the game is already over; isAttacked tells that an enemy's attack did it,
    /// which the Animator shows as well.
    /// </summary>
    public void SetFinishState(EFinishType type, bool isAttacked)
    {
        if (b_IsFinish || GameManager.Instance.IsGameOver)
        {
            return;
        }
        b_IsFinish = true;
        IsMoveToPoint = false;
        if (Co_Run != null)
        {
            StopCoroutine(Co_Run);
            Co_Run = null;
        }
        m_Animator.SetFloat("moveSpeed", 0f);
        m_Animator.SetBool("attacked", isAttacked);
        m_Animator.SetTrigger(type.ToString().ToLower());
        GameManager.Instance.GameOver(false);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        CheckDeadObject(collision.gameObject);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        CheckDeadObject(collision.gameObject);
    }

    private void CheckDeadObject(GameObject obj)
    {
        if (b_IsFinish || !obj.CompareTag("DeadObject"))
        {
            return;
        }
        DeadTargetUnit target = obj.GetComponent<DeadTargetUnit>();
        if (target == null)
        {
            SetFinishState(EFinishType.Lose, false);
            return;
        }
        SetFinishState(target.PlayerFinishType, false);
        if (target.IsDelet)
        {
            Destroy(target.gameObject);
        }
    }
}
