/*
 * Runs a delegate state machine in which the current S_ method runs once per physics step, counted
 * by stateDuration. Idle chooses between a strike, a projectile toss and turning to the player.
 * Any hit outside KO and counterattack forces a block. After 45 blocking steps comes a
 * counterattack that strikes on step 35. Once KO is set, further hits are ignored, the collider
 * turns off and the object is destroyed after one second.
 */
using UnityEngine;
public class Otyugh : MobileEnemy
{

  
    System.Action State;
  
    int stateDuration;
    public Collider2D StrikeHitbox, CounterHitbox;
    public Projectile Projectile;
    public GameObject ProjetileSpawnPoint;
    new protected void FixedUpdate()
    {
        if (State == null)
        {
            EnterState(S_Idle);
        }

        stateDuration++;
        State();

        base.FixedUpdate();
    }

    protected override void OnStruck(AttackData ad)
    {
        // In KO, no further hit has any effect.
        if (State == S_KO)
        {
            return;
        }

        // Re-hits during a block do not re-enter it, so its 45-step timer is not restarted. The
        // block animation still replays for every hit except during the counterattack.
        if(State != S_SuperArmor && State != S_Block)
        {
            EnterState(S_Block);
        }
        if(State != S_SuperArmor)
        {
            Animator.SetTrigger("Block");
        }

        // The enemy turns toward the attacker only for hits that carry knockback.
        if(ad.Source && ad.ForceAndDirection != 0)
        {
            FaceRight = ad.Source.transform.position.x > this.transform.position.x;
        }
        ApplyFlinch(ad);
        VMomentum = 0;
        

        if (KO)
        {
            Destroy(gameObject, 1);
            Animator.Play("KO");
            Animator.ResetTrigger("Block");
            EnterState(S_KO);
            GetComponent<Collider2D>().enabled = false;
            // Pushed two units of momentum backward, opposite its facing.
            HMomentum -= Forward * 2;
        }

    }

    /// <summary>
    /// Only the three attack states turn the enemy toward the player and fire an animation trigger.
    /// Momentum is left as it was.
    /// </summary>
    void EnterState(System.Action state)
    {
        stateDuration = 0;
        if(state == S_Attack)
        {
            Animator.SetTrigger("Strike");
            this.LookAtPlayer = true;
        }
        if (state == S_SuperArmor)
        {
            Animator.SetTrigger("Counter");
            this.LookAtPlayer = true;
        }
        if (state == S_Toss)
        {
            Animator.SetTrigger("Toss");
            this.LookAtPlayer = true;
        }

        State = state;
    }

    void S_KO()
    {
        if (Grounded)
        {
            // The KO slide loses 10% per step, but only on the ground.
            HMomentum *= 0.9f;
        }
    }
    void S_Idle()
    {
        // On easy, the enemy waits 20 steps after entering idle before it acts.
        if(Difficulty.Value == (int)DifficultyLevel.Easy && stateDuration < 20)
        {
            return;
        }
        if (!UsefulShit.OnCamera(transform, -0.5f))
        {
            return;
        }
        // Steps where the count modulo 12 is 5 also have a count modulo 6 of 5, so the 50% toss is
        // considered only when the strike check fails on those steps (5, 17, 29, …). Steps 1, 31,
        // 61, … only turn the enemy to the player.
        if(stateDuration%6 == 5 &&  DeltaY < 0.6f && InterceptDistance(0.4f) < 1 + UnityEngine.Random.value)
        {
            EnterState(S_Attack);
        }
        else if(stateDuration % 12 == 5 && Random.value < 0.5f)
        {
            EnterState(S_Toss);
        }
        else if(stateDuration%30 == 1)
        {
            FaceRight = DirectionToPlayer > 0;
        }
    }

    void S_Attack()
    {
        if(stateDuration == 25)
        {
            this.Strike(StrikeHitbox, new AttackData()
            {
                Damage = 3,
                ForceAndDirection = 3 * Forward,
                Source = this.gameObject,
                StunFrames = 30
            });
        }

        if(stateDuration > 45)
        {
            EnterState(S_Idle);
        }
    }

    void S_SuperArmor()
    {
        if(stateDuration==35)
        {
            this.Strike(StrikeHitbox, new AttackData()
            {
                Damage = 3,
                ForceAndDirection = 3 * Forward,
                Source = this.gameObject,
                StunFrames = 30
            });
        }

        if(stateDuration > 45)
        {
            EnterState(S_Idle);
        }
        // Heavy damping keeps the counterattack nearly stationary.
        HMomentum *= 0.2f;
    }

    void S_Block()
    {
        if(stateDuration > 45)
        {
            EnterState(S_SuperArmor);
        }

        HMomentum *= 0.6f;
    }

    void S_Toss()
    {
        if(stateDuration == 20)
        {
            // The random argument is in 0–2, clamped at 1.4. The result is then kept between
            // DeltaX capped at 1.5 and 6.5. For example, with DeltaX 3, a result of 8 becomes 6.5.
            float interceptDx = InterceptDistance(Mathf.Clamp(Random.value * 2, 0, 1.4f));
            float lowerBound = DeltaX;
            
            if(lowerBound > 1.5f)
            {
                lowerBound = 1.5f;
            }
            interceptDx = Mathf.Clamp(interceptDx, lowerBound, 6.5f);
            
            var proj = Instantiate(Projectile);
            var dy = player.transform.position.y - this.transform.position.y;
            // With interceptDx 6.5, DeltaX 3 and dy 0, the horizontal component is −5.2 ± 0.5 and
            // the vertical component is between 4.3 and 5.8.
            proj.Direction = new Vector2(-interceptDx * 0.8f+UnityEngine.Random.value-0.5f, DeltaX * 0.1f + dy+ 4+UnityEngine.Random.value*1.5f);
            proj.transform.position = ProjetileSpawnPoint.transform.position;
            proj.transform.SetForward(UsefulShit.Forward(transform));
        }
        if(stateDuration == 40)
        {
            EnterState(S_Idle);
        }
    }
}
