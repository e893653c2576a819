// Stand-in for Unity's MonoBehaviour, coroutines, yield instructions, AsyncOperation and Invoke; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    internal bool b_Awoken, b_Started;

    #region Coroutines
    /// <summary>
    /// Runs the routine to its first yield at once; it is resumed each frame after Update.
    /// </summary>
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (!gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            return null;
        }
        Coroutine c = new Coroutine(this, routine);
        Engine.List_Coroutines.Add(c);
        c.Step();
        return c;
    }

    public void StopCoroutine(Coroutine routine)
    {
        routine?.Stop();
    }

    public void StopAllCoroutines()
    {
        Engine.List_Coroutines.FindAll(c => c.m_Owner == this).ForEach(c => c.Stop());
    }
    #endregion

    #region Invoke
    public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);

    /// <summary>
    /// Called at the first frame whose time reaches the delay, then every repeatRate seconds
    /// (once only when repeatRate is 0). Runs on while the script is disabled or inactive.
    /// </summary>
    public void InvokeRepeating(string methodName, float time, float repeatRate)
    {
        Engine.List_Invokes.Add(new Engine.Invocation { m_Owner = this, m_Method = methodName, m_Due = Time.timeAsDouble + time, m_Rate = repeatRate });
    }

    public void CancelInvoke()
    {
        Engine.List_Invokes.RemoveAll(i => i.m_Owner == this);
    }

    public void CancelInvoke(string methodName)
    {
        Engine.List_Invokes.RemoveAll(i => i.m_Owner == this && i.m_Method == methodName);
    }
    #endregion
}

public class YieldInstruction
{
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float m_Seconds;

    public WaitForSeconds(float seconds)
    {
        m_Seconds = seconds;
    }
}

/// <summary>
/// Scene loads finish at once, so the operation is done when it is returned.
/// </summary>
public class AsyncOperation : YieldInstruction
{
    public bool isDone => true;
    public float progress => 1f;
}

/// <summary>
/// Run as a nested routine: asked once when yielded, then once a frame while keepWaiting.
/// </summary>
public abstract class CustomYieldInstruction : IEnumerator
{
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;

    public void Reset()
    {
    }
}

public sealed class WaitUntil : CustomYieldInstruction
{
    private readonly Func<bool> m_Predicate;

    public WaitUntil(Func<bool> predicate)
    {
        m_Predicate = predicate;
    }

    public override bool keepWaiting => !m_Predicate();
}

public sealed class WaitWhile : CustomYieldInstruction
{
    private readonly Func<bool> m_Predicate;

    public WaitWhile(Func<bool> predicate)
    {
        m_Predicate = predicate;
    }

    public override bool keepWaiting => m_Predicate();
}

/// <summary>
/// A running routine with its stack of nested routines. It waits a frame on null (or anything
/// unknown), time on WaitForSeconds, the end of another Coroutine, or runs a nested IEnumerator.
/// </summary>
public sealed class Coroutine : YieldInstruction
{
    internal readonly MonoBehaviour m_Owner;
    private readonly Stack<IEnumerator> Stack_Routines = new Stack<IEnumerator>();
    private double m_Until;
    private int m_Frame;
    private Coroutine m_WaitFor, m_Waiter;
    private bool b_Done;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        m_Owner = owner;
        Stack_Routines.Push(routine);
    }

    internal bool IsDue => !b_Done && m_WaitFor == null && m_Frame != Time.frameCount && Time.timeAsDouble >= m_Until - Engine.Epsilon;

    internal void Step()
    {
        m_Frame = Time.frameCount;
        m_WaitFor = null;
        while (!b_Done && Stack_Routines.Count > 0)
        {
            IEnumerator top = Stack_Routines.Peek();
            try
            {
                if (!top.MoveNext())
                {
                    Stack_Routines.Pop();
                    continue;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Stop();
                return;
            }
            switch (top.Current)
            {
                case WaitForSeconds wait:
                    m_Until = Time.timeAsDouble + wait.m_Seconds;
                    return;
                case Coroutine other when !other.b_Done:
                    m_WaitFor = other;
                    other.m_Waiter = this;
                    return;
                case Coroutine:
                    continue;
                case IEnumerator nested:
                    Stack_Routines.Push(nested);
                    continue;
                default:
                    return;
            }
        }
        if (!b_Done)
        {
            Stop();
            // A routine waiting on this one goes on in the same frame.
            if (m_Waiter != null && !m_Waiter.b_Done)
            {
                m_Waiter.Step();
            }
        }
    }

    internal void Stop()
    {
        b_Done = true;
        Engine.List_Coroutines.Remove(this);
    }
}
