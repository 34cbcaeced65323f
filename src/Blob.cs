/*
 * Runs a frame-counted state machine. State holds the method to call each physics step, and
 * EnterState is the only place it changes. EnterState resets StateDuration and lag, switches the
 * passive hitbox and sets facing and animator triggers. On the first step the blob starts in
 * S_Lurk or S_Creep. From S_Idle it chooses hops, attacks or jumps by distance, difficulty and
 * chance. OnStruck forces S_Flinching from any state, and OnBumpHit reacts when the passive hitbox
 * hits something.
 */
using System;
using UnityEngine;

public class Blob : MobileEnemy
{
    /// <summary>
    /// States are identified by comparing this delegate with method groups such as S_Flinching.
    /// </summary>
    Action State;
    int StateDuration;
    public Collider2D StrikeHurtbox;
    public Collider2D QuickStrikeHurtbox;
    public PassiveHitbox PassiveHitbox;
    float jumpDirection;
    public bool Lurk = false;
    private int lag;
    private int StunFrames;
    private float jumpForce = 1f;
    /// <summary>
    /// Flinching is read from the current state; assigning it only sets the base value.
    /// </summary>
    public override bool Flinching
    {
        get => State == S_Flinching;
        set => base.Flinching = value;
    }

    void Start()
    {
        base.Start();
        PassiveHitbox.OnHit += OnBumpHit;
    }

    protected void FixedUpdate()
    {
        StateDuration++;
        // A null State means this is the first step.
        if (State == null && Lurk) EnterState(S_Lurk);
        else if (State == null) EnterState(S_Creep);
        State();
        base.FixedUpdate();
    }

    void EnterState(Action State)
    {
        StateDuration = 0;
        // Flinching turns the passive hitbox off, while S_Idle and S_SmolJump leave it as it is;
        // every other state turns it on.
        if (State == S_Flinching)
        {
            PassiveHitbox.Deactivate();
        }
        else if (!PassiveHitbox.Active && State != S_Idle && State != S_SmolJump)
        {
            PassiveHitbox.Activate();
        }
        if (State == S_HeavyAttack)
        {
            FaceRight = DirectionToPlayer > 0;
            Animator.SetTrigger("Attack");
        }
        if (State == S_QuickAttack)
        {
            FaceRight = DirectionToPlayer > 0;
            Animator.SetTrigger("QuickAttack");
        }
        if (State == S_ChargeJump)
        {
            Animator.SetTrigger("BigJump");
        }
        if (State == S_SmolJump)
        {
            FaceRight = DirectionToPlayer > 0;
            Animator.SetTrigger("MiniJump");
        }
        if (State == S_CreepForward)
        {
            FaceRight = DirectionToPlayer > 0;
        }
        Animator.SetBool("Creeping", State == S_Creep || State == S_CreepForward);
        Animator.SetBool("Hanging", State == S_Lurk);
        this.State = State;
        // Each state starts with lag at zero, and the states use it as their own counter.
        this.lag = 0;
    }

    void S_Lurk()
    {
        // Setting VMomentum to 2 each step keeps the blob pushed up while it hangs.
        VMomentum = 2;
        // Off camera, lag is held at 15, so the blob drops only after about 15 steps on camera
        // with the player below.
        if (UsefulShit.OnCamera(transform, -0.5f))
        {
            lag -= 1;
        }
        else
        {
            lag = 15;
        }

        if (player.transform.position.y < transform.position.y && lag <= 0)
        {
            // VMomentum is zeroed after entering Airborne so that the fall starts from rest.
            if (InterceptDistance(DeltaY * 0.1f) < 1 || DeltaX < 0.6f)
            {
                EnterState(Airborne);
                VMomentum = 0;
            }
        }
    }

