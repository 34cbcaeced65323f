/*
 * Walks a MobileEnemy between bounds given as offsets from home, pausing 70 steps at each end
 * before turning. Its coroutine starts on enable, stops on disable and advances once per physics
 * step. If x stays unchanged, it turns around when in bounds, jumps when near the camera, or
 * teleports home when off camera. After a KO it slides to a stop and disables itself.
 */
using System.Collections;
using UnityEngine;

public class Patrol : MonoBehaviour
{
    MobileEnemy mobile;

    /// <summary>
    /// A zero value counts as unset, so a home exactly at the origin is replaced by the start
    /// position.
    /// </summary>
    public Vector2 home { get; set; }
    public float leftBound, rightBound;
    public bool random;
    Coroutine patrolCoroutine;

    float lastX;
    int xMisses;

    /// <summary>
    /// Stuck means x was unchanged on at least two consecutive checks.
    /// </summary>
    bool IsStuck => xMisses > 1;
    bool InBounds => transform.position.x > leftBound && transform.position.x < rightBound;
    bool OutOfBounds => !InBounds;

    void Start()
    {
        if(home == Vector2.zero)
        {
            home = transform.position;
        }
        // Converted to world coordinates once. For example, home.x 10 with bounds −3 and 4 gives a
        // patrol range of 7 to 14.
        leftBound += home.x;
        rightBound += home.x;
        mobile = GetComponent<MobileEnemy>();
        mobile.RemovePush();
    }

    private void OnEnable()
    {
        // The first OnEnable runs before Start, so mobile can still be null here. This is why the
        // null check exists and why the routine waits one frame before using it.
        patrolCoroutine = StartCoroutine(PatrolRoutine());
        if (mobile)
        {
            mobile.RemovePush();
        }
    }

    private void OnDisable()
    {
        if (patrolCoroutine != null)
        {
            StopCoroutine(patrolCoroutine);
            patrolCoroutine = null;
        }
    }

    System.Collections.IEnumerator PatrolRoutine()
    {
        yield return null;

        if (random)
        {
            // A random facing and a start delay of up to 3 seconds desynchronise patrollers
            // spawned together.
            mobile.FaceRight = Random.value < 0.5f;
            yield return new WaitForSeconds(Random.Range(0f,3f));
        }


        while (true)
        {
            if (mobile.KO)
            {
                // This loop never exits by itself. Setting enabled to false triggers OnDisable,
                // which stops the coroutine. At a speed of 1, the 0.8 friction per step drops
                // below 0.1 after 11 steps.
                while (true)
                {
                    if (mobile.Grounded)
                    {
                        mobile.HMomentum *= 0.8f;
                    }

                    if (Mathf.Abs(mobile.HMomentum) < 0.1f)
                    {
                        mobile.HMomentum = 0;
                        enabled = false;
                    }

                    yield return new WaitForFixedUpdate();
                }
            }

            CheckStuck();
            if (IsStuck)
            {
                yield return Unstuck();
            }

            // The enemy turns only after passing the bound it is walking toward, so it cannot turn
            // back and forth on the spot.
            if (mobile.FaceRight ? transform.position.x > rightBound : transform.position.x < leftBound)
            {

                yield return Idle(70);
                mobile.FaceRight = !mobile.FaceRight;
                
            }

            var dx = Mathf.Abs(home.x - transform.position.x);
            if (dx > 6)
            {
                UsefulShit.OnCamera(transform, 2);
            }
            
            mobile.HMomentum = mobile.Forward;

            yield return new WaitForFixedUpdate();
        };
    }

    /// <summary>
    /// Waits frames + 1 physics steps, decaying momentum by 0.8 on each of the first frames steps.
    /// </summary>
    IEnumerator Idle(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return new WaitForFixedUpdate();
            mobile.HMomentum *= 0.8f;
        }
        yield return new WaitForFixedUpdate();
    }

    IEnumerator Unstuck()
    {
        // Being stuck while in bounds means an obstacle, so the enemy simply turns around.
        if (InBounds)
        {
            //turn around, not really stuck
            yield return Idle(60);
            mobile.FaceRight = !mobile.FaceRight;
        }
        else if(UsefulShit.OnCamera(transform, 1) || UsefulShit.OnCamera(home, 1))
        {
            var chase = GetComponent<Chase>();
            if (chase && chase.jump)
            {
                GetComponent<AttackPatternPlayer>().StartAnimation(chase.jump);
                // Waits for the jump animation to finish, converting its frame count at 60 per
                // second and adding 0.1 seconds.
                yield return new WaitForSeconds(chase.jump.FrameData.duration / 60f+0.1f);
            }
        }
        else
        {
            // Off camera and away from home, the enemy is moved home directly.
            transform.position = home;
        }
    }

    void CheckStuck()
    {
        // Exact comparison, so any movement at all resets the miss count.
        if(transform.position.x == lastX)
        {
            xMisses++;
        }
        else
        {
            xMisses = 0;
        }

        lastX = transform.position.x;
    }
}
