/*
 * Deals one scaled hit from a collider over a window of physics steps. Trigger starts a coroutine
 * that strikes once per fixed update until something is hit, the frame count runs out or Interrupt
 * clears Active. After that it plays the hit or miss sound once.
 */
using System.Collections;
using UnityEngine;

public class HurtTrigger : MonoBehaviour
{
    public int damage = 100;
    /// <summary>
    /// Example: damage 100 with EasyMultiplier 0.5 gives 50 on Easy; the default multiplier of 1
    /// leaves damage unchanged.
    /// </summary>
    int Damage => Difficulty.Value == (int)DifficultyLevel.Easy ? Mathf.RoundToInt(damage * EasyMultiplier) : damage;
    [Range(0, 1)]
    public float EasyMultiplier = 1;
    public int stun = 10;
    public int force = 3;
    public Collider2D Collider;
    public AudioClip HitSound;
    public AudioClip MissSound;
    public bool Active { get; set; }

    public void Interrupt()
    {
        Active = false;
    }

    public void Trigger(int frames)
    {
        StartCoroutine(HurtRoutine(frames));
    }

    IEnumerator HurtRoutine(int duration)
    {
        Active = true;
        if (duration < 1) duration = 1;
        bool hit = false;
        for (int i = 0; i < duration; i++)
        {
            int count = this.Strike(Collider, new AttackData
            {
                Damage = Damage,
                StunFrames = stun,
                ForceAndDirection = transform.Forward() * force,
                Source = gameObject
            }, null);
            hit = count > 0;
            if (hit)
                break;
            yield return new WaitForFixedUpdate();
            // Interrupt is only seen after the wait, so the strike for the current step has
            // already run.
            if (!Active)
                break;
        }
        if (hit && HitSound != null)
        {
            AudioPool.PlaySound(transform.position, HitSound, 0.5f, 1f);
        }
        else if (!hit && MissSound != null)
        {
            AudioPool.PlaySound(transform.position, MissSound, 0.5f, 1f);
        }
        Active = false;
    }
}
