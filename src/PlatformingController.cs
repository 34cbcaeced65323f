/*
 * Player movement built on Mobile, run each physics step from an InputToken. Each step takes
 * exactly one path. The ledge path is a state machine driven by LedgeGrabDuration. The KO path
 * coasts the body to a stop, and the disabled or flinching path only counts Disable down. Normal
 * control may snap the body onto a ledge, then handles crouch, stairs, slippery-slope sliding,
 * acceleration toward a target speed and a four-step jump windup. Health.OnStruck feeds Struck,
 * and OnStartJump and OnJump announce the two jump phases.
 */
using System;
using UnityEngine;

public class PlatformingController : Mobile, IControllable
{
    /// <summary>
    /// Ground acceleration per second; the air value is a tenth of it.
    /// </summary>
    float Acceleration = 30;
    float AirAcceleration = 3;
    float JumpForce => 7;
    float MovementSpeed => 3.5f;
    /// <summary>
    /// Holds a time, not a duration: ledges can be grabbed once Time.timeSinceLevelLoad passes it.
    /// So no grabs happen in the first 0.3 s of a level, or for 0.2 s after a Drop.
    /// </summary>
    float ledgeGrabCooldown = 0.3f;
    private float lastGrounded;

    public bool OnStairs { get; set; }
    public bool Crouching { get; private set; }
    /// <summary>
    /// Coyote window: a jump can still start within 0.1 s of last being grounded. Jumps set
    /// lastGrounded to 0, which closes the window.
    /// </summary>
    public bool CanAirJump => Time.timeSinceLevelLoad - lastGrounded < 0.1f;

    public event Action OnJump;
    public event Action OnStartJump;

    public float Disable { get; set; }
    /// <summary>
    /// Disable is in seconds and is counted down with fixedDeltaTime only on the out-of-control
    /// path.
    /// </summary>
    public bool InControl => Disable <= 0 && !Flinching && !KO;

    /// <summary>
    /// The ledge state clock: above 1 the grab is settling, 0.7 to 1 is hanging, below 0.7 is
    /// climbing up, and 0 or less means not on a ledge.
    /// </summary>
    public float LedgeGrabDuration { get; private set; }
    public float FlinchEnd;
    /// <summary>
    /// Setting true gives a 0.5 s flinch from now; setting false ends it at once.
    /// </summary>
    public override bool Flinching
    {
        get => FlinchEnd > Time.timeSinceLevelLoad;
        set => FlinchEnd = value ? Time.timeSinceLevelLoad + 0.5f : 0;
    }

    public float FlinchLeft => FlinchEnd - Time.timeSinceLevelLoad;

    [field: SerializeField] public InputToken InputToken { private get; set; }

    bool CanLedgeGrab => ledgeGrabCooldown < Time.timeSinceLevelLoad;

    /// <summary>
    /// Sliding means grip is lost while on the ground; LostGrip alone can stay set in the air.
    /// </summary>
    public bool Sliding => LostGrip && Grounded;
    public bool LostGrip { get; private set; }
    protected void Start()
    {
        GetComponent<Health>().OnStruck += Struck;
        base.Start();
        LockFacing = true;
    }

    /// <summary>
    /// The Health.OnStruck handler. ApplyFlinch runs for every hit, but only unblocked hits set the
    /// stun (e.g. 30 stun frames gives 0.5 s), knock the body off any ledge and restore semisolid
    /// and stair collisions.
    /// </summary>
    void Struck(AttackData ad)
    {
        ApplyFlinch(ad);
        if (!ad.blocked)
        {
            FlinchEnd = Time.timeSinceLevelLoad + ad.StunFrames / 60f;
            LedgeGrabDuration = 0;
            Suspend = false;
            AllowSemiSolids = true;
            AllowStairs = true;
        }
    }

    int JumpStartFrames;
    int JumpDirection;
    bool LongJump;
    bool Climbable;

