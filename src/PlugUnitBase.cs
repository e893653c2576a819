using System.Collections;
using UnityEngine;

/// <summary>
/// A pin of the level. Only one pin moves at a time: the static lock is held while one moves.
/// </summary>
public class PlugUnitBase : MonoBehaviour
{
    protected static bool b_IsLock;

    public static void ResetLockState()
    {
        b_IsLock = false;
    }

    /// <summary>
    /// Shows this plug's hint (its child "Hint") for GameSetting.HintShowTime, then ends.
    /// </summary>
    public virtual IEnumerator DoHint()
    {
        Transform hint = transform.Find("Hint");
        if (hint != null)
        {
            hint.gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(GameSetting.HintShowTime);
        if (hint != null)
        {
            hint.gameObject.SetActive(false);
        }
    }
}
