using UnityEngine;

/// <summary>
/// Put on a character so that it shows the level's reactions on its Animator.
/// </summary>
public class ReactivityTrigger : MonoBehaviour
{
    public enum EReact
    {
        Fear,
        Happy
    }

    public static void TriggerReact(EReact react)
    {
        foreach (ReactivityTrigger trigger in FindObjectsOfType<ReactivityTrigger>())
        {
            Animator animator = trigger.GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.SetTrigger(react.ToString().ToLower());
            }
        }
    }
}
