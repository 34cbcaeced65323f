/*
 * Breakable Mobile that reacts to Health's OnStruck. Each hit updates the animator's Damage value
 * and throws debris scaled by damage. At most once, when health falls to 55% or less, it spawns
 * coins and an item. At zero health it destroys itself; otherwise it flinches. On the ground,
 * horizontal momentum decays each physics step, slowly on slippery ground.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
public class Smashable : Mobile
{
    public Projectile[] Gibs;
    public GameObject Coins;
    public GameObject Drop;
    bool dropped;

    // Start is called before the first frame update
    void Start()
    {
        base.Start();
        Health.OnStruck += Hurt;
    }

    void FixedUpdate()
    {
        base.FixedUpdate();

        if (Grounded && SlipperyGround) // Slippery
        {
            // Slippery ground keeps 95% of momentum per step, normal ground 50%.
            HMomentum *= 0.95f;
        }
        else if (Grounded) // Grounded
        {
            HMomentum *= 0.5f;
        }
    }

    void Hurt(AttackData data)
    {
        GetComponent<Animator>().SetFloat("Damage", 1-data.Struck.HPPercent);
        // The gib count grows with damage: the counter starts at -25 and rises by a random 50 to
        // 89 each time, so damage 0 gives one gib and damage 100 gives two or three.
        for (int damage = -25; damage < data.Damage; damage += Random.Range(50, 90))
        {
            Gib(data.ForceAndDirection);
        }
        // dropped makes the coin and item drop happen once, at the first hit that leaves 55%
        // health or less, even when that hit also destroys it.
        if (!dropped && data.Struck.HPPercent <= 0.55f)
        {
            if (Coins)
                for (int i = 0; i < 10; i++) Instantiate(Coins, transform.position, Quaternion.identity);
            if (Drop)
                Instantiate(Drop, transform.position, Quaternion.identity);
            dropped = true;
        }
        if (data.Struck.HPLeft <= 0)
        {
            Gib(data.ForceAndDirection);
            Gib(data.ForceAndDirection);
            Gib(data.ForceAndDirection);
            Destroy(gameObject);
        }
        else ApplyFlinch(data);
    }

    void Gib(int directionAndForce)
    {
        var gib = Instantiate(Gibs[Random.Range(0, Gibs.Length)]);
        var offset = Random.value * 0.5f;
        gib.transform.position = transform.position + new Vector3(0, offset * 0.3f);
        var force = Mathf.Abs(directionAndForce);
        // Gib speed is x = 2 + |force| - 2*offset and y = 5.5 + |force| + 2*offset, scaled by 0.8
        // to 1.2; force 3 with offset 0.25 gives (4.5, 9) before scaling.
        gib.Direction = new Vector2(2 + force - offset * 2, 5.5f + force + offset * 2) * Random.Range(0.8f, 1.2f);
        gib.transform.SetForward(-directionAndForce);
    }
}
