/*
 * Moves a group of EnemyMovePicker members together between idle, with Patrol and Sentry on, and
 * attacking, with Chase and the move picker on. A spot by any member's Sentry puts the whole group
 * into attacking. Update returns it to idle once the player is far from this object. Each accepted
 * switch starts a one-second lockout during which other requests are dropped. Every member needs
 * Sentry, Patrol, Chase, EnemyMovePicker and Health components.
 */
using System;
using System.Collections;
using UnityEngine;

public class Group : MonoBehaviour
{
    private enum State { idle, attacking }
    public EnemyMovePicker[] Members;

    State CurrentState { get; set; }
    /// <summary>
    /// Starting at -5 makes the lockout already expired, so the idle request from Start is
    /// accepted.
    /// </summary>
    float transitionLockoutEnds = -5f;

    Mobile player;

    bool CanTransition => transitionLockoutEnds < Time.timeSinceLevelLoad;

    private void Start()
    {
        foreach (var m in Members)
        {
            m.GetComponent<Sentry>().OnSpot += OnSpotHandler;
        }
        EnterState(State.idle);

        player = FindObjectOfType<PlatformingController>();
    }

    private void Update()
    {
        if (CurrentState == State.attacking)
        {
            // Squared distance is compared with 60, so the group goes idle when the player is more
            // than about 7.75 units away; at 8 units, 64 > 60.
            if (((Vector2)(player.transform.position - transform.position)).sqrMagnitude > 60)
            {
                EnterState(State.idle);
            }
        }
    }

    void OnSpotHandler()
    {
        EnterState(State.attacking);
    }

    IEnumerator SlowWakeUp(Chase member)
    {

        // A random delay of 0.1 to 0.75 seconds per member staggers when they start chasing.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.75f));
        member.enabled = true;
    }

    void EnterState(State state)
    {
        // Requests during the lockout are dropped rather than queued, so a spot within one second
        // of going idle has no effect.
        if (CanTransition)
        {
            CurrentState = state;
            switch (state)
            {
                case State.idle:
                    EnterState(patrol: true, sentry: true);
                    transitionLockoutEnds = Time.timeSinceLevelLoad + 1f;
                    break;
                case State.attacking:
                    EnterState(chase: true, movePicker: true);
                    transitionLockoutEnds = Time.timeSinceLevelLoad + 1f;
                    break;
            }
        }
    }

    /// <summary> Cleans up enemies before allowing for Sentry, Patrol, Chase, and movePicker to update. </summary>
    /// <param name="patrol"> Patrol script of a given enemy. </param>
    /// <param name="sentry"> Sentry script of a given enemy. </param>
    /// <param name="chase"> Chase script of a given enemy. </param>
    /// <param name="movePicker"> movePicker script of a given enemy. </param>
    void EnterState(bool patrol = false, bool sentry = false, bool chase = false, bool movePicker = false)
    {
        foreach (EnemyMovePicker m in Members)
        {
            // Knocked-out members have all four scripts disabled whatever state is requested.
            if (m.GetComponent<Health>().KO == true)
            {
                m.GetComponent<Patrol>().enabled = false;
                m.GetComponent<Sentry>().enabled = false;
                m.GetComponent<Chase>().enabled = false;
                m.GetComponent<EnemyMovePicker>().enabled = false;
            }
            else
            {
                m.GetComponent<Patrol>().enabled = patrol;
                m.GetComponent<Sentry>().enabled = sentry;
                if (chase)
                {
                    // The one-second lockout outlasts the longest 0.75-second delay, so a return
                    // to idle cannot run before this coroutine enables Chase.
                    StartCoroutine(SlowWakeUp(m.GetComponent<Chase>()));
                }
                else
                {
                    m.GetComponent<Chase>().enabled = chase;
                }
                m.GetComponent<EnemyMovePicker>().enabled = movePicker;
            }
        }
    }
}
