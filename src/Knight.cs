/*
 * Runs an enemy as a state machine: the State delegate points at one S_ method, which is called
 * once per physics step before the base movement update. stateDuration counts the steps since the
 * last EnterState. In idle and shuffle, ConsiderAttack may switch to a sword toss or a melee
 * strike. A strike hits on step 40 and spawns a shockwave on step 45. A toss throws a reused sword
 * projectile upward and waits for it to fall back. A lethal hit switches to an empty dying state
 * and destroys the object half a second later.
 */
using UnityEngine;
public class Knight : MobileEnemy
{
    /// <summary>
    /// EnterState sets this to 0, and FixedUpdate increments it before calling the state, so the
    /// first step in a state sees 1.
    /// </summary>
    int stateDuration;
    public Collider2D StrikeHitbox;
    public Projectile SwordProjectile;
    public GameObject ShockwavePrefab;
    /// <summary>
    /// Only a hit that leaves no HP changes the state, and other hits leave the current state
    /// running.
    /// </summary>
    protected override void OnStruck(AttackData ad)
    {
        if (GetComponent<Health>().HPLeft <= 0)
        {
            Destroy(gameObject, 0.5f);
            
            EnterState(S_Dying);
        }
    }

    void S_Dying()
    {

    }

    void S_Idle()
    {
        // Checked every 10th step. ConsiderAttack switches state itself when it returns true, so
        // the knight shuffles only when no attack was chosen and a 20% roll passes.
        if(stateDuration%10== 0 && UsefulShit.OnCamera(this.transform, -1) && !ConsiderAttack() && Random.value < 0.2f)
        {
            EnterState(S_Shuffle);
        }
    }

    void S_Attack()
    {
        if(stateDuration==40)
        {
            this.Strike(StrikeHitbox, new AttackData()
            {
                Damage = 6,
                ForceAndDirection = Forward * 5,
                StunFrames = 30,
                Source = this.gameObject
            });
        }

        if(stateDuration == 45)
        {
            var sw = Instantiate(ShockwavePrefab);
            // The shockwave is placed one unit ahead at foot level (radius below centre) and faces
            // the same way.
            sw.transform.position = new Vector3(transform.position.x + Forward, transform.position.y - radius, 0);
            sw.transform.SetForward(this.Forward);
        }
        if(stateDuration > 60)
        {
            EnterState(S_Idle);
        }
    }

    void S_Toss()
    {
        if(stateDuration == 15)
        {
            // The sword is an existing object that is moved and reactivated rather than
            // instantiated. It is placed slightly above and ahead and launched straight up.
            SwordProjectile.transform.position = this.transform.position + new Vector3(0.2f, 0.4f);
            SwordProjectile.gameObject.SetActive(true);
            SwordProjectile.Direction = new Vector2(0, 7);
            SwordProjectile.transform.SetForward(Forward);
        }

        // Once the sword drops below the knight's centre, it is caught and hidden. The check below
        // then sees it inactive on the same step and returns the knight to idle.
        if(stateDuration > 20 && SwordProjectile.transform.position.y < this.transform.position.y)
        {
            Animator.SetTrigger("Grab");
            SwordProjectile.gameObject.SetActive(false);
        }
        if(stateDuration > 20 && !SwordProjectile.gameObject.activeSelf)
        {
            EnterState(S_Idle);
        }
    }

    void S_Shuffle()
    {
        // The empty branch is deliberate: a true result has already entered a new state, so
        // nothing else should run this step.
        if (stateDuration % 10 == 0 && ConsiderAttack())
        {

        }
        else
        {
            // The knight stops at a ledge, or after 30 steps with a 5% chance per step.
            if (OnEdge || (stateDuration > 30 && Random.value < 0.05f))
            {
                EnterState(S_Idle);
            }
            else
            {
                // Reasserted every step, because EnterState zeroes the momentum.
                HMomentum = this.Forward;
            }
        }
    }

 

    bool ConsiderAttack()
    {
        // A toss is considered only when the player is airborne or more than one unit above the
        // knight.
        if (!player.Grounded || player.transform.position.y>this.transform.position.y+1)
        {
            // InterceptDistance with a random argument of up to 0.4 is compared against a random
            // threshold between 0.2 and 1.2.
            if(InterceptDistance(0.4f * UnityEngine.Random.value) < 0.2f + UnityEngine.Random.value)
            {
                EnterState(S_Toss);
                return true;
            }
        }
        if(InterceptDistance(UnityEngine.Random.value*0.5f) < 1 && DeltaY < 1)
        {
            EnterState(S_Attack);
            return true;
        }
        // A melee fallback with a 10% chance per call when the player is within 4 horizontally and
        // 1 vertically.
        if(DeltaY < 1 && DeltaX < 4 && Random.value < 0.1f)
        {
            EnterState(S_Attack);
            return true;
        }

        return false;
    }

    System.Action State { get; set; }
    /// <summary>
    /// This hides the base FixedUpdate but still calls it last, so movement uses the momentum the
    /// state just set.
    /// </summary>
    new protected void FixedUpdate()
    {
        if(State == null )
        {
            EnterState(S_Idle);
        }

        stateDuration++;
        State();
        
        base.FixedUpdate();
    }

    /// <summary>
    /// Each state change turns the knight toward the player, stops its horizontal motion and
    /// restarts the step count. It then sets the animation: Shuffling stays true only while
    /// shuffling, and toss and attack use one-shot triggers.
    /// </summary>
    void EnterState(System.Action State)
    {
        //End current state
        LookAtPlayer = true;
        HMomentum = 0;
        stateDuration = 0;

        //Setting state and state specific animation params
        this.State = State;
        Animator.SetBool("Shuffling", State == S_Shuffle);
        if (State == S_Toss)
        {
            Animator.SetTrigger("Toss");
        }
        if (State == S_Attack)
        {
            Animator.SetTrigger("Attack");
        }
    }
}