    protected void FixedUpdate()
    {
        float Up = InputToken.Vertical;
        float right = InputToken.Horizontal;
        // Holding straight down cancels horizontal input, so crouching doesn't walk.
        if(InputToken.CurrentDirection == Vector2Int.down)
        { right = 0; }
        Crouching = false;
        // The reduced gravity from a long jump lasts only until control is lost or the body
        // descends faster than 0.25.
        if (Gravity < 18)
        {
            if (!InControl || VMomentum < -0.25f)
            {
                Gravity = 18;
            }
        }
        // The ledge state owns the whole step and always returns before normal movement.
        if (LedgeGrabDuration > 0)
        {
            JumpStartFrames = 0;
            // A ledge jump needs jump pressed with horizontal input not toward the wall, inside
            // the window between 0.66 and 1.02.
            if (InputToken.Jump && LedgeGrabDuration < 1.02f && LedgeGrabDuration > 0.66f && right != Forward)
            {
                LedgeJump();
                return;
            }
            else if (LedgeGrabDuration > 1)
            {
                // Settling counts down in real seconds. Downward input can drop off once below
                // 1.12, which for an airborne grab starting at 1.12 means after the first step.
                LedgeGrabDuration -= Time.deltaTime;
                if(Up < -0.5f && LedgeGrabDuration < 1.12f)
                {
                    Drop();
                    return;
                }
            }
            else if (LedgeGrabDuration > 0.7f)
            {
                // Hanging: full up input on a climbable ledge removes 8 per second, e.g. from 1 to
                // 0.7 in about 0.04 s.
                if (Climbable && Up > 0.2f)
                {
                    LedgeGrabDuration -= Up * Up * Time.deltaTime * 8;
                }
                else if (Up < -0.7f)
                {
                    Drop();
                    return;
                }
                else
                {
                    if(InputToken.Jump && right != Forward)
                    {
                        LedgeJump();
                        return;
                    }
                    else if (Climbable && Mathf.Sign(right) == Forward)
                    {
                        
                        // Pressing toward the wall climbs at the same rate as pressing up. With no
                        // input, Mathf.Sign(0) is 1, so facing right lands here with zero
                        // progress.
                        LedgeGrabDuration -= right * right * Time.deltaTime *8;
                    }
                    else
                    {
                        // Otherwise the hang is held at exactly 1, so partial climbing doesn't
                        // persist.
                        LedgeGrabDuration = 1;
                    }
                }
            }
            else
            {
                // Climbing up finishes on its own at 4 per second, e.g. from 0.7 in 0.175 s.
                LedgeGrabDuration -= Time.deltaTime*4;
            }
            if (LedgeGrabDuration <= 0)
            {
                // At zero the body pops forward 0.2 and up by its radius onto the ledge top. It is
                // released with a slight downward speed and moved once by base physics.
                transform.position += new Vector3(Forward * 0.2f, radius);
                Suspend = false;
                VMomentum = -0.1f;
                base.FixedUpdate();
            }
            return;
        }
        else if (KO)
        {
            // A KO'd body coasts to a stop: it loses 3% per step on slippery ground and 20%
            // elsewhere, and snaps to 0 inside ±0.1.
            if(Grounded && HMomentum != 0)
            {
                if(SlipperyGround)
                {
                    HMomentum *= 0.97f;
                }
                else
                {
                    HMomentum *= 0.8f;
                }
                if(HMomentum < 0.1f && HMomentum > -0.1f)
                {
                    HMomentum = 0;
                }
            }
            base.FixedUpdate();
            JumpStartFrames = 0;
            return;
        }

        // Stair contact is dropped once the body is airborne beyond the coyote window.
        if (OnStairs && !(Grounded || CanAirJump))
        {
            OnStairs = false;
        }

        // While disabled, flinching or KO, only physics runs and any jump windup is cancelled.
        if (!InControl)
        {
            Disable -= Time.fixedDeltaTime;
            JumpStartFrames = 0;
            base.FixedUpdate();
            return;
        }
        else if(CanLedgeGrab)
        {
            // A grab is tried when against a wall, not rising faster than 3 and not holding down;
            // when pressing jump in the air; or when falling in the air without holding down.
            if((TouchingWall && VMomentum < 3 && Up > -0.5f) || (InputToken.Jump && !Grounded || (!Grounded && Up > -0.5f && VMomentum < 0)))
            {
                // A zero-distance box cast acts as an overlap test against the Ledges layer at the
                // body's position.
                RaycastHit2D ledge = Physics2D.BoxCast(transform.position, Vector2.one * 0.1f, 0, Vector2.zero, 0, LayerMask.GetMask("Ledges"));
                // The ledge must sit higher than the body's position plus 0.4 minus the radius,
                // e.g. with radius 0.5, no lower than 0.1 below it.
                if (ledge && ledge.transform.position.y > transform.position.y + 0.4f - radius)
                {
                    WallGrabPoint point = ledge.collider.GetComponent<WallGrabPoint>();
                    // In the air, facing the ledge's side or pushing toward it grabs. On the
                    // ground, pushing toward it grabs, and this outer test requires nonzero input
                    // there because Mathf.Sign(0) is 1.
                    if (!Grounded || right != 0)
                    {
                        if (Forward == point.Forward && !Grounded)
                        {
                            HangToLedge(point);
                            base.FixedUpdate();
                            return;
                        }
                        else if (Mathf.Sign(right) == point.Forward && !Grounded && right != 0)
                        {
                            HangToLedge(point);
                            base.FixedUpdate();
                            return;
                        }
                        else if (Mathf.Sign(right) == point.Forward)
                        {
                            HangToLedge(point);
                            base.FixedUpdate();
                            return;
                        }
                    }

                }
            }
        }
        if(Grounded)
        {
            lastGrounded = Time.timeSinceLevelLoad;
        }
        if (Grounded)
        {
            // Straight down on the ground crouches; Crouching was cleared at the start of the
            // step.
            if (InputToken.CurrentDirection == Vector2Int.down)
            {
                Crouching = true;
            }
        }
        var JumpInput = InputToken.Jump;
        float targetSpeed = right * MovementSpeed;
        // During the jump windup the body brakes toward zero.
        if (JumpStartFrames > 0)
        {
            targetSpeed = 0;
        }


        StairsCollisionConfig();
        // With grip, grounded input turns the body to face the target direction.
        if (!Sliding)
        {

            if (Grounded && InControl && !Sliding && targetSpeed > 0)
            {
                FaceRight = true;
            }
            else if (Grounded && InControl && !Sliding && targetSpeed < 0)
            {
                FaceRight = false;
            }
            else if (Grounded && targetSpeed != 0 && HMomentum != 0 && Mathf.Sign(targetSpeed) != Mathf.Sign(HMomentum))
            {
                HMomentum *= 0.9f;
            }
        }
        else if(Grounded && targetSpeed == 0 && !SlipperyGround)
        {
            // Sliding with no input on normal ground stops dead at an edge and otherwise loses 10%
            // per step.
            if(OnEdge)
            {
                HMomentum = 0;
            }
            else
            {
                HMomentum *= 0.9f;
            }
        }

        // Sliding on ice: level ground restores grip, and momentum against the slope's sign loses
        // 15% per step. The target becomes 4.5 times SlopeAngle, and facing follows its sign.
        if (Sliding && SlipperyGround)
        {
            if(SlopeAngle == 0)
            {
                LostGrip = false;
            }
            else if(Mathf.Sign(SlopeAngle) != Mathf.Sign(HMomentum))
            {
                HMomentum *= 0.85f;
            }
            targetSpeed = SlopeAngle * 4.5f;

            if (SlopeAngle != 0)
            {
                FaceRight = SlopeAngle > 0;
            }
        }
        else if (Grounded && SlipperyGround && SlopeAngle != 0)
        {

            // On an icy slope, grip is lost when RelativeSlopeAngle is negative or momentum
            // already runs with SlopeAngle's sign. Moving against the slope just bleeds 10% per
            // step.
            if(RelativeSlopeAngle < 0 || Mathf.Sign(SlopeAngle) == Mathf.Sign(HMomentum))
            {

                LostGrip = true;
                FaceRight = SlopeAngle > 0;
            }
            else
            {
                HMomentum *= 0.9f;
            }
            targetSpeed = SlopeAngle * 2.5f;
        }
        else if (Grounded)
        {
            // Any other ground restores grip.
            LostGrip = false;
        }


        if (targetSpeed != HMomentum)
        {

            // The per-step change toward targetSpeed. E.g. at a 0.02 s step: ground 0.6, sliding
            // 0.12, ice 0.06, air 0.06.
            float accelerationValue = (Sliding ? Acceleration * 0.2f * Time.fixedDeltaTime :
                Grounded && SlipperyGround ? Acceleration * 0.1f * Time.fixedDeltaTime :
                Grounded ? Acceleration * Time.fixedDeltaTime :
                AirAcceleration * Time.fixedDeltaTime);

            // Clamping stops overshoot, e.g. 3.2 toward 3.5 on the ground becomes 3.5, not 3.8.
            if (HMomentum < targetSpeed)
            {
                HMomentum += accelerationValue;
                if (HMomentum > targetSpeed)
                {
                    HMomentum = targetSpeed;
                }
            }
            else
            {
                HMomentum -= accelerationValue;
                if (HMomentum < targetSpeed)
                {
                    HMomentum = targetSpeed;
                }
            }
        }
        // A jump press starts a 4-step windup instead of jumping at once. It consumes the input,
        // stops the body on normal ground, and latches direction and long jump now.
        if ((Grounded || CanAirJump) && JumpInput)
        {
            JumpStartFrames = 4;
            OnStartJump?.Invoke();
            InputToken.ClearJump();

            if (!SlipperyGround)
            {

                HMomentum = 0;
            }

            // Direction is ±1 beyond a 0.2 deadzone and 0 otherwise; holding down past 0.5 makes a
            // long jump.
            JumpDirection = InputToken.Horizontal < -0.2f ? -1 : InputToken.Horizontal > 0.2f ? 1 : 0;
            LongJump = InputToken.Vertical < -0.5f;
        }
        else if (JumpStartFrames > 0 && --JumpStartFrames == 0)
        {
            // A press sets 4, and the following steps count 3, 2, 1, 0, so the jump fires on the
            // fourth step after the press.
            GroundJump();
        }
        else if (!JumpInput && Grounded && InputToken.Vertical < 0 && OnEdge && JumpStartFrames == 0)
        {
            // Holding down at an edge while grounded and idle looks one radius below for a ledge
            // to drop onto.
            RaycastHit2D ledge = Physics2D.BoxCast(transform.position, Vector2.one * 0.2f, 0, Vector2.down, radius, LayerMask.GetMask("Ledges"));
            if (ledge)
            {
                DropToGrabLedge(ledge.collider.GetComponent<WallGrabPoint>());
            }
        }

        // Fall speed is capped at 10.
        VMomentum = VMomentum < -10 ? -10 : VMomentum;
        base.FixedUpdate();
    }

