/*
 * Electrifies water particles that enter its trigger. It shows its child "effect" object, marks
 * the fluid unit electric and fires a fear reaction. The electric sound plays only on the first
 * water contact.
 */
using UnityEngine;

public class ElectricUnit : MonoBehaviour
{
    private bool playSound;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.attachedRigidbody.gameObject.layer == LayerMask.NameToLayer("Water"))
        {
            if (!playSound)
            {
                playSound = true;
                Common.PlaySoundEffect("Common:electric");
            }
            Transform effect = transform.Find("effect");
            if (effect != null)
                effect.gameObject.SetActive(true);
            FluidUnit unit = collision.attachedRigidbody.GetComponent<FluidUnit>();
            if (unit != null)
            {
                unit.SetElectric();
                ReactivityTrigger.TriggerReact(ReactivityTrigger.EReact.Fear);
            }
        }
    }
}
