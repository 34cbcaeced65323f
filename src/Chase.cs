/*
 * Each physics step, moves an enemy toward the player unless an attack pattern is playing or the
 * enemy is flinching. A knocked-out enemy slides to a stop. Beyond desiredDistance it accelerates
 * and may start the jump pattern at ledges or walls; nearer than that it slows by traction.
 */
using UnityEngine;
using UnityEngine.Events;

public class Chase : MonoBehaviour
{
    public float accel = 0.5f;
    public float desiredDistance = 0.5f;
    public float speed = 4;
    public float traction = 0.8f;
    public AttackPattern jump = null;

    Mobile Player => mobile.player;
    AttackPatternPlayer animationPlayer;

    MobileEnemy mobile;

    public float TargetSpeed { get; private set; }

    void Start()
    {
        this.mobile = GetComponent<MobileEnemy>();
        animationPlayer = GetComponent<AttackPatternPlayer>();
        if (mobile.push) mobile.AddPush();
    }

    /// <summary>
    /// Unity calls OnEnable before Start on the first enable, when mobile is still unset, so Start
    /// adds the push that first time.
    /// </summary>
    void OnEnable()
    {
        if (mobile && mobile.push) mobile.AddPush();
    }

    void FixedUpdate()
    {
        if (animationPlayer.Playing || mobile.Flinching) return;
        if (mobile.KO)
        {
            if (mobile.Grounded)
            {
                mobile.HMomentum *= 0.8f;
            }

            return;
        }

        if (mobile.DeltaX > desiredDistance)
        {
            if (jump)
            {
                // The enemy jumps when it is at a ledge and the player is higher, or when a wall
                // blocks its way toward the player.
                if (mobile.OnEdge && Player.transform.position.y > transform.position.y)
                {
                    animationPlayer.StartAnimation(jump);
                }
                else if (mobile.TouchingWall && mobile.DirectionToPlayer == mobile.TouchingWallDirection)
                {
                    animationPlayer.StartAnimation(jump);
                }
            }

            Accelerate();
        }
        else
        {
            Break();
        }
    }

    void Accelerate()
    {
        float dir = mobile.DirectionToPlayer;
        TargetSpeed = dir * speed;
        // Speed changes by at most accel each step. For example, a momentum of 1 with a target of
        // 4 and accel 0.5 becomes 1.5.
        mobile.HMomentum = Mathf.Clamp(TargetSpeed, mobile.HMomentum - accel, mobile.HMomentum + accel);

        // When the enemy turns toward the player, traction also damps its momentum.
        if (dir != mobile.Forward)
        {
            mobile.HMomentum *= traction;
            mobile.LookAtPlayer = true;
        }
    }

    void Break()
    {
        if (mobile.Grounded)
        {
            mobile.HMomentum *= traction;
            // Small leftover speeds are snapped to zero.
            if (Mathf.Abs(mobile.HMomentum) < 0.1f) mobile.HMomentum = 0;
        }
    }
}
