using UnityEngine;

/// <summary>
/// A body that moves itself each fixed step by HMomentum and VMomentum (units per second), its
/// BodyPush and a PhysicsZone's Push. It stops against Solid colliders, and against Semisolid and
/// Stairs ones only when meeting their top while AllowSemiSolids / AllowStairs. Its box is its
/// BoxCollider2D (a 1 by 1 box without one), also while the collider is disabled. Facing right is a
/// 180 degree turn about Y, as UsefulShit.SetForward does.
/// </summary>
public class Mobile : MonoBehaviour
{
    /// <summary>
    /// The gap kept between the cast box and surfaces, so a body resting on one does not start
    /// inside it.
    /// </summary>
    const float Skin = 0.01f;

    public float HMomentum;
    public float VMomentum;
    public float Gravity = 18;
    public bool Suspend;
    public bool AllowSemiSolids = true;
    public bool AllowStairs = true;
    /// <summary>
    /// While false a knockback turns the body to face where the hit came from.
    /// </summary>
    public bool LockFacing;
    /// <summary>
    /// Floating bodies are left alone by SoftReset.
    /// </summary>
    public bool floats;
    public bool Swimming;
    /// <summary>
    /// Whether the body starts with a BodyPush.
    /// </summary>
    public bool push;

    public virtual bool Flinching { get; set; }
    public bool Grounded { get; private set; }
    /// <summary>
    /// The height of the feet the last time the body stood on ground.
    /// </summary>
    public float GroundLevel { get; private set; }
    /// <summary>
    /// The ground's slope in radians, positive when it goes down to the right; 0 in the air.
    /// </summary>
    public float SlopeAngle { get; private set; }
    /// <summary>
    /// Positive when the ground rises in the facing direction.
    /// </summary>
    public float RelativeSlopeAngle => -SlopeAngle * Forward;
    /// <summary>
    /// Grounded with no ground under the front edge of the body.
    /// </summary>
    public bool OnEdge { get; private set; }
    /// <summary>
    /// The last move was stopped sideways by a wall on the side TouchingWallDirection (1 right, -1
    /// left, 0 none).
    /// </summary>
    public bool TouchingWall { get; private set; }
    public int TouchingWallDirection { get; private set; }
    public bool SlipperyGround { get; private set; }
    public float Speed => new Vector2(HMomentum, VMomentum).magnitude;
    public BodyPush BodyPush { get; private set; }
    public Health Health => GetComponent<Health>();
    public bool KO => Health && Health.KO;
    public LayerMask Stairs => LayerMask.GetMask("Stairs");
    public float radius => Size.y * 0.5f;

    public bool FaceRight
    {
        get => (transform.rotation * Vector3.right).x < 0;
        set => transform.rotation = value ? Quaternion.Euler(0, 180, 0) : Quaternion.identity;
    }

    public int Forward => FaceRight ? 1 : -1;

    Vector2 groundNormal = Vector2.up;

    Vector2 Size
    {
        get
        {
            var box = GetComponent<BoxCollider2D>();
            var scale = transform.lossyScale;
            return box ? new Vector2(Mathf.Abs(box.size.x * scale.x), Mathf.Abs(box.size.y * scale.y)) : Vector2.one;
        }
    }

    Vector2 Center
    {
        get
        {
            var box = GetComponent<BoxCollider2D>();
            return box ? (Vector2)transform.TransformPoint(box.offset) : (Vector2)transform.position;
        }
    }

    protected void Start()
    {
        if (push)
        {
            AddPush();
        }
    }

    protected void Update()
    {
    }

    protected void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        var size = Size;
        var cast = size - Vector2.one * (2 * Skin);
        var start = Center;
        var pos = start;

        PhysicsZone zone = null;
        foreach (var hit in Physics2D.BoxCastAll(pos + Vector2.down * 0.05f, size, 0, Vector2.zero, 0, LayerMask.GetMask("PhysicsTriggers")))
        {
            if (!zone)
            {
                zone = hit.collider.GetComponent<PhysicsZone>();
            }
        }
        SlipperyGround = zone && zone.Slippery;
        var move = new Vector2(HMomentum + (BodyPush ? BodyPush.GetPush() : 0), VMomentum) * dt;
        if (zone)
        {
            move += zone.Push * dt;
        }
        // Gravity acts after the step is taken, so the body moves by the momentum its controller
        // left (PlatformingController's fall cap holds).
        if (!Suspend)
        {
            VMomentum -= Gravity * dt;
        }

