/*
 * Switches an enemy between a passive and an active set of scripts. A Sentry spot, an AggroRadius
 * signal or a hit reported by Health makes it active. While it is active, every 60th physics step
 * checks whether the player has been lost, and enough misses in a row return it to passive. A
 * knocked-out Health turns any requested state into dead, which disables both sets. Grounded
 * momentum is damped whenever the set just enabled has no Chase script.
 */
using UnityEngine;

public class BasicAI : MonoBehaviour
{
    enum State { active, passive, dead }

    public MonoBehaviour[] ActiveScripts, PassiveScripts;

    State CurrentState { get; set; }
    Health health;
    MobileEnemy mobile;
    Sentry sentry;
    AggroRadius aggroRadius;
    AttackPatternPlayer apPlayer;

    private void Start()
    {
        sentry = GetComponent<Sentry>();
        if (sentry)
        {
            sentry.OnSpot += OnSpotHandler;
        }
        aggroRadius = GetComponent<AggroRadius>();
        if (aggroRadius)
        {
            aggroRadius.OnInRadius += OnSpotHandler;
        }
        health = GetComponent<Health>();
        // Health is used without a null check, unlike Sentry and AggroRadius, and SetState reads
        // health.KO, so the object must have a Health component.
        health.OnStruck += OnHurtHandler;
        mobile = GetComponent<MobileEnemy>();
        apPlayer = GetComponent<AttackPatternPlayer>();

        SetState(State.passive);
    }

    void OnSpotHandler()
    {
        SetState(State.active);
    }

    void OnHurtHandler(AttackData ad)
    {
        SetState(State.active);
    }

    private void FixedUpdate()
    {
        switch (CurrentState)
        {
            case State.active:
                // Checks happen at steps 30, 90, 150 and so on after activation, not every step.
                if (tick++ % 60 == 30)
                {
                    if (LostPlayer)
                    {
                        spotMissCount++;
                        // spotMissCount counts consecutive misses and is cleared by any success,
                        // so the enemy goes passive only on the third miss in a row, about 120
                        // steps after the first.
                        if (spotMissCount > 2)
                        {
                            SetState(State.passive);
                        }
                    }
                    else
                    {
                        spotMissCount = 0;
                    }
                }
                break;
        }

        // This runs in every state, including dead, and assumes AttackPatternPlayer and
        // MobileEnemy are present; momentum decays geometrically, for example 10 to 8 to 6.4.
        if (handleFriction && !apPlayer.Playing && mobile.Grounded)
        {
            mobile.HMomentum *= 0.8f;
        }
    }

    int tick = 0;
    int spotMissCount;
    bool handleFriction = false;

    private bool LostPlayer
    {
        get
        {
            if (sentry)
            {
                // The player counts as lost when more than 10 away horizontally or 4 vertically,
                // or, with a Sentry, when it has no line of sight.
                return mobile.DeltaX > 10 || mobile.DeltaY > 4 || !sentry.CanSee(mobile.player.transform.position);
            }
            else
            {
                return mobile.DeltaX > 10 || mobile.DeltaY > 4;
            }
        }
    }

    void SetState(State state)
    {
        // A killing blow that reaches OnHurtHandler therefore ends in dead rather than active.
        if (health.KO)
        {
            state = State.dead;
        }
        CurrentState = state;
        // This starts as true and is cleared only if an enabled script is a Chase, so in the dead
        // state, where nothing is enabled, friction always applies.
        handleFriction = true;

        switch (state)
        {
            case State.active:
                foreach (MonoBehaviour m in PassiveScripts)
                {
                    m.enabled = false;
                }
                foreach (MonoBehaviour m in ActiveScripts)
                {
                    m.enabled = true;
                    if (m is Chase)
                    {
                        handleFriction = false;
                    }
                }
                break;
            case State.passive:
                foreach (MonoBehaviour m in ActiveScripts)
                {
                    m.enabled = false;
                }
                foreach (MonoBehaviour m in PassiveScripts)
                {
                    m.enabled = true;
                    if (m is Chase)
                    {
                        handleFriction = false;
                    }
                }
                break;
            case State.dead:
                foreach (MonoBehaviour m in ActiveScripts)
                {
                    m.enabled = false;
                }
                foreach (MonoBehaviour m in PassiveScripts)
                {
                    m.enabled = false;
                }
                break;
        }
    }
}
