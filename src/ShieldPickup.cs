/*
 * Adds two bonus health to any Health that enters, calls RefreshBonusHealth on it, destroys
 * itself, and plays a sound at its position if one is set.
 */
using UnityEngine;

public class ShieldPickup : MonoBehaviour
{
    public AudioClip SoundEffect;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<Health>() is Health hp && hp)
        {
            hp.bonusHealth += 2;
            hp.RefreshBonusHealth();
            Destroy(gameObject);

            // Destroy takes effect at the end of the frame, so transform is still readable here.
            if (SoundEffect)
            {
                AudioPool.PlaySound(transform.position, SoundEffect, 0.5f, 1);
            }
        }
    }
}
