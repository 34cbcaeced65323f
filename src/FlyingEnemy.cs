/*
 * Flies a zero-gravity enemy toward TargetDestination, changing each velocity axis by at most
 * acceleration per physics step and capping it by speed, climbSpeed and diveSpeed. A knockout
 * restores gravity so it falls, and a flinch makes it drift to a stop.
 */
using UnityEngine;

public class FlyingEnemy : MobileEnemy
{
    public float speed = 2;
    public float acceleration = 0.1f;
    public float climbSpeed = 0.5f;
    public float diveSpeed = 3;
    public Vector2 TargetDestination;

    void Start()
    {
        // Gravity is cleared before base.Start runs.
        Gravity = 0;
        base.Start();
    }

    protected override void OnStruck(AttackData ad)
    {
        // Gravity is set before base.OnStruck handles the hit.
        if (Health.KO)
            Gravity = 12;
        base.OnStruck(ad);
    }

    void FixedUpdate()
    {
        if (KO)
        {
            if (Grounded) HMomentum *= 0.8f;
        }
        else if (Flinching)
        {
            HMomentum *= 0.95f;
            VMomentum *= 0.95f;
        }
        else
        {
            float desiredY = VMomentum;
            // For example, with VMomentum 0, a target 2 units above and acceleration 0.1, the new
            // value is 0.1, and it is then capped at climbSpeed 0.5.
            desiredY = Mathf.Clamp(TargetDestination.y - transform.position.y, desiredY - acceleration, desiredY + acceleration);
            desiredY = Mathf.Clamp(desiredY, -diveSpeed, climbSpeed);

            float desiredX = HMomentum;
            desiredX = Mathf.Clamp(TargetDestination.x - transform.position.x, desiredX - acceleration, desiredX + acceleration);
            desiredX = Mathf.Clamp(desiredX, -speed, speed);

            VMomentum = desiredY;
            HMomentum = desiredX;
        }
        
        base.FixedUpdate();
    }
}
