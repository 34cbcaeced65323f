/*
 * Enemy base that finds the player controller in Start and gives direction and distance helpers
 * toward it. On each Health hit it applies flinch, starts a stun timer unless the hit is blocked
 * and pauses the passive hitbox. On KO it removes push and turns off its collider and hitbox.
 */
using UnityEngine;

public class MobileEnemy : Mobile
{
    public Mobile player;
    /// <summary>
    /// Mathf.Sign returns 1 at zero, so a player at the same x counts as to the right.
    /// </summary>
    public float DirectionToPlayer => Mathf.Sign(player.transform.position.x - transform.position.x);
    public float DistanceToPlayer => Vector2.Distance(player.transform.position, transform.position);
    public float DeltaX => Mathf.Abs(player.transform.position.x - transform.position.x);
    public float DeltaY => Mathf.Abs(player.transform.position.y - transform.position.y);
    public float InterceptDistance(float time)
    {
        // Example: DeltaX 4, HMomentum 2, time 1 and the player to the right give 4 + 2 = 6.
        return DeltaX + (player.HMomentum * time * DirectionToPlayer);
    }
    /// <summary>
    /// Setting true faces the player; false faces away.
    /// </summary>
    public bool LookAtPlayer { set => FaceRight = value == (DirectionToPlayer > 0); }
    public PassiveHitbox PassiveHitbox { get; private set; }

    protected Animator Animator;

    new protected void Start()
    {
        base.Start();
        player = FindObjectOfType<PlatformingController>();
        Animator = GetComponent<Animator>();
        GetComponent<Health>().OnStruck += OnStruck;
        PassiveHitbox = GetComponentInChildren<PassiveHitbox>();
    }

    protected virtual void OnStruck(AttackData ad)
    {
        ApplyFlinch(ad);
        if (!ad.blocked)
        {
            // Example: 10 stun frames at a 0.02 s fixed step expire 0.2 s from now.
            flinchExpire = ad.StunFrames * Time.fixedDeltaTime + Time.timeSinceLevelLoad;
            Flinching = true;
        }
        if (PassiveHitbox)
        {
            PassiveHitbox.Pause(ad.StunFrames + 20);
        }

        if (Health.KO)
        {
            RemovePush();
            GetComponent<Collider2D>().enabled = false;
            PassiveHitbox?.gameObject.SetActive(false);
        }
    }
    float flinchExpire = 0;
    new protected void Update()
    {
        // <= binds tighter than ==, so this compares Flinching with whether the expiry has passed;
        // when Flinching is already false the assignment changes nothing, so the net effect is
        // clearing it after expiry.
        if (Flinching == flinchExpire <= Time.timeSinceLevelLoad)
        {
            Flinching = false;
        }
        base.Update();

    }
}
