/*
 * Each physics step, FixedUpdate reads the input token and, when the platforming controller allows
 * it, starts one of three coroutines: a guard (BlockState), an attack pattern (PlayAttack) or a
 * mana-paid projectile throw (Throw). PlayAttack steps a pattern's frame data one fixed step at a
 * time and applies every component active on that frame. It can hand over to a cancel pattern or
 * to the guard by yielding to those coroutines. BeforeStruck is hooked to Health in Start and
 * adjusts every incoming AttackData. It uses the armor, invulnerability and guard state that the
 * coroutines set, and it can open a counter window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackController : MonoBehaviour, IControllable
{
    PlatformingController pc;
    Animator Animator;

    public AttackPattern NeutralAttack;
    public AttackPattern ForwardAttack;
    public AttackPattern DownAttack;
    public AttackPattern DragonPunch;
    public AttackPattern AirAttack;
    public AttackPattern CounterAttack;
    public AttackPattern BackRoll;

    public Collider2D KickHitbox;
    public Collider2D LowKickHitbox;
    public Collider2D PokeHitbox;

    public GameObject Projectile;


    public AudioClip HitConfirmationSound;
    public AudioClip SweepSound;
    public AudioClip ParrySound;
    public AudioClip BlockSound;


    /// <summary>
    /// Seconds during which FixedUpdate starts no new action. Throw sets it to 0.65, and
    /// FixedUpdate counts it down by fixedDeltaTime every step.
    /// </summary>
    float Lock;

    /// <summary>
    /// Fixed-step countdowns that FixedUpdate decrements every step. PlayAttack sets them to the
    /// frames left in a component's window, and a value above zero means the effect is active.
    /// </summary>
    int ArmorFrames;
    int IFrames;
    public bool Invulnerable { get { return IFrames > 0; } }

    public bool SuperArmor { get { return ArmorFrames > 0; } }

    [field: SerializeField] public bool AxeUnlocked { get; set; }

    void Start()
    {
        pc = GetComponent<PlatformingController>();
        Animator = GetComponent<Animator>();
        // Incoming hits reach BeforeStruck through this event, so armor, invulnerability and
        // blocking can change the data.
        GetComponent<Health>().BeforeStruck += BeforeStruck;
    }

    public bool Blocking { get; set; }
    float LastBlock;
    /// <summary>
    /// True once more than half a second has passed since LastBlock. Example: a guard starts at 3.0
    /// s, is released, and a new one starts at 3.3 s; this is false, so blockDuration keeps
    /// counting and no fresh parry window opens. A blocked hit sets LastBlock to 0, so the next
    /// guard always starts fresh.
    /// </summary>
    bool CanPBlock { get { return LastBlock + 0.5f < Time.timeSinceLevelLoad; } }

    float CounterWindow;
    /// <summary>
    /// True until the time stored by a parry in BeforeStruck, which is 0.35 s after the parried
    /// hit.
    /// </summary>
    bool CanCounter { get { return CounterWindow > Time.timeSinceLevelLoad; } }
    public InputToken InputToken { private get; set; }

    void FixedUpdate()
    {
        ArmorFrames--;
        IFrames--;
        // Horizontal input above 0.25 that points the way the character faces.
        var forwardAttacking = InputToken.AbsHor > 0.25f && (InputToken.Horizontal > 0) == pc.FaceRight;
        var downAttacking = InputToken.Vertical < -0.5f;
        
        // New actions start only while the controller is in control, not sliding or suspended, and
        // only after Lock has run out.
        if (pc.InControl && !pc.Sliding && !pc.Suspend && Lock <= 0)
        {

            // Starting a guard takes priority over attacking, needs the ground, and never starts a
            // second guard while one is running.
            if (!Blocking && InputToken.HoldBlock && pc.Grounded)
            {
                StartCoroutine(BlockState());
            }
            else if (InputToken.Attack)
            {
                // The first matching branch wins, and NeutralAttack is the fallback. Example:
                // airborne with down held picks AirAttack, because the air check comes before the
                // down check.
                var attackString = NeutralAttack;
                if (DragonPunch != null && InputToken.DPDirection == pc.Forward)
                {
                    attackString = DragonPunch;
                }
                else if (BackRoll != null && InputToken.HalfRollDirection == -pc.Forward)
                {
                    attackString = BackRoll;
                }
                else if (BackRoll != null && pc.Grounded && InputToken.HalfRollDirection == pc.Forward)
                {
                    attackString = BackRoll;
                    // Reverses facing before the roll plays, so components that use pc.Forward act
                    // relative to the new direction.
                    pc.FaceRight = !pc.FaceRight;
                    
                }
                else if (AirAttack != null && !pc.Grounded)
                {
                    attackString = AirAttack;
                }
                else if (DownAttack != null && downAttacking)
                {
                    attackString = DownAttack;
                }
                else if (CounterAttack != null && CanCounter)
                {
                    attackString = CounterAttack;
                }
                else if (ForwardAttack != null && forwardAttacking)
                {
                    attackString = ForwardAttack;
                }
                StartCoroutine(PlayAttack(attackString));
                // Consumes the press so the same input does not start another attack on the next
                // step.
                InputToken.ClearAttack();
            }
            else if (AxeUnlocked && InputToken.Special && GetComponent<Mana>().Spend(40))
            {
                StartCoroutine(Throw());
            }
        }
        Lock -= Time.fixedDeltaTime;
    }
    /// <summary>
    /// Health components already struck by the current pattern. PlayAttack clears the list at its
    /// start, and Strike passes it along so each target is hurt at most once per pattern across
    /// frames and strike components.
    /// </summary>
    List<Health> hits = new List<Health>();

    /// <summary>
    /// Runs one loop pass per fixed step for frameData.duration passes. Each pass holds pc.Disable
    /// at 1 and applies the active components. A flinch aborts the pattern at once. The air variant
    /// is chosen only if the character is airborne when the attack starts.
    /// </summary>
    IEnumerator PlayAttack(AttackPattern attackPattern)
    {
        var frameData = attackPattern.FrameData;
        if (!pc.Grounded && attackPattern.AirVariant != null)
        {
            frameData = attackPattern.AirVariant;
        }
        Animator.Play(frameData.AnimationClip);
        Animator.ResetTrigger("Jump");
        Animator.ResetTrigger("JumpStartup");
        hits.Clear();
        var hit = false;
        // Records whether the character has been airborne at any point during the attack, so
        // landCancel only fires on an actual landing.
        var HasBeenAir = !pc.Grounded;
        var lag = false;

        for (int frame = 0; frame < frameData.duration; frame++)
        {
            if (pc.Flinching)
                break;
            
            
            pc.Disable = 1;
            if(!HasBeenAir && !pc.Grounded)
            {
                HasBeenAir = true;
            }

            ApplySlipperySlope();

            foreach (var ac in frameData.Components)
            {
                // A component fires on frames startFrame through startFrame + activeFrames - 1,
                // and the first clause makes it fire on startFrame even with zero active frames.
                // Example: start 3 and active 2 fire on frames 3 and 4.
                if (frame == ac.startFrame || (frame > ac.startFrame && frame < ac.startFrame + ac.activeFrames))
                {
                    if (pc.Flinching)
                        break;
                    
                    // The hit and miss preconditions depend on whether any earlier strike in this
                    // pattern connected; the ground and air preconditions depend on the current
                    // grounded state.
                    if ((ac.precondition == Precondition.hit && !hit) || 
                        (ac.precondition == Precondition.miss && hit) ||
                        (ac.precondition == Precondition.ground && !pc.Grounded) ||
                        (ac.precondition == Precondition.air && pc.Grounded))
                        continue;
                        
                    switch (ac.type)
                    {
                        case AnimationComponentType.addForce:
                            // On slippery ground, force is added only on shallow relative slopes,
                            // at 10% strength. The multiplier is raised by 0.8 and capped at 1, so
                            // momentum is damped less; a multiplier of 0 becomes 0.8.
                            if (pc.Grounded && pc.SlipperyGround)
                            {
                                if (pc.RelativeSlopeAngle < 0.5f)
                                {
                                    pc.HMomentum += ac.force.x * pc.Forward * 0.1f;
                                }
                                pc.HMomentum *= Mathf.Clamp01(ac.MomentumMultiplier + 0.8f);
                            }
                            else
                            {
                                // Existing momentum is scaled before the force is added, so the
                                // new force is not reduced by the multiplier.
                                pc.HMomentum *= ac.MomentumMultiplier;
                                pc.HMomentum += ac.force.x * pc.Forward;
                            }
                            // A zero vertical force leaves vertical momentum alone, and a nonzero
                            // one replaces it.
                            if (ac.force.y != 0)
                            {
                                pc.VMomentum = ac.force.y;
                            }
                            if(ac.force.y > 0)
                                GetComponent<PlatformingAnimator>().SpawnJumpClip();

                            break;
                        case AnimationComponentType.strike:

                            if (Strike(ac))
                            {
                                AudioPool.PlaySound(transform.position, ac.HitSound, volumeScale: 0.5f, pitch: ac.DamageCategory.Pitch());
                                ScreenFreeze.Freeze(ac.DamageCategory.FreezeFrames());
                                if(ac.DamageCategory != DamageCategory.poke)
                                    ScreenShake.Shake(ac.DamageCategory.ScreenShake());
                                hit = true;
                            }
                            else if(!hit && frame >= ac.startFrame + ac.activeFrames - 1)
                            {
                                AudioPool.PlaySound(transform.position, ac.MissSound, volumeScale: 0.5f, pitch: 1f);
                            }

                            break;
                        case AnimationComponentType.iFrames:
                            // Sets the frames left in the window, counted from now. Example: start
                            // 2 and active 5, read on frame 2, give 5, and the value is refreshed
                            // on each active frame.
                            IFrames = ac.activeFrames + ac.startFrame - frame;
                            break;
                        case AnimationComponentType.superArmor:
                            ArmorFrames = ac.activeFrames + ac.startFrame - frame;
                            break;
                        case AnimationComponentType.playSound:
                            AudioPool.PlaySound(transform.position, ac.AudioClip, volumeScale: 0.5f, pitch: 1f);
                            break;
                        case AnimationComponentType.cancelAnimation:
                            // Pushes frame past duration so the loop ends after this step.
                            frame = frameData.duration + frameData.endLag;
                            break;
                        case AnimationComponentType.limitedControl:
                            // Blends momentum toward twice the horizontal input by the Control
                            // fraction. Example: Control 0.25, momentum 4 and input 1 give 3 + 0.5
                            // = 3.5.
                            pc.HMomentum = pc.HMomentum * (1-ac.Control) + InputToken.Horizontal * ac.Control * 2;
                            break;
                        case AnimationComponentType.groundFriction:

                            // Friction applies only on ordinary ground: 10% per step, and a full
                            // stop on an edge.
                            if(!pc.Grounded || pc.SlipperyGround)
                                break;
                            pc.HMomentum *= 0.9f;
                            if(pc.OnEdge)
                                pc.HMomentum = 0;
                            break;
                        default:
                            Debug.LogWarning(string.Format("No support for {0} yet", ac.type));
                            break;
                    }

                }
                
                // This check sits inside the component loop, so it only runs for patterns that
                // have components. Setting frame to duration ends the pattern, and lag makes the
                // endLag frames play afterwards; an endLag above 10 uses the heavier landing
                // animation.
                if(frameData.landCancel && HasBeenAir && pc.Grounded)
                {
                    frame = frameData.duration;
                    if (frameData.endLag > 10)
                    {
                        Animator.Play("FlinchLand");
                    }
                    else
                    {
                        Animator.SetTrigger("LandCancel");
                    }
                    lag = true;
                }
            }

            // After a hit and past cancelFrame, an attack press chains into the first available
            // cancel in this order: DP, back roll, crouch, neutral. The cancel plays as a nested
            // coroutine, and then this pattern ends. Holding block on the ground instead sets
            // blockstun to 5 plus the frames left; example: duration 30 on frame 20 gives 15.
            if (hit && frame > frameData.cancelFrame)
            {
                if (InputToken.Attack)
                {
                    if (attackPattern.DPCancel != null && InputToken.DPDirection == pc.Forward)
                    {
                        InputToken.ClearAttack();
                        yield return PlayAttack(attackPattern.DPCancel);
                        frame = frameData.duration;
                    }
                    else if (attackPattern.BackRollCancel != null && InputToken.HalfRollDirection == -pc.Forward)
                    {
                        InputToken.ClearAttack();
                        yield return PlayAttack(attackPattern.BackRollCancel);
                        frame = frameData.duration;
                    }
                    else if (attackPattern.CrouchCancel != null && InputToken.CurrentDirection == Vector2.down)
                    {
                        InputToken.ClearAttack();
                        yield return PlayAttack(attackPattern.CrouchCancel);
                        frame = frameData.duration;
                    }
                    else if (attackPattern.NeutralCancel)
                    {
                        InputToken.ClearAttack();
                        yield return PlayAttack(attackPattern.NeutralCancel);
                        frame = frameData.duration;
                    }
                }
                else if (pc.Grounded && InputToken.HoldBlock)
                {
                    blockstun = 5 + frameData.duration - frame;
                    yield return BlockState();
                    frame = frameData.duration;
                }
            }

            // A jump cancel simply ends the pattern early once the hit has landed and cancelFrame
            // has passed.
            if (hit && InputToken.Jump && attackPattern.jumpCancel && frame > frameData.cancelFrame)
            {
                frame = frameData.duration;
            }

            yield return new WaitForFixedUpdate();
        }

        // Runs only after a landing cancel. It keeps the controller disabled and zeroes horizontal
        // momentum for endLag steps, stopping early on a flinch.
        if (lag)
        {
            for (int frame = 0; frame < frameData.endLag; frame++)
            {
                pc.Disable = 1;
                yield return new WaitForFixedUpdate();
                if (pc.Flinching)
                    break;
                pc.HMomentum = 0;
            }
        }
        // Reached on every exit, including flinch breaks and cancels, and also at the end of
        // nested cancel patterns.
        pc.Disable = -1;
    }

    /// <summary>
    /// On slippery ground steeper than 0.5 relative slope, damps momentum by 5% and adds a tenth of
    /// the slope angle each step, so the character slides during attacks and guards.
    /// </summary>
    private void ApplySlipperySlope()
    {
        if (pc.SlipperyGround && pc.Grounded && pc.RelativeSlopeAngle > 0.5f)
        {
            pc.HMomentum *= 0.95f;
            pc.HMomentum += pc.SlopeAngle * 0.1f;
        }
    }

    /// <summary>
    /// Builds the hit data from the component's damage category, facing forward, and strikes
    /// through KickHitbox only, sharing the hits list. On a hit, it reads StruckWeight back from
    /// the data and pushes the attacker back. Example: equal weights give delta 0 and factor 0.5,
    /// so momentum is scaled by 0.75 and reduced by half the knockback force. A delta of -1 or
    /// lower gives no recoil.
    /// </summary>
    bool Strike(AnimationComponent ac)
    {
        var attackData = new AttackData()
        {
            Damage = ac.DamageCategory.Damage(2),
            ForceAndDirection = pc.Forward * ac.DamageCategory.KBForce(),
            VerticalForce = ac.verticalKnockback,
            Source = gameObject,
            StunFrames = ac.DamageCategory.StunFrames()
        };

        var struckCount = this.Strike(KickHitbox, attackData, hits);
        if (struckCount > 0)
        {
            var delta = attackData.StruckWeight - pc.Health.weight;
            if (delta > -1)
            {
                pc.HMomentum *= 1 - Mathf.Clamp01(0.5f + delta) * 0.5f;
                pc.HMomentum -= pc.Forward * Mathf.Clamp01(0.5f + delta) * ac.DamageCategory.KBForce();
            }
            HitEffectPool.PlayHitEffectAt(ac.powClip, attackData.impactPoint, pc.Forward);
            
        }

        return struckCount > 0;
    }

    /// <summary>
    /// Mana is already spent by FixedUpdate. This disables control briefly, blocks new actions for
    /// 0.65 s, and slows grounded movement for 11 steps. On the eleventh step it spawns the
    /// projectile 0.2 units up, facing the character's direction.
    /// </summary>
    IEnumerator Throw()
    {
        pc.Disable = 0.2f;
        Lock = 0.65f;
        Animator.SetTrigger("AxeToss");

        for (int i = 0; i < 11; i++)
        {
            if (pc.Grounded)
            {
                pc.HMomentum *= 0.8f;
            }

            if (i == 10)
            {
                pc.HMomentum *= 0.6f;
                Instantiate(Projectile, transform.position + new Vector3(0, 0.2f), Quaternion.identity).transform.SetForward(transform.Forward());
            }
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// blockDuration counts the steps the guard has been held, and values under 15 count as a
    /// parry. blockstun counts the steps the guard must stay up even without input; BeforeStruck
    /// sets it to half the hit's stun frames.
    /// </summary>
    int blockDuration;
    int blockstun;

    /// <summary>
    /// Holds the guard while block is held or blockstun remains, and while the character is
    /// grounded, not KO'd and not flinching. Outside slippery ground, momentum keeps 20% per step
    /// for the first 5 steps, 80% up to 15, then 93%. A counter takes priority over a plain attack
    /// from guard, and a plain attack needs blockstun to be spent. pc.Disable ends at 0, also after
    /// an attack started from guard.
    /// </summary>
    IEnumerator BlockState()
    {
        Animator.SetBool("Blocking", true);
        Animator.SetTrigger("StartBlock");
        if (CanPBlock)
            blockDuration = 0;
        Blocking = true;
        LastBlock = Time.timeSinceLevelLoad;
        pc.Disable = 0.1f;
        if (!pc.SlipperyGround)
        {
            pc.HMomentum *= 0.1f;
        }
        while (Blocking && (blockstun > 0 || InputToken.HoldBlock) && !pc.KO && !pc.Flinching && pc.Grounded)
        {
            blockstun--;
            ApplySlipperySlope();
            if (blockDuration < 5)
            {
                if (!pc.SlipperyGround)
                {
                    pc.HMomentum *= 0.2f;
                }
            }
            else if(blockDuration < 15)
            {
                if (!pc.SlipperyGround)
                {
                    pc.HMomentum *= 0.8f;
                }
            }
            else if(!pc.SlipperyGround)
            {
                pc.HMomentum *= 0.93f;
            }

            if (CounterAttack != null && CanCounter && InputToken.Attack)
            {
                Animator.SetBool("Blocking", false);
                Animator.ResetTrigger("StartBlock");
                Blocking = false;
                InputToken.ClearAttack();
                yield return PlayAttack(CounterAttack);
                break;
            }
            if (InputToken.Attack && blockstun < 1)
            {
                Animator.SetBool("Blocking", false);
                Animator.ResetTrigger("StartBlock");
                Blocking = false;
                InputToken.ClearAttack();
                yield return PlayAttack(NeutralAttack);
                break;
            }
            yield return new WaitForFixedUpdate();

            pc.Disable = 0.1f;
            blockDuration++;
            // On slippery slopes the guard breaks once momentum has the same sign as the slope
            // angle.
            if (pc.SlipperyGround && pc.SlopeAngle != 0 && Mathf.Sign(pc.SlopeAngle) == Mathf.Sign(pc.HMomentum))
                break;
        }
        Animator.SetBool("Blocking", false);
        Animator.ResetTrigger("StartBlock");
        Blocking = false;
        pc.Disable = 0;
    }

    /// <summary>
    /// Freezes the screen for 7 frames on every hit. Armor and invulnerability both flag the hit as
    /// blocked and remove knockback. A guard sets LastBlock to 0, so the next guard gets a fresh
    /// parry window, and sets blockstun. A parry (under 15 steps held) takes off 2 damage and opens
    /// the counter window; a later guard takes off 1. Example: armor plus a parry takes off 4. The
    /// shake scales with the final damage, so 6 damage gives 0.02.
    /// </summary>
    void BeforeStruck(AttackData attackData)
    {
        ScreenFreeze.Freeze(7);
        if (SuperArmor)
        {
            attackData.ForceAndDirection = 0;
            attackData.Damage -= 2;
            attackData.blocked = true;

        }
        if (Invulnerable)
        {
            attackData.ForceAndDirection = 0;
            attackData.blocked = true;
            attackData.Damage = 0;
        }
        if (Blocking)
        {
            LastBlock = 0;
            
            blockstun = attackData.StunFrames / 2;
            if (blockDuration < 15)
            {
                attackData.Damage -= 2;
            }
            else
            {
                attackData.Damage -= 1;
            }
            attackData.blocked = true;
            Animator.SetTrigger("Block");
            Animator.ResetTrigger("StartBlock");
            AudioPool.PlaySound(transform.position, BlockSound, volumeScale: 1f, pitch: 1f);
            if (blockDuration < 15)
            {
                CounterWindow = Time.timeSinceLevelLoad + 0.35f;
                AudioPool.PlaySound(transform.position, ParrySound, volumeScale: 1f, pitch: 1f);
            }
        }
        else if (SuperArmor && !Invulnerable)
        {
            AudioPool.PlaySound(transform.position, ParrySound, volumeScale: 1f, pitch: 1f);
        }
        ScreenShake.Shake(attackData.Damage / 300f);
    }
}

/// <summary>
/// Describes one hit, passed from the attacker through BeforeStruck to the struck Health.
/// </summary>
public class AttackData
{
    public DamageCategory DamageCategory;

    public bool hit = false;
    public int StunFrames;

    public bool blocked;
    public int Damage;
    // Right is 1, left Is -1
    public int ForceAndDirection;
    public int VerticalForce;

    public GameObject Source;
    public Health Struck;

    public Vector2 impactPoint;

    /// <summary>
    /// Horizontal distance between the struck object and the source, or 1 when either of them is
    /// missing.
    /// </summary>
    public float Delta
    {
        get
        {
            if (Struck != null && Source != null)
                return  Mathf.Abs(Struck.transform.position.x - Source.transform.position.x);
            return 1;
        }
    }

    public bool ignore = false;

    public bool RelativeKnockback = false;
    public bool NoKnockBack = false;
    public float StruckWeight;
    public bool passive = false;

    public bool SuperArmor = false;
}
