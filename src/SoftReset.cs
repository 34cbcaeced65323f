/*
 * A hazard trigger. Floating Mobiles pass untouched, the player (found by its
 * PlatformingController) gets a soft reset, and any other Health takes damage equal to its
 * remaining health. A sound plays in either Health case.
 */
using UnityEngine;

public class SoftReset : MonoBehaviour
{
    public AudioClip Sound;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Floating Mobiles pass over the hazard untouched.
        if (collision.GetComponent<Mobile>() is Mobile mb && mb && mb.floats)
        {
            return;
        }
        if (collision.GetComponent<Health>() is Health hp && hp)
        {
            if (collision.GetComponent<PlatformingController>() is PlatformingController pc && pc)
            {
                ResetManager.Instance.SoftReset();
            }
            else
            {
                // Damage equal to HPLeft empties health with no knockback.
                hp.Hurt(new AttackData() { Damage = hp.HPLeft, NoKnockBack = true });
            }

            if(Sound)
            {
                AudioPool.PlaySound(collision.transform.position, Sound, 1);
            }
        }
    }
}
