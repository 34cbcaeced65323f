/*
 * Runs attack patterns frame by frame as coroutines stepped once per physics update, driving a
 * Mobile's momentum, an Animator and strikes through a shared Hitbox. StartAnimation begins
 * Play(pattern), which plays the main frame data and then the chained entries. Each frame-data run
 * builds a fresh AnimationState that records per-component hits and a cancel flag. Every frame,
 * each component whose window covers that frame is handled, then landing, hit-confirm cancels into
 * follow-up patterns and jump cancels are checked. Mobile, Animator and InputToken must be
 * assigned before an attack starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays attack patterns.
/// </summary>
public class AttackPatternPlayer : MonoBehaviour
{
    #region Properties
    /// <summary>
    /// Collider passed to every strike, and the point where spawnObject components place new
    /// objects.
    /// </summary>
    public Collider2D Hitbox;
    public bool Attacking { get; set; }
    /// <summary>
    /// Set from outside; while true, CanAttack is false and every running frame cancels.
    /// </summary>
    public bool Interupt { get; set; }
    /// <summary>
    /// Level time in seconds at which super armor ends; HasSuperArmor stays true until then.
    /// </summary>
    public float SuperArmorExpire { get; set; }
    /// <summary>
    /// Written by iFrames components as the number of frames left in their window.
    /// </summary>
    public int IFrames { get; set; }

    public InputToken InputToken { get; set; }
    public Mobile Mobile { get; set; }
    public Animator Animator { get; set; }

    /// <summary>
    /// The attack playing.
    /// </summary>
    public AttackPattern Playing { get; private set; }
    private bool CanAttack => !Mobile.Flinching && !Interupt && !Mobile.KO;
    public bool HasSuperArmor => SuperArmorExpire > Time.timeSinceLevelLoad;
    #endregion

    #region Logic
    public event Action OnHit;
    public event Action OnStart;
    /// <summary>
    /// Receives the frame data's endLag when a landing cancels an aerial run.
    /// </summary>
    public event Action<int> OnLandCancel;

    public void StartAnimation(AttackPattern attackPattern)
    {
        StartCoroutine(Play(attackPattern));
    }

    /// <summary>
    /// The main frame data plays only when grounded or AirOkay. Each chain entry additionally needs
    /// CanAttack, and a skipped entry doesn't stop later ones. Each nested run is yielded, so it
    /// finishes before the next begins.
    /// </summary>
    protected IEnumerator Play(AttackPattern attackPattern)
    {
        if (Mobile.Grounded || attackPattern.AirOkay)
        {
            yield return Play(attackPattern, attackPattern.FrameData);
        }

        if (attackPattern.Chain != null && attackPattern.Chain.Length > 0)
        {
            foreach (var fd in attackPattern.Chain)
            {
                if (CanAttack)
                {
                    if (Mobile.Grounded || attackPattern.AirOkay)
                    {
                        yield return Play(attackPattern, fd);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs one frame-data sequence for up to duration frames; cancels re-enter this recursively
    /// through Play(pattern).
    /// </summary>
    protected IEnumerator Play(AttackPattern attackPattern, FrameData frameData)
    {
        Playing = attackPattern;

        // An airborne start with an air variant replaces whatever frame data was passed, chain
        // entries included.
        if (attackPattern.AirVariant && !Mobile.Grounded)
        {
            frameData = attackPattern.AirVariant;
        }

        // Hit tracking is per run, so a chain entry or cancel starts with no hits recorded.
        var state = new AnimationState(frameData.Components.Length);

        if (!string.IsNullOrEmpty(frameData.AnimationClip))
        {
            // Layer -1 and time 0 restart the named state from its beginning even if it is already
            // playing.
            Animator.Play(frameData.AnimationClip, -1, 0);
        }

        OnStart?.Invoke();

        // Tracks whether the run has been airborne at any point, so a land cancel needs the
        // character to have been in the air first.
        var HasBeenAir = !Mobile.Grounded;
        for (var frame = 0; frame < frameData.duration; frame++)
        {
            state.Frame = frame;

            Attacking = true;

            if (!HasBeenAir && !Mobile.Grounded)
            {
                HasBeenAir = true;
            }


            // This only flags the cancel: this frame's components still run, and the loop breaks
            // after the checks below.
            if (!CanAttack || Interupt)
            {
                state.Cancel();
            }

            for (var i = 0; i < frameData.Components.Length; i++)
            {
                var c = frameData.Components[i];
                HandleComponent(c, state, i);
            }

            if (frameData.landCancel && HasBeenAir && Mobile.Grounded)
            {
                state.Cancel();

                OnLandCancel?.Invoke(frameData.endLag);
            }

            // Hit-confirm cancel needs a hit earlier in this run, a buffered attack and a frame
            // past cancelFrame (cancelFrame 5 allows frame 6 onward). Priority goes DP input
            // toward Forward, then holding down, then neutral. The follow-up plays fully nested
            // before this run cancels.
            if (state.AnyHit && InputToken.Attack && frame > frameData.cancelFrame)
            {
                if (attackPattern.DPCancel != null && InputToken.DPDirection == Mobile.Forward)
                {
                    InputToken.ClearAttack();
                    yield return Play(attackPattern.DPCancel);
                    state.Cancel();
                }
                else if (attackPattern.CrouchCancel != null && InputToken.CurrentDirection == Vector2.down)
                {
                    InputToken.ClearAttack();
                    yield return Play(attackPattern.CrouchCancel);
                    state.Cancel();
                }
                else if (attackPattern.NeutralCancel)
                {
                    InputToken.ClearAttack();
                    yield return Play(attackPattern.NeutralCancel);
                    state.Cancel();
                }
            }

            // A jump after a hit only ends the attack; no jump is started here.
            if (state.AnyHit && InputToken.Jump && attackPattern.jumpCancel && frame > frameData.cancelFrame)
            {
                state.Cancel();
            }

            if (state.Cancelled)
            {
                break;
            }

            // Frames advance once per physics step, so duration counts fixed updates.
            yield return new WaitForFixedUpdate();
        }

        Attacking = false;
        Playing = null;
    }

    /// <summary>
    /// Per-run state: the current frame, which component indices have hit, whether any has, and a
    /// one-way cancel flag.
    /// </summary>
    protected class AnimationState
    {
        public AnimationState(int components)
        {
            Hits = new bool[components];
        }

        public bool HasHit(int component) => Hits[component];
        public bool AnyHit { get; private set; }
        public void SetHit(int component)
        {
            Hits[component] = true;
            AnyHit = true;
        }
        private bool[] Hits { get; set; }
        public int Frame { get; set; }
        public bool Cancelled { get; private set; }

        public void Cancel()
        {
            Cancelled = true;
        }
    }

    /// <summary>
    /// Targets list handed to AttackExtentions.Strike, shared by all strike components and cleared
    /// on each strike's start frame.
    /// </summary>
    private List<Health> hits = new List<Health>();

    /// <summary>
    /// A component is active on frames startFrame to startFrame + activeFrames - 1. With startFrame
    /// 3 and activeFrames 2, it runs on frames 3 and 4. With activeFrames 0, it still runs on frame
    /// 3 alone.
    /// </summary>
    protected void HandleComponent(AnimationComponent ac, AnimationState state, int index)
    {
        var frame = state.Frame;
        if (!(frame == ac.startFrame || (frame > ac.startFrame && frame < ac.startFrame + ac.activeFrames)))
        {
            return;
        }

        // A component with the hit precondition runs only until anything in this run has hit.
        if (ac.precondition == Precondition.hit && state.AnyHit)
        {
            return;
        }

        switch (ac.type)
        {
            case AnimationComponentType.addForce:
                if (!state.Cancelled)
                {
                    // Existing horizontal momentum is scaled first, then force.x is added along
                    // Forward. A zero y leaves vertical momentum alone, and a positive y also
                    // spawns the jump clip.
                    Mobile.HMomentum *= ac.MomentumMultiplier;
                    Mobile.HMomentum += ac.force.x * Mobile.Forward;

                    if (ac.force.y != 0)
                    {
                        Mobile.VMomentum = ac.force.y;
                    }

                    if (ac.force.y > 0)
                    {
                        GetComponent<PlatformingAnimator>()?.SpawnJumpClip();
                    }
                }
                break;
            case AnimationComponentType.strike:
                if (frame == ac.startFrame)
                {
                    hits.Clear();
                }

                if (Strike(ac))
                {
                    // The hit sound plays once per component per run, but OnHit fires on every
                    // frame the strike connects.
                    if (!state.HasHit(index))
                    {
                        AudioPool.PlaySound(transform.position, ac.HitSound, 0.5f, 1f);
                        state.SetHit(index);
                    }

                    OnHit?.Invoke();
                }
                else
                {
                    // The miss sound plays only on the last active frame (the start frame when
                    // there are none), and only if this component never hit.
                    if (frame >= ac.startFrame + ac.activeFrames - 1 && !state.HasHit(index))
                    {
                        AudioPool.PlaySound(transform.position, ac.MissSound, 0.5f, 1f);
                    }
                }
                break;
            case AnimationComponentType.iFrames:
                // Frames left in the window including this one: startFrame 2, activeFrames 4 on
                // frame 3 gives 3.
                IFrames = ac.activeFrames + ac.startFrame - frame;
                break;
            case AnimationComponentType.superArmor:
                // Same remaining count in seconds: 3 frames at a 0.02 s fixed step expire 0.06 s
                // from now.
                SuperArmorExpire = Time.timeSinceLevelLoad + (ac.activeFrames + ac.startFrame - frame) * Time.fixedDeltaTime;
                break;
            case AnimationComponentType.playSound:
                AudioPool.PlaySound(transform.position, ac.AudioClip, 0.5f, 1f);
                break;
            case AnimationComponentType.cancelAnimation:
                state.Cancel();
                break;
            case AnimationComponentType.limitedControl:
                // Blends momentum toward input: Control 0.25 keeps 75% of momentum and adds input
                // times 0.5.
                Mobile.HMomentum = Mobile.HMomentum * (1f - ac.Control) + (InputToken.Horizontal) * ac.Control * 2;
                break;
            case AnimationComponentType.groundFriction:
                if (Mobile.Grounded)
                {
                    // Removes 20% of horizontal momentum per grounded frame.
                    Mobile.HMomentum *= 0.8f;
                }
                break;
            case AnimationComponentType.spawnObject:
                var item = Instantiate(ac.prefab);
                // Parenting and zeroing localPosition puts the object at the hitbox origin.
                // Unparenting then keeps that world position, so the object doesn't follow the
                // attacker.
                item.transform.SetParent(Hitbox.transform);
                item.transform.localPosition = Vector3.zero;

                item.transform.SetParent(null);
                UsefulShit.SetForward(item.transform, Mobile.Forward);
                break;
            default:
                Debug.LogWarning($"No support for {ac.type} yet");
                break;
        }
    }

    private bool Strike(AnimationComponent ac)
    {
        // Damage uses power 2, giving 2 for light, 4 for medium and 6 otherwise; knockback is 1 to
        // 3 along Forward.
        var info = new AttackData
        {
            Damage = ac.DamageCategory.Damage(2),
            ForceAndDirection = Mobile.Forward * ac.DamageCategory.KBForce(),
            Source = gameObject,
            StunFrames = ac.DamageCategory.StunFrames(),
        };

        var result = AttackExtentions.Strike(this, Hitbox, info, hits);

        // On a hit the attacker keeps half its momentum and recoils by 3 times the clamped
        // StruckWeight minus Delta, so a difference of 0.5 pushes back 1.5.
        if (result > 0)
        {
            Mobile.HMomentum *= 0.5f;
            Mobile.HMomentum -= Mobile.Forward * 3f * Mathf.Clamp01(info.StruckWeight - info.Delta);
        }

        return result > 0;
    }

    #endregion
}
