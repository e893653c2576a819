/*
 * Destroys its own object when a collision or trigger involves an object whose tag is in Tags.
 * With DeletGameOver set, it also calls the game manager's DestroyLevelTarget with a value of 100.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionTagDeletUnit : MonoBehaviour
{
    public bool DeletGameOver;
    public List<string> Tags = new List<string>();

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (Tags.Contains(collision.gameObject.tag))
        {
            Destroy(gameObject);
            if (DeletGameOver && GameManager.Instance != null)
            {
                GameManager.Instance.DestroyLevelTarget(100);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (Tags.Contains(collision.gameObject.tag))
        {
            Destroy(gameObject);
            if (DeletGameOver && GameManager.Instance != null)
            {
                GameManager.Instance.DestroyLevelTarget(100);
            }
        }
    }
}