    /// <summary>
    /// Snaps onto the grab point and suspends the body. A grounded grab of a climbable ledge starts
    /// at 0.66 and goes straight to climbing; any other grab starts at 1.12 and settles first.
    /// </summary>
    void HangToLedge(WallGrabPoint position)
    {
        FaceRight = position.Forward == 1;
        Climbable = !position.HangOnly;
        transform.position = position.transform.position;
        HMomentum = 0;
        VMomentum = 0;
        LedgeGrabDuration = Grounded && !position.HangOnly ? 0.66f : 1.12f;
        Suspend = true;
    }

    /// <summary>
    /// Like HangToLedge, but starts at 1.5 to run the longer settle phase, then calls
    /// ForceGrounded(false).
    /// </summary>
    void DropToGrabLedge(WallGrabPoint point)
    {
        FaceRight = point.Forward == 1;
        Climbable = !point.HangOnly;
        transform.position = point.transform.position + new Vector3(0, 0);
        HMomentum = 0; 
        VMomentum = 0;
        LedgeGrabDuration = 1.5f;
        Suspend = true;
        ForceGrounded(false);
    }
    void GroundJump()
    {
        // A long jump rises with 0.65 of the force, 4.55 instead of 7.
        VMomentum = LongJump ? JumpForce * 0.65f : JumpForce;
        lastGrounded = 0;
        if (LostGrip)
        {
            // Jumping from a slide launches at 5 along facing plus 2 from input, e.g. facing right
            // while pushing left gives 3.
            HMomentum = Forward * 5 + JumpDirection * 2;
        }
        else if(SlipperyGround)
        {
            // On ice the jump adds to current momentum and leaves grip lost, e.g. about +1.02 for
            // a normal jump to the right.
            HMomentum += 0.35f * MovementSpeed * JumpDirection * (LongJump ? 1.25f : 0.83f);
            LostGrip = true;
        }
        else
        {
            // On normal ground momentum is replaced: about 2.9 for a normal jump and 4.375 for a
            // long one.
            HMomentum = MovementSpeed * JumpDirection*(LongJump ? 1.25f : 0.83f);
        }

        // Only a directional long jump gets the lighter gravity of 12; FixedUpdate restores 18
        // once the body descends.
        Gravity = (LongJump && JumpDirection != 0) ? 12 : 18;
        OnJump?.Invoke();
    }

