/*
 * After a random delay of 0.2–0.7 seconds, checks every half second whether the player is touching
 * or visible ahead within range, and raises OnSpot when the sentry is on camera. The routine
 * restarts on each enable and stops on disable.
 */
using System;
using System.Collections;
using UnityEngine;
using Yarn.Unity;
using Random = UnityEngine.Random;

public class Sentry : MonoBehaviour
{

	public float visionRange = 6;
    Coroutine coroutine;
    
    public Transform head;

    public event Action OnSpot;

    LayerMask Solid { get; set; }

    Mobile Mobile { get; set; }

    void Start()
    {
        Solid = LayerMask.GetMask("Solid");
        Mobile = GetComponent<Mobile>();
        StartRoutine();
    }

    /// <summary>
    /// Stopping the earlier routine keeps OnEnable and Start, which both call this at first, from
    /// running two loops. The routine's initial delay means Mobile is set in Start before it is
    /// read.
    /// </summary>
    void StartRoutine()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        if (!head)
        {
            head = GetComponent<Transform>();
        }
        coroutine = StartCoroutine(Routine());
    }


    void OnEnable()
    {
        StartRoutine();
    }

    void OnDisable()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }

    IEnumerator Routine()
    {
        yield return new WaitForSeconds(Random.value*0.5f+0.2f);

        var player = FindObjectOfType<PlatformingController>();
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (Touching(player) || CanSeeAndInFront(player.transform.position))
            {
                if (UsefulShit.OnCamera(this.transform, 0))
                {
                    OnSpot?.Invoke();
                }
            }
        }
    }

    public bool Touching(Mobile other)
    {
        // Touching means the centres are within the sum of both radii plus 0.1. Squared lengths
        // are compared, so no square root is taken.
        var touchDistance = other.radius + Mobile.radius + 0.1f;
        return ((Vector2)(other.transform.position - this.transform.position)).sqrMagnitude < touchDistance * touchDistance;
    }


    public bool CanSee(Vector2 point)
    {
        // Any collider on the Solid layer between head and point blocks sight.
        return !Physics2D.Linecast(head.position, point, Solid);
    }

    public bool CanSeeAndInFront(Vector2 point)
    {
        var offset = point - (Vector2)head.position;
        // Mathf.Sign returns 1 for zero, so a point directly above or below counts as in front
        // when facing right.
        if (Mathf.Sign(offset.x) == Mobile.Forward)
        {
            var horizontal = Mathf.Abs(offset.x);
            var vertical = Mathf.Abs(offset.y);
            if (horizontal > visionRange)
            {
                return false;
            }
            // The point is seen if it is within 0.75 vertically or lies below 45°. For example, an
            // offset of (3, 2) passes and (1, 2) does not.
            if (vertical < 0.75 || horizontal > vertical)
            {
                if (CanSee(point))
                {
                    return true;
                }
            }

        }
        return false;
    }
}
