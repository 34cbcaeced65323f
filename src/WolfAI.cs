/*
 * Drives a wolf through sleep, patrol, transition, attack and dead states, where each state
 * enables one set of components and disables the rest. Start picks attack if angry, otherwise
 * sleep if sleep is set, otherwise patrol. Spotting the player while patrolling, or losing sight
 * while attacking, runs OnSpotCoroutine. That coroutine waits in transition, then attacks if the
 * Sentry can see the player and patrols otherwise. Waking up, or being hit by the player outside
 * attack, goes straight to attack, and a knocked-out Mobile forces dead in every SetState call.
 */
using System.Collections;
using UnityEngine;

public class WolfAI : MonoBehaviour
{
    private enum State { transition, sleep, patrol, attack, dead }
    State CurrentState { get; set; }

    public bool sleep;
    public bool angry;

    MobileEnemy mobile;
    Sentry sentry;
    float LastSeen;
    Mobile player;

    /// <summary>
    /// Sight is lost 3 seconds after the last sighting, or after the attack began.
    /// </summary>
    bool LostSight => LastSeen + 3 < Time.timeSinceLevelLoad;
    Vector2 PlayerPosition => player.transform.position;

    private void Start()
    {
        sentry = GetComponent<Sentry>();
        sentry.OnSpot += OnSpotHandler;
        mobile = GetComponent<MobileEnemy>();
        GetComponent<Health>().OnStruck += OnStruckHandler;
        player = FindObjectOfType<PlatformingController>();
        GetComponent<SleepyWolf>().OnWakeUp += OnWakeupHandler;

        if (angry)
        {
            SetState(State.attack);
        }
        else if (sleep)
        {
            SetState(State.sleep);
        }
        else
        {
            SetState(State.patrol);
        }
    }

    private void Update()
    {
        switch (CurrentState)
        {
            case State.attack:

                // A sighting counts only when the wolf is on camera with a margin of 3 and the
                // Sentry has line of sight.
                if (UsefulShit.OnCamera(transform, 3) && sentry.CanSee(PlayerPosition))
                {
                    LastSeen = Time.timeSinceLevelLoad;
                }
                if (LostSight)
                {
                    Debug.Log("Go home!");
                    // The coroutine sets State.transition at once, so the next Update no longer
                    // enters this case and the coroutine is not started again each frame.
                    StartCoroutine(OnSpotCoroutine());
                    return;
                }
                break;
            case State.dead:

                if (mobile.Grounded)
                {
                    mobile.HMomentum *= 0.8f;
                }
                break;
        }

    }

    void SetState(State state)
    {
        // Whatever was requested, a knocked-out mobile always lands in dead.
        if (mobile.KO)
        {
            state = State.dead;
        }
        CurrentState = state;
        Debug.Log($"Enter state: {state}");

        switch (state)
        {
            case State.transition:
                SetState();
                break;
            case State.patrol:
                SetState(sentry: true, patrol: true);
                break;
            case State.sleep:
                SetState(sleep: true);
                break;
            case State.attack:
                // Resetting LastSeen gives a three-second grace period before LostSight can
                // trigger, even if the player is never seen.
                LastSeen = Time.timeSinceLevelLoad;
                SetState(chase: true, movePicker: true);
                break;
            case State.dead:
                SetState();
                break;
        }
    }

    /// <summary>
    /// Each of the five components is set, and any flag left out defaults to false, so the wolf
    /// must have all five.
    /// </summary>
    void SetState(bool sentry = false, bool patrol = false, bool movePicker = false, bool sleep = false, bool chase = false)
    {
        GetComponent<Sentry>().enabled = sentry;
        GetComponent<Patrol>().enabled = patrol;
        GetComponent<EnemyMovePicker>().enabled = movePicker;
        GetComponent<SleepyWolf>().enabled = sleep;
        GetComponent<Chase>().enabled = chase;
    }

    private void OnStruckHandler(AttackData ad)
    {
        if (mobile.KO)
        {
            SetState(State.dead);
        }
        else if (CurrentState != State.attack && ad.Source == player.gameObject)
        {
            mobile.LookAtPlayer = true;
            // Cancels any pending OnSpotCoroutine so it cannot later switch the wolf back to
            // patrol.
            StopAllCoroutines();
            SetState(State.attack);
        }
    }

    private void OnSpotHandler()
    {
        // Spots during transition or attack are ignored, so only one spot coroutine starts from
        // patrol at a time.
        if (CurrentState == State.patrol)
        {
            mobile.LookAtPlayer = true;
            StartCoroutine(OnSpotCoroutine());
        }
    }

    void OnWakeupHandler()
    {
        SetState(State.attack);
    }

    IEnumerator OnSpotCoroutine()
    {
        SetState(State.transition);
        mobile.HMomentum = 0;
        GetComponent<Animator>().SetTrigger("Spot");
        // The pause before re-checking sight is 0.8 seconds on Easy and 0.4 seconds otherwise.
        yield return new WaitForSeconds(Difficulty.Value == (int)DifficultyLevel.Easy ? 0.8f : 0.4f);
        if (GetComponent<Sentry>().CanSee(PlayerPosition))
        {
            GetComponent<Animator>().SetTrigger("Alert");
            yield return new WaitForSeconds(0.25f);
            SetState(State.attack);
        }
        else
        {
            SetState(State.patrol);
        }
    }
}
