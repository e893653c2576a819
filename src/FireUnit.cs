/*
 * A fire that goes out after water particles enter its trigger 15 times. It then deactivates
 * itself and, if it is a key, has the level target rechecked. Its unlock state is read from
 * whether the object is still active.
 */
using UnityEngine;

public class FireUnit : MonoBehaviour,ILevelTarget
{
    [SerializeField] private bool IsKey;
    private int waterCount;
    public bool IsUnlock
    {
        get
        {
            if(!IsKey)
                return true;
            return !gameObject.activeSelf;
        }
    }

    public bool IsLevelKey
    {
        get
        {
            return IsKey;
        }
    }
	
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.attachedRigidbody == null)
        {
            return;
        }
        if (collision.attachedRigidbody.gameObject.layer == LayerMask.NameToLayer("Water"))
        {
            waterCount++;
            // The count never resets, so the 15 entries can arrive over any span of time.
            if (waterCount >= 15)
            {
                gameObject.SetActive(false);
                if (IsKey)
                {
                    GameManager.Instance.CheckLevelTarget();
                }
            }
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