    /// <summary>
    /// Turns away from the wall and jumps off at 5.95 up and 2.625 along the new facing.
    /// </summary>
    void LedgeJump()
    {
        FaceRight = !FaceRight;
        transform.Translate(new  Vector3(-0.2f, radius, 0));
        VMomentum = JumpForce * 0.85f;
        lastGrounded = 0;
        HMomentum = Forward * MovementSpeed*0.75f;
        OnJump?.Invoke();
        InputToken.ClearJump();
        Suspend = false;
        LedgeGrabDuration = 0;
    }
    void Drop()
    {
        float forwards = InputToken.Horizontal;
        // Horizontal input beyond about 0.71 gives a push of 1.225 in that direction.
        if (forwards * forwards > 0.5f)
        {
            HMomentum = Mathf.Sign(forwards) * MovementSpeed * 0.35f;
        }
        // Moves 1.5 radii away from the wall and 0.35 down, then blocks regrabbing for 0.2 s.
        transform.position += new Vector3(Forward * radius * -1.5f, -0.35f);
        Suspend = false;
        LedgeGrabDuration = 0;
        ledgeGrabCooldown = Time.timeSinceLevelLoad + 0.2f;
    }
    /// <summary>
    /// Chooses stair and semisolid collisions for this step from input and a thin probe just below
    /// the feet.
    /// </summary>
    void StairsCollisionConfig()
    {
        AllowStairs = false;
        AllowSemiSolids = true;
        bool downstairs = Physics2D.BoxCast(new Vector2(transform.position.x, transform.position.y - radius - 0.05f), new Vector2(radius, 0.07f), 0, new Vector2(0, -1), 0.2f, Stairs);
        if(OnStairs)
        {
            AllowStairs = true;
        }
        // Holding down over stairs passes through semisolids and onto the stairs.
        if (InputToken.CurrentDirection.y == -1 & downstairs)
        {
            
            AllowSemiSolids = false;
            AllowStairs = true;
        }
        if(InputToken.CurrentDirection.y == 1)
        {
            AllowStairs = true;
        }
        // In the air, stairs stay solid unless the player holds down with no stairs below.
        if(!Grounded)
        {
            if(InputToken.CurrentDirection.y == -1 && !downstairs)
            {
                AllowStairs = false;
            }
            else 
            {
                AllowStairs = true;
                
            }
        }
        // OnStairs is set only when stairs are both enabled and present below.
        OnStairs = AllowStairs && downstairs;
        
    }
}
