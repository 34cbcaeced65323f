/*
 * Updates an enemy's Animator parameters each frame from its Mobile and EnemyMovePicker, but only
 * for parameter names listed in triggers. It also plays KO or Flinch from Health hits and reacts
 * to attack-pattern start and landing-cancel events. DefaultExecutionOrder(150) runs it after
 * components with lower order values.
 */
using System.Collections.Generic;
using UnityEngine;

[DefaultExecutionOrder(150)]
public class EnemyAnimator : MonoBehaviour
{
    public List<string> states;
    public List<string> triggers;
    Animator Animator;
    Health health;
    Mobile mobile;
    EnemyMovePicker ai;

    bool track_speed = false;
    bool track_ground = false;
    bool track_flinch = false;
    bool track_swim = false;
    bool track_vertical = false;
    bool track_block = false;
    bool track_turn = false;
    bool track_relativeSpeed = false;
    bool lastFaceRight;

    void Start ()
    {
        var attacks = GetComponent<AttackPatternPlayer> ();
        attacks.OnStart += OnStart;
        attacks.OnLandCancel += endLag => OnLandCancel ();
        Animator = GetComponent<Animator> ();
        health = GetComponent<Health> ();
        health.OnStruck += OnHurt;
        mobile = GetComponent<Mobile> ();

        // Lookups happen once at Start, so later edits to triggers have no effect.
        track_speed = triggers.Contains("Speed");
        track_ground = triggers.Contains("Grounded");
        track_flinch = triggers.Contains("Flinching");
        track_swim = triggers.Contains("Swimming");
        track_vertical = triggers.Contains("VSpeed");
        track_block = triggers.Contains("Blocking");
        track_turn = triggers.Contains("Turn");
        track_relativeSpeed = triggers.Contains("Relative Speed");

        ai = GetComponent<EnemyMovePicker> ();

        lastFaceRight = mobile.FaceRight;
    }

    void OnHurt (AttackData ad)
    {
        // Running out of HP plays KO even when the hit was blocked.
        if (health.HPLeft <= 0)
        {
            Animator.Play ("KO");
        }
        else if (!ad.blocked && !ad.SuperArmor && !ad.NoKnockBack)
        {
            Animator.Play ("Flinch");
        }
    }
	
	void Update ()
    {
        if (track_ground)
        {
            Animator.SetBool("Grounded", mobile.Grounded);
        }

        if (track_flinch)
        {
            Animator.SetBool("Flinching", mobile.Flinching);
        }

        if (track_swim)
        {
            Animator.SetBool("Swimming", mobile.Swimming);
        }

        if (track_speed)
        {
            // Multiplying by Forward makes Speed positive when the enemy moves the way it faces.
            Animator.SetFloat("Speed", mobile.HMomentum * mobile.Forward);
        }

        if (track_vertical)
        {
            Animator.SetFloat("VSpeed", mobile.VMomentum);
        }

        if (track_block)
        {
            Animator.SetBool("Blocking", ai.Blocking);
        }

        if (track_turn)
        {
            // Turn is true for one frame after each change of facing.
            if (lastFaceRight != mobile.FaceRight)
            {
                lastFaceRight = !lastFaceRight;
                Animator.SetBool("Turn", true);
            }
            else
            {
                Animator.SetBool("Turn", false);
            }
        }
	}

    void OnStart ()
    {
        // Jump triggers still set when a new pattern starts are cleared so they can't fire during
        // it.
        Animator.ResetTrigger ("Jump");
        Animator.ResetTrigger ("JumpStartup");
    }

    void OnLandCancel ()
    {
        Animator.SetTrigger ("LandCancel");
    }
}
