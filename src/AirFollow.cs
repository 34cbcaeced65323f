/*
 * Steers a FlyingEnemy by rewriting its TargetDestination every frame once awake: x is clamped
 * into a band beside the target, and y is the target's height plus yoffset plus a sine bob. Start
 * sets the destination to the enemy's own position and takes the PlatformingController as Target,
 * and Update reads both, so Update depends on Start having run first.
 */
using UnityEngine;

[RequireComponent(typeof(FlyingEnemy))]
public class AirFollow : MonoBehaviour
{
    private FlyingEnemy fly;

    public float MaxDistance = 4, MinDistance;
    public float yoffset = 1;
    bool sleeping = true;

    Vector2 TargetPos => Target.position;

    public Transform Target { get; set; }

    private void Start()
    {
        fly = GetComponent<FlyingEnemy>();
        fly.TargetDestination = transform.position;
        Target = FindObjectOfType<PlatformingController>().transform;
    }

    /// <summary> Stays asleep until the enemy is on screen and the player is not knocked out.
    /// Otherwise keeps the enemy's destination near the target. </summary>
    private void Update()
    {
        if (sleeping)
        {
            // Once this turns false, nothing in this class sets it back, so the enemy keeps
            // following even after it leaves the screen.
            sleeping = !UsefulShit.OnCamera(transform, -0.5f) || fly.player.KO;
            return;
        }

        if (MinDistance == 0)
        {
            // With MinDistance zero, x is only pulled back when it is more than MaxDistance from
            // the target; for example, with the target at x=10 and MaxDistance 4, a destination at
            // 17 becomes 14.
            fly.TargetDestination = new Vector2(Mathf.Clamp(fly.TargetDestination.x, TargetPos.x - MaxDistance, TargetPos.x + MaxDistance), TargetPos.y + yoffset + Mathf.Sin(Time.timeSinceLevelLoad) * 0.5f);
        }
        else
        {
            // The enemy stays on the side it is already on, kept between MinDistance and
            // MaxDistance away; for example, with MinDistance 2 and the target at 10, an enemy on
            // the left gets x clamped to [6, 8].
            if (transform.position.x < TargetPos.x)
            {
                fly.TargetDestination = new Vector2(Mathf.Clamp(fly.TargetDestination.x, TargetPos.x - MaxDistance, TargetPos.x - MinDistance), TargetPos.y + yoffset + Mathf.Sin(Time.timeSinceLevelLoad) * 0.5f);
            }
            else
            {
                fly.TargetDestination = new Vector2(Mathf.Clamp(fly.TargetDestination.x, TargetPos.x + MinDistance, TargetPos.x + MaxDistance), TargetPos.y + yoffset + Mathf.Sin(Time.timeSinceLevelLoad) * 0.5f);
            }
        }
    }
}
