/*
 * Flies horizontally toward the side the player was on at spawn, bobbing about its starting height
 * along a clipped sine wave. A hit freezes its movement and passive hitbox for a flinch time. A
 * lethal hit disables the component and destroys the object after half a second. It is also
 * destroyed once it has lived over three seconds and is off camera.
 */
using UnityEngine;

public class MedusaHead : MonoBehaviour
{
    public float Speed;
    public float Wobble;
    float sinOffset;
    int Forward;
    float plane;
    PassiveHitbox phb;
    PlatformingController Player;
    float lifetime;
    void Start()
    {
        Player = FindObjectOfType<PlatformingController>();
        // Direction is fixed once. Heading right rotates the object 180° about Y to mirror it.
        Forward = (Player.transform.position.x < transform.position.x) ? -1 : 1;
        if (Forward == 1)
        {
            transform.localEulerAngles = new Vector3(0, 180);
        }

        GetComponent<Health>().OnStruck += OnStruck;
        plane = transform.position.y;
        phb = GetComponentInChildren<PassiveHitbox>();

        // A random phase keeps heads spawned together from bobbing in step.
        sinOffset = Random.value * Mathf.PI * 2;
    }

    float flinch;

    void OnStruck(AttackData ad)
    {

        phb.Deactivate();
        if (ad.Struck.HPLeft == 0)
        {
            Destroy(gameObject, 0.5f);
            this.enabled = false;
            flinch = 1;
        }
        else
        {
            // 30 stun frames give 30/60 + 0.4 = 0.9 seconds of flinch.
            flinch = (float)ad.StunFrames / 60 + 0.4f;
        }
    }

    void FixedUpdate()
    {
       
        if (flinch > 0)
        {
            flinch -= Time.fixedDeltaTime;
            if (flinch <= 0)
            {
                phb.Activate();
            }
        }
        else
        {
            lifetime += Time.fixedDeltaTime;
            // The clamp flattens the sine peaks, so the height stays within ±0.5 × Wobble of the
            // starting plane.
            transform.position = new Vector3(transform.position.x+Forward*Speed*Time.fixedDeltaTime, plane + Mathf.Clamp(Mathf.Sin(sinOffset + lifetime * Speed * 1.5f), -0.5f, 0.5f) * Wobble);
        }
        
        // Lifetime does not advance while flinching, so flinch time does not count toward the
        // three seconds.
        if(lifetime > 3 && !UsefulShit.OnCamera(transform, 1))
        {
            Destroy(gameObject);
        }
    }
}