    void S_Idle()
    {
        if (Grounded)
        {
            HMomentum *= 0.8f;
            // Below a speed of 0.2 the slide is snapped to a stop.
            if (Speed < 0.2f) HMomentum = 0;
        }

        // At close range and roughly level height it reacts at once, without the 30-step wait
        // below.
        if (DeltaY < 0.5f && DistanceToPlayer < 1)
        {
            if (Difficulty.Value == (int)DifficultyLevel.Hard && UnityEngine.Random.value < 0.5f)
            {
                EnterState(S_QuickAttack);
                return;
            }
            EnterState(S_SmolJump);
            return;
        }

        if (DistanceToPlayer < 5 && Grounded && StateDuration > 30)
        {
            if (UnityEngine.Random.value < 0.3f)
            {
                EnterState(S_SmolJump);
                return;
            }
            
            // The chance is 0.4 + 0.2, so 60%. The attack also needs the player within 2 units or
            // an InterceptDistance(0.4f) under 2.
            if (Difficulty.Value == (int)DifficultyLevel.Hard && DeltaY < 0.5f && UnityEngine.Random.value < 0.4f + 0.2f)
            {
                if (DistanceToPlayer < 2 || InterceptDistance(0.4f) < 2)
                {
                    EnterState(S_HeavyAttack);
                    return;
                }
            }
            
            // When the earlier rolls fail, it has an even chance of a charged jump or a creep
            // toward the player.
            if (UnityEngine.Random.value < 0.5f)
            {
                EnterState(S_ChargeJump);
                return;
            }
            EnterState(S_CreepForward);
        }
    }

    void S_HeavyAttack()
    {
        HMomentum *= 0.2f;
        // The heavy attack holds the blob nearly still for 60 steps; this state never calls
        // TriggerStrike.
        if (StateDuration > 60)
        {
            EnterState(S_Idle);
        }
    }

    void S_ChargeJump()
    {
        if (StateDuration > 6)
        {
            // A close intercept gives a tall jump with force 1.4 to 1.5 and 20% of the horizontal
            // direction. Otherwise the jump has force 0.9 to 1.07 and full direction, and the blob
            // faces the player.
            if (InterceptDistance(0.2f) < 0.5f)
            {
                jumpDirection = DirectionToPlayer * 0.2f;
                Animator.SetBool("Moving", false);
                jumpForce = 1.4f + (UnityEngine.Random.value * 0.1f);
            }
            else
            {
                jumpForce = 0.9f + (UnityEngine.Random.value * 0.17f);
                jumpDirection = DirectionToPlayer;
                Animator.SetBool("Moving", true);
                FaceRight = DirectionToPlayer > 0;
            }
            
            EnterState(Jumping);
        }
    }

    void Jumping()
    {
        if (StateDuration > 12)
        {
            // TriggerJump moves the state to Airborne, so the jump is applied once, on the 13th
            // step.
            TriggerJump();
        }
    }

    void Airborne()
    {
        if (Grounded)
        {
            Animator.SetBool("Grounded", true);
            // Each airborne step sets lag to 10, so the blob slides for 10 grounded steps before
            // it goes idle.
            lag -= 1;
            if (lag <= 0)
            {
                EnterState(S_Idle);
                HMomentum = 0;
            }
            else
            {
                HMomentum *= 0.8f;
            }
        }
        else
        {
            lag = 10;
        }
    }

    void S_Flinching()
    {
        Animator.SetBool("Grounded", Grounded);
        if (Grounded) HMomentum *= 0.5f;
        // A knocked-out blob is destroyed after 120 steps and never leaves this state; otherwise
        // it waits the attack's StunFrames.
        if (KO && StateDuration > 120) Destroy(gameObject);
        if (KO) return;
        if (StateDuration > StunFrames)
        {
            EnterState(S_Idle);
        }
    }
    
    protected override void OnStruck(AttackData data)
    {
        // Once the KO flinch is showing, further hits are ignored.
        if (KO && State == S_Flinching && Animator.GetBool("KO")) return;
        ApplyFlinch(data);
        StunFrames = data.StunFrames;
        EnterState(S_Flinching);
        Animator.SetTrigger("Flinch");
        Animator.ResetTrigger("QuickAttack");
        Animator.SetBool("Grounded", VMomentum > 0);
        Animator.SetBool("KO", KO);
        
        // Turning the collider off stops a knocked-out blob from being hit again.
        if (KO) GetComponent<Collider2D>().enabled = false;
    }