        // Sideways along the ground while standing on it, sliding up or down walkable surfaces met
        // on the way; a steeper one is a wall.
        bool stick = Grounded && VMomentum <= 0 && !Suspend && groundNormal.y > 0.5f;
        var step = new Vector2(move.x, stick ? -move.x * groundNormal.x / groundNormal.y : 0);
        TouchingWall = false;
        TouchingWallDirection = 0;
        for (int i = 0; i < 2 && step != Vector2.zero; i++)
        {
            var hit = Cast(pos, cast, step.normalized, step.magnitude + Skin);
            if (!hit)
            {
                pos += step;
                break;
            }
            float travel = Mathf.Max(0, hit.distance - Skin);
            float rest = step.x * (1 - travel / step.magnitude);
            pos += step.normalized * travel;
            if (hit.normal.y <= 0.5f)
            {
                TouchingWall = true;
                TouchingWallDirection = step.x > 0 ? 1 : -1;
                break;
            }
            step = new Vector2(rest, -rest * hit.normal.x / hit.normal.y);
        }

        // Then up or down; a body that stood on the ground keeps to it over small drops.
        var vertical = move.y > 0 ? Vector2.up : Vector2.down;
        float snap = stick && move.y <= 0 ? Mathf.Abs(move.x) + 0.05f : 0;
        var ground = Cast(pos, cast, vertical, Mathf.Abs(move.y) + snap + Skin);
        Grounded = ground && move.y <= 0;
        if (ground)
        {
            // Also backs out of a surface met nearer than the skin (after a slanted move).
            pos += vertical * (ground.distance - Skin);
            if (Grounded)
            {
                groundNormal = ground.normal;
                GroundLevel = pos.y - size.y * 0.5f;
                VMomentum = Mathf.Max(VMomentum, 0);
            }
            else if (VMomentum > 0)
            {
                VMomentum = 0;
            }
        }
        else
        {
            pos.y += move.y;
        }
        SlopeAngle = Grounded ? Mathf.Atan2(groundNormal.x, groundNormal.y) : 0;
        // The probe reaches deeper when the ground slopes down ahead.
        float drop = Grounded ? Mathf.Max(0, Forward * groundNormal.x / groundNormal.y) * size.x : 0;
        OnEdge = Grounded && !Cast(new Vector2(pos.x + Forward * (size.x * 0.5f - 0.05f), pos.y - size.y * 0.5f + 0.05f), new Vector2(0.1f, 0.05f), Vector2.down, 0.3f + drop);
        transform.position += (Vector3)(pos - start);
    }

    /// <summary>
    /// The nearest hit (BoxCastAll gives them nearest first) that stops this body: not its own, not
    /// a trigger, not one it starts inside, and on Semisolid or Stairs only the top.
    /// </summary>
    RaycastHit2D Cast(Vector2 origin, Vector2 size, Vector2 direction, float distance)
    {
        int solid = LayerMask.GetMask("Solid");
        int mask = solid | (AllowSemiSolids ? LayerMask.GetMask("Semisolid") : 0) | (AllowStairs ? (int)Stairs : 0);
        foreach (var hit in Physics2D.BoxCastAll(origin, size, 0, direction, distance, mask))
        {
            if (hit.distance > 0 && !hit.collider.isTrigger && hit.collider.gameObject != gameObject
                && ((solid & 1 << hit.collider.gameObject.layer) != 0 || hit.normal.y > 0.5f))
            {
                return hit;
            }
        }
        return default;
    }

    /// <summary>
    /// Knockback from a hit: ForceAndDirection (signed, or away from the source or backwards when
    /// RelativeKnockback) and VerticalForce, divided by the struck weight; a third as much sideways
    /// and none upwards when blocked.
    /// </summary>
    public void ApplyFlinch(AttackData ad)
    {
        if (ad.NoKnockBack)
        {
            return;
        }
        float force = ad.ForceAndDirection;
        if (ad.RelativeKnockback)
        {
            force = Mathf.Abs(force) * (ad.Source ? Mathf.Sign(transform.position.x - ad.Source.transform.position.x) : -Forward);
        }
        float weight = ad.StruckWeight > 0 ? ad.StruckWeight : 1;
        if (force != 0)
        {
            HMomentum = force * (ad.blocked ? 0.5f : 1.5f) / weight;
            if (!LockFacing && !ad.blocked)
            {
                FaceRight = force < 0;
            }
        }
        if (ad.VerticalForce != 0 && !ad.blocked)
        {
            VMomentum = ad.VerticalForce / weight;
        }
    }

    public void ForceGrounded(bool grounded)
    {
        Grounded = grounded;
    }

    public void AddPush()
    {
        if (!BodyPush)
        {
            BodyPush = BodyPush.Create(this);
        }
    }

    public void RemovePush()
    {
        if (BodyPush)
        {
            Destroy(BodyPush.gameObject);
        }
        BodyPush = null;
    }
}
