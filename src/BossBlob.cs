/*
 * Runs a boss that chooses one action each time its main cooldown runs out: a shockwave charge,
 * shuffling, projectile volleys, tentacle strikes or a flailing special move. FixedUpdate counts
 * down three frame counters, and the coroutines keep resetting cooldown while they run so that no
 * second action starts. Aggro scales speeds, volley size and delays, and it rises once health
 * falls below half.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;

public class BossBlob : MobileEnemy
{
    public Animator TopTentacle;
    public Animator BottomTentacle;
    public Projectile ProjectilePrefab;
    public Transform ProjectileSpawnAnchor;
    public PassiveHitbox Flailing;
    public GameObject SpikePrefab;
    /// <summary>
    /// Frame counters, each lowered by one every physics step while the boss is not knocked out.
    /// </summary>
    int cooldown = 60;
    int specialCooldown = 300;
    bool Unflinchable;
    int chargeCooldown;
    /// <summary>
    /// Aggro is 0.75 at or above half health and 1 below it.
    /// </summary>
    private float Aggro => Health.HPPercent < 0.5f ? 1 : 0.75f;
    
    void FixedUpdate()
    {
        // A knockout stops the counters and the base movement step.
        if (KO) return;
        cooldown--;
        specialCooldown--;
        chargeCooldown--;
        if (cooldown < 1)
        {
            // Off camera the boss stands still and checks again in 60 steps.
            if (!UsefulShit.OnCamera(transform)) {
                HMomentum = 0;
                cooldown = 60;
                return;
            }
            LookAtPlayer = true;
            // The branches are tried in order. StartCoroutine runs ShockWave up to its first
            // yield, so ShockWave sets cooldown to 250 within this step.
            if (Difficulty.Value == (int)DifficultyLevel.Hard && UnityEngine.Random.value < 0.5f && Health.HPPercent < 0.8f && chargeCooldown < 0)
                StartCoroutine(ShockWave());
            else if (UnityEngine.Random.value < DeltaX * 0.15f)
            {
                Shuffle();
                StartCoroutine(SpawnProjectiles());
                cooldown = 90 + UnityEngine.Random.Range(0, 30);
            }
            else if (player.transform.position.y < transform.position.y && Aggro > 0.9f && specialCooldown < 1 && DeltaX < 3)
                StartCoroutine(SpecialMove());
            else if (player.transform.position.y < transform.position.y && UnityEngine.Random.value < 0.5f)
            {
                HMomentum = 0;
                var tentacle = UnityEngine.Random.value < 0.5f ? TopTentacle : BottomTentacle;
                tentacle.SetFloat("Speed", Aggro);
                tentacle.SetTrigger("Strike");
                // For example, at Aggro 0.75 the cooldown is (120 to 149) / 0.75, so 160 to 199
                // steps.
                cooldown = Mathf.RoundToInt((120 + UnityEngine.Random.Range(0, 30)) / Aggro);
            }
            else if (player.transform.position.y > transform.position.y)
            {
                StartCoroutine(SpawnProjectiles());
                cooldown = 90 + UnityEngine.Random.Range(0, 30);
            }
            else
            {
                Shuffle();
                cooldown = 15 + UnityEngine.Random.Range(0, 30);
            }
        }
        base.FixedUpdate();
    }

    void Shuffle()
    {
        // Shuffling tries to keep DeltaX between 2 and 6. It advances when far and backs off when
        // close.
        if (DeltaX > 6)
        {
            HMomentum = Forward * Aggro;
            return;
        }

        if (DeltaX < 2)
        {
            HMomentum = Forward * Aggro * -1;
            return;
        }

        // Without a distance rule it reverses its current drift; a momentum within 0.1 of zero
        // falls through to the random pick.
        if (HMomentum > 0.1f)
        {
            HMomentum = Aggro * -1;
            return;
        }

        if (HMomentum < -0.1f)
        {
            HMomentum = Aggro;
            return;
        }
        
        HMomentum = Aggro * (UnityEngine.Random.value < 0.5f ? 1 : -1);
    }

    IEnumerator SpawnProjectiles()
    {
        // For example, at Aggro 1 with Difficulty.Value 1 the boss fires three shots.
        int projectiles = Aggro < 0.9f ? 1 : 2;
        projectiles += Difficulty.Value;
        for (int i = 0; i < projectiles; i++)
        {
            var projectile = Instantiate(ProjectilePrefab);
            projectile.transform.position = ProjectileSpawnAnchor.position;
            projectile.transform.SetForward(Forward);
            // The speed factor grows with distance. For example, at distance 5 with a random roll
            // of 0 it is 0.23 + 0.6 = 0.83, and it stays within 0.5 to 1.1.
            projectile.Direction *= UnityEngine.Mathf.Clamp(0.23f + UnityEngine.Random.value * 0.28f + UnityEngine.Mathf.Clamp01(DistanceToPlayer * 0.2f) * 0.6f, 0.5f, 1.1f);
            // At Aggro 0.75 the shots are about 0.51 s apart.
            yield return new WaitForSeconds(0.38f / Aggro);
        }
    }

    IEnumerator SpecialMove()
    {
        // cooldown is set again before each wait so that FixedUpdate doesn't start another action
        // while the sequence runs.
        cooldown = 60;
        
        Animator.SetBool("Flailing", true);
        Flailing.Activate();
        
        yield return new WaitForSeconds(0.3f);

        HMomentum = 0;
        TopTentacle.SetFloat("Speed", 0.7f);
        BottomTentacle.SetFloat("Speed", 0.7f);

        // fatigue grows by 0.1 after each strike, which lengthens the later waits and the final
        // tired rest.
        float fatigue = 0.6f;
        
        if (UnityEngine.Random.value < 0.5f)
        {
            BottomTentacle.SetTrigger("Strike");
            cooldown = 60;
            yield return new WaitForSeconds(fatigue);
            fatigue += 0.1f;
            BottomTentacle.SetFloat("Speed", 1);
        }
        TopTentacle.SetTrigger("Strike");


        cooldown = 60;
        yield return new WaitForSeconds(fatigue);
        fatigue += 0.1f;
        
        BottomTentacle.SetTrigger("Strike");
        
        cooldown = 60;
        yield return new WaitForSeconds(fatigue);
        fatigue += 0.1f;

        if (UnityEngine.Random.value < 0.5f)
        {
            TopTentacle.SetFloat("Speed", 1);
            TopTentacle.SetTrigger("Strike");

            cooldown = 60;
            yield return new WaitForSeconds(fatigue);
            fatigue += 0.1f;
        }

        cooldown = 500;
        // Yielding the IEnumerator makes Unity run the volley as a nested coroutine and wait until
        // it finishes.
        yield return SpawnProjectiles();
        
        HMomentum = 0;
        Animator.SetBool("Flailing", false);
        Flailing.Deactivate();
        Animator.SetBool("Tired", true);
        yield return new WaitForSeconds(1.25f + fatigue);
        Animator.SetBool("Tired", false);
        cooldown = 15 + UnityEngine.Random.Range(0, 30);
        specialCooldown = 500;
    }

    IEnumerator ShockWave()
    {
        // Unflinchable stops OnStruck from playing the flinch during the charge.
        Unflinchable = true;
        LookAtPlayer = true;
        Animator.SetTrigger("SlamWindup");
        TopTentacle.SetBool("Folded", true);
        HMomentum = 0;

        cooldown = 250;
        
        // The windup is shortest when the player is far away.
        if (DeltaX > 3)
            yield return new WaitForSeconds(0.4f);
        else if (Aggro > 0.9f)
            yield return new WaitForSeconds(0.9f);
        else
            yield return new WaitForSeconds(0.7f);

        Animator.SetTrigger("Slam");

        yield return new WaitForSeconds(0.15f);

        var prev = transform.position.x;
        float distance = 1;
        BodyPush.gameObject.SetActive(false);
        // The charge goes on while the boss moves more than 0.25 in each 0.2 s, so it ends when
        // the boss is stopped. A spike is dropped on every pass.
        while (distance > 0.25f)
        {
            cooldown = 60;
            // Charge speed is 1 + 1.25 × Difficulty.Value in the facing direction.
            HMomentum = Forward * (1 + Difficulty.Value * 1.25f);
            SpawnSpike();
            yield return new WaitForSeconds(0.2f);
            distance = Mathf.Abs(transform.position.x - prev);
            prev = transform.position.x;
        }
        BodyPush.gameObject.SetActive(true);
        
        Animator.SetTrigger("Exit");
        TopTentacle.SetBool("Folded", false);
        HMomentum = 0;
        Unflinchable = false;

        cooldown = 90 + UnityEngine.Random.Range(0, 30);
        chargeCooldown = 300 + UnityEngine.Random.Range(0, 150); 
    }
    
    void SpawnSpike()
    {
        // The spike appears radius below the boss's centre.
        Vector3 pos = transform.position - new Vector3(0, radius);
        var spike = Instantiate(SpikePrefab, pos, Quaternion.identity);
        spike.transform.SetForward(Forward);
        // The spike stops hurting after 0.4 s and disappears after 1 s.
        Destroy(spike.GetComponent<PassiveHitbox>(), 0.4f);
        Destroy(spike, 1);
    }

    protected override void OnStruck(AttackData ad)
    {
        // A knockout schedules removal one second later; while Unflinchable, hits still cause
        // damage but show no flinch.
        if (KO) Destroy(gameObject, 1);
        if (Unflinchable) return;
        Animator.SetTrigger("Flinch");
    }
}