    void S_SmolJump()
    {
        if (Grounded)
        {
            HMomentum *= 0.8f;
        }
        if (StateDuration == 17)
        {
            // The hop launches on step 17: 3 forward and 2 up.
            HMomentum = Forward * 3;
            VMomentum = 2;

            if (!PassiveHitbox.Active)
            {
                PassiveHitbox.Activate();
            }
        }
        
        if (StateDuration > 25)
        {
            if (!Grounded)
            {
                // From step 25, each airborne step raises the exit threshold of 35 + lag by one,
                // so the hop ends only after landing.
                lag++;
            }
            if (StateDuration > 35 + lag)
            {
                EnterState(S_Idle);
            }
        }
    }

    void S_JumpCancel()
    {
        if (StateDuration > 5)
        {
            EnterState(S_ChargeJump);
        }
    }

    void S_QuickAttack()
    {
        HMomentum *= 0.2f;
        if (StateDuration == 15)
        {
            // When Strike returns a positive value, lag grows by 10 and the recovery runs to 55
            // steps instead of 45.
            if (AttackExtentions.Strike(this, QuickStrikeHurtbox, new AttackData()
            {
                Damage = 2,
                ForceAndDirection = Forward * 2,
                Source = gameObject,
                StunFrames = 20,
            }) > 0)
            {
                lag += 10;
            }
        }

        if (StateDuration > 45 + lag)
        {
            EnterState(S_Idle);
        }
    }

    void S_Creep()
    {
        // The patrol turns around at walls and ledges.
        if (TouchingWall || OnEdge) FaceRight = !FaceRight;
        HMomentum = Forward;
        Animator.SetBool("Creeping", true);
    }

    void S_CreepForward()
    {
        // The creep stops as soon as the player is behind the blob.
        if (Mathf.Sign(DirectionToPlayer) != Forward)
        {
            EnterState(S_Idle);
            return;
        }

        // On steps 9, 19, 29 and so on it stops with chance falling as distance grows, for example
        // certain under 0 and never beyond 3. On those steps it doesn't push forward.
        if (StateDuration % 10 == 9)
        {
            if (DistanceToPlayer < UnityEngine.Random.value * 3)
            {
                EnterState(S_Idle);
            }
        }
        else
        {
            HMomentum = Forward;
            Animator.SetBool("Creeping", true);
        }
    }

    public void TriggerJump()
    {
        // For example, a tall jump with force 1.4 toward a direction of 1 gives VMomentum 7.28 and
        // HMomentum 3.5 × 0.2 × 1.4 = 0.98.
        VMomentum = 5.2f * jumpForce;    
        HMomentum = 3.5f * jumpDirection * jumpForce;
        EnterState(Airborne);
        Animator.SetBool("Grounded", false);
    }

    public void TriggerStrike()
    {
        AttackExtentions.Strike(this, StrikeHurtbox, new AttackData()
        {
            Damage = 4,
            ForceAndDirection = 3 * Forward,
            Source = gameObject,
            StunFrames = 30,
        });
    }

    void OnBumpHit(AttackData attackData)
    {
        // A blocked bump bounces the blob back: it reverses horizontally, gets at least 1.5 upward
        // and at least 2.5 horizontal speed.
        if (attackData.blocked)
        {
            HMomentum *= -1;
            if (VMomentum < 0) VMomentum = 0;
            VMomentum += 1.5f;
            if (Mathf.Abs(HMomentum) < 2.5f)
                HMomentum = HMomentum < 0 ? -2.5f: 2.5f;
        }
        
        // Every bump adds 15 to lag, which lengthens S_SmolJump and S_QuickAttack.
        lag += 15;
    }
}
