/*
 * A coin that launches with random momentum, slows while grounded, and on any trigger entry
 * destroys itself and adds one to MoneyCounter.Held.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Coin : Mobile
{
    private void Start()
    {
        // The scale lies between 0.8 and 1.2. It multiplies a horizontal speed between -0.7 and
        // 0.7 and divides the upward launch of 5, e.g. 0.8 gives 6.25 up.
        float momentumscale = Random.value * 0.4f + 0.8f;
        HMomentum = (0.7f - Random.value *1.4f)*momentumscale;
        VMomentum = 5f/momentumscale;
        base.Start();
    }

    void FixedUpdate()
    {
        base.FixedUpdate();
        if (Grounded)
        {
            // Loses 5% of horizontal speed per grounded physics step.
            HMomentum *= 0.95f;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Destroy(gameObject);
        MoneyCounter.Held++;
    }
}
