/*
 * A click pulls the pin only if no pin holds the shared lock and this one was never pulled. The
 * pin then takes the lock, raises OnUnlockMove and records its index with the GameManager.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A pin pulled by a click: it slides out along its own right axis, once.
/// </summary>
public class PlugUnit : PlugUnitBase
{
    [SerializeField] private int m_Index;
    public Action OnUnlockMove;
    private bool b_IsPulled;

    void OnMouseDown()
    {
        if (b_IsLock || b_IsPulled)
        {
            return;
        }
        b_IsLock = true;
        b_IsPulled = true;
        OnUnlockMove?.Invoke();
        GameManager.Instance.AddPlugSequence(m_Index);
        StartCoroutine(MoveOut());
    }

    IEnumerator MoveOut()
    {
        Vector3 target = transform.position + transform.right * GameSetting.PlugMoveDistance;
        // The loop stops once less than one frame's step remains, then snaps to the target, so the
        // pin never overshoots. It frees the lock on arrival.
        while (Vector3.Distance(transform.position, target) > GameSetting.PlugMoveSpeed * Time.deltaTime)
        {
            transform.position += (target - transform.position).normalized * GameSetting.PlugMoveSpeed * Time.deltaTime;
            yield return null;
        }
        transform.position = target;
        b_IsLock = false;
    }
}
