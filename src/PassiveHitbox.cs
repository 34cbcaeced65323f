/*
 * Contact damage: while Active, each physics step hurts every Health that Strike reports for the
 * collider, once per target until the Struck list clears. Struck clears on Activate and when the
 * cooldown runs out; each hit sets the cooldown to 45 steps, so a target that stays inside is hit
 * again. Pause switches the hitbox off for a number of steps and back on afterward, and OnHit
 * receives each AttackData sent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PassiveHitbox : MonoBehaviour
{
    public GameObject HitFab;
    public AudioClip HitSound;
    public Collider2D Collider;
    public bool startActive;
    public int damage = 200;
    [Range(0, 60)]
    public int stunframes = 20;
    [Range(0, 7)]
    public float force = 1;
    public int verticalForce = 0;
    /// <summary>
    /// A physics-step counter that starts at 30 and reaches zero once, unless a hit restarts it.
    /// </summary>
    int cooldown = 30;
    public bool KnocksForward;

    public bool Active { get; private set; }
    public Action<AttackData> OnHit { get; set; }
    List<Health> Struck = new List<Health>();
    private void Start()
    {
        if(startActive)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }
    int pauseFrames;
    /// <summary>
    /// A positive count deactivates now and reactivates after that many steps. Zero or a negative
    /// count cancels a pending reactivation without deactivating.
    /// </summary>
    public void Pause(int frames)
    {
        if (frames > 0)
        {
            Deactivate();
        }
        pauseFrames = frames;
    }
    private void FixedUpdate()
    {
        // Decrements only while positive; reaching zero reactivates, which also clears Struck.
        if (pauseFrames > 0 && --pauseFrames == 0)
        {
            Activate();
        }
        // E.g. a hit at step 0 sets 45, so at step 45 every struck target becomes hittable again.
        if (cooldown > 0 && --cooldown == 0)
        {
            Struck.Clear();
        };
        if (Active)
        {
            foreach (Health hp in this.Strike(Collider))
            {
                if (!Struck.Contains(hp))
                {
                    Hurt(hp);
                }
            }
        }
    }

    void Hurt(Health h)
    {
        // With KnocksForward, force is multiplied by the transform's Forward() and sent as
        // absolute knockback; otherwise it is relative. Force rounds to an int, e.g. 1.4 becomes 1
        // and 0.4 becomes 0.
        AttackData ad = new()
        {
            Damage = this.damage,
            ForceAndDirection = Mathf.RoundToInt(KnocksForward ? transform.Forward() *force : force),
            VerticalForce = verticalForce,
            RelativeKnockback = !KnocksForward,
            StunFrames = this.stunframes,
            passive = true
        };
        h.Hurt(ad);
        Struck.Add(h);
        OnHit?.Invoke(ad);
        // Each new hit restarts the 45-step window for all struck targets.
        cooldown = 45;

        if(HitSound)
        {
            AudioPool.PlaySound(transform.position, HitSound, 0.5f, 1);
        }
        if (HitFab)
        {
            // The hit effect spawns midway between the target and the hitbox and faces the
            // hitbox's direction.
            Instantiate(HitFab, (h.transform.position + transform.position) * 0.5f, Quaternion.identity).transform.SetForward(transform.Forward());
        }
    }
    public void Activate()
    {
        Struck.Clear();
        Active = true;
    }
    public void Deactivate()
    {
        Active = false;
    }
}
