/*
 * While the controller is flinching, a hit about to land is cancelled if passive and otherwise
 * deals half damage. The handler is attached to Health.BeforeStruck in Start.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
public class PlayerOnStruckInvulnerable : MonoBehaviour
{
    PlatformingController pc;
    bool Resisting => pc.Flinching;
    void Start()
    {
        GetComponent<Health>().BeforeStruck += BeforeStruck;
        pc = GetComponent<PlatformingController>();
    }

    void BeforeStruck(AttackData ad)
    {
        if(Resisting)
        {
            if(ad.passive)
            {
                ad.ignore = true;
                return;
            }
            ad.Damage /= 2;
        }
    }
}
