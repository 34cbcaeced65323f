/*
 * Chooses enemy attacks. On every 12th physics step in a neutral state, it picks at random among
 * the MoveOptions that are valid and not on cooldown, then starts the pick through
 * AttackPatternPlayer and an InputToken attack press. Health.BeforeStruck lets it block, which
 * reduces damage and queues a counter, or absorb knockback during super armor. Other hits set
 * recovering, which leads to a timed block on landing or a pick from RecoveryOptions.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(AttackPatternPlayer), typeof(MobileEnemy), typeof(Health))]
public class EnemyMovePicker : MonoBehaviour
{
    AttackPatternPlayer attackPlayer;
    MobileEnemy mobile;
    Mobile player;
    Health health;
    public bool blockOnRecover;
    public float turnSpeed;

    public MoveOption[] MovementOptions;
    public MoveOption[] EasyOptions;
    public MoveOption[] HardOptions;
    public AttackPattern JumpAnimation;
    bool facingRight;
    float turnTimer;

    InputToken token = new InputToken();

    Dictionary<MoveOption, float> cooldowns = new Dictionary<MoveOption, float>();
    bool recovering;
    public MoveOption[] RecoveryOptions;

    private float BlockTimer { get; set; }
    LayerMask NoGo;
    public bool Blocking => BlockTimer > 0;
    bool Counter { get; set; }

    /// <summary>
    /// While Turning is true, no new move is picked.
    /// </summary>
    public bool Turning => turnTimer > Time.timeSinceLevelLoad;
    public bool NeutralState => !attackPlayer.Attacking && !mobile.Flinching && !health.KO;

    void Start()
    {
        attackPlayer = GetComponent<AttackPatternPlayer>();
        mobile = GetComponent<MobileEnemy>();

        token.Buffer = 1;
        attackPlayer.InputToken = token;
        attackPlayer.Mobile = mobile;
        attackPlayer.Animator = GetComponent<Animator>();

        player = FindObjectOfType<PlatformingController>();

        health = GetComponent<Health>();
        health.BeforeStruck += OnStruck;
        NoGo = LayerMask.GetMask("AIStop");

        List<MoveOption> opts = new List<MoveOption>(MovementOptions);
        // Easy difficulty adds EasyOptions; every other level adds HardOptions. The merge happens
        // once at Start.
        opts.AddRange(Difficulty.Value == (int)DifficultyLevel.Easy ? EasyOptions: HardOptions);
        MovementOptions = opts.ToArray();
    }

    void FixedUpdate()
    {
        // A change of facing starts a turn delay of turnSpeed seconds; a turnSpeed of 0 disables
        // it.
        if (turnSpeed > 0 && facingRight != mobile.FaceRight)
        {
            facingRight = !facingRight;
            turnTimer = Time.timeSinceLevelLoad + turnSpeed;
        }
        
        if (Blocking)
        {
            // A block drains in real time, 0.5 to 1.0 s, while the enemy slides to a stop.
            BlockTimer -= Time.fixedDeltaTime;
            mobile.HMomentum *= 0.8f;
            return;
        }
        // The block after a hit starts only once the enemy is grounded, not flinching and not
        // knocked out.
        if (blockOnRecover && recovering && !mobile.Flinching && !health.KO && mobile.Grounded)
        {
            recovering = false;
            BlockTimer = 0.5f * Random.value + 0.5f;
            mobile.HMomentum *= 0.5f;
            return;
        }
        
        // Picks happen on steps 1, 13, 25 and so on.
        if (((++frameCount) % 12) == 1 && NeutralState && !Turning)
        {
            // After a hit or a successful block, the move comes from the recovery list instead.
            AttackPattern move = recovering || Counter ? null : PickMove();
            if (recovering || Counter)
            {
                move = PickRecovery();
                recovering = false;
            }
            if (move != null)
            {
                // A ground-only move picked in the air is dropped, but PickFrom has already
                // started its cooldown.
                if (move.AirOkay || mobile.Grounded)
                {
                    mobile.LookAtPlayer = true;
                    Counter = false;
                    attackPlayer.StartAnimation(move);
                    token.PressAttack();
                }
            }
        }
    }

    void OnStruck(AttackData ad)
    {
        if (Blocking)
        {
            // A blocked hit loses 2 damage, ends the block and makes the next pick a counter.
            ad.Damage -= 2;
            ad.blocked = true;
            BlockTimer = 0;
            Counter = true;
            return;
        }
        if (attackPlayer.HasSuperArmor)
        {
            // Super armor removes knockback and marks the hit blocked without starting recovery.
            ad.ForceAndDirection = 0;
            ad.blocked = true;
            return;
        }
        recovering = true;
    }

    int frameCount;

    bool IsOnCooldown(MoveOption move)
    {
        return cooldowns.TryGetValue(move, out float t) && t > Time.timeSinceLevelLoad;
    }

    AttackPattern PickMove()
    {
        return PickFrom(MovementOptions);
    }

    AttackPattern PickRecovery()
    {
        if (RecoveryOptions.Length == 0)
            return PickFrom(MovementOptions);
        return PickFrom(RecoveryOptions);
    }
    
    AttackPattern PickFrom(IEnumerable<MoveOption> options)
    {
        List<MoveOption> canBePicked = new List<MoveOption>();
        
        foreach (var move in options)
        {
            if (IsOnCooldown(move))
                continue;
            if (!move.Valid(mobile, player))
                continue;

            canBePicked.Add(move);
        }

        if (canBePicked.Count > 0)
        {
            int i = Random.Range(0, canBePicked.Count);
            // For example, a move with cooldown 2 picked at t = 10 can't be picked again before t
            // = 12.
            if (canBePicked[i].cooldown > 0)
            {
                cooldowns[canBePicked[i]] = Time.timeSinceLevelLoad + canBePicked[i].cooldown;
            }

            return canBePicked[i].GetMove;
        }

        return null;
    }

    public void WakeUp()
    {
        enabled = true;
    }
}
