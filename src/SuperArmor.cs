/*
 * Hooks Health's BeforeStruck so that, while this component is enabled, each incoming attack is
 * marked as super armor and has its knockback force and stun frames cleared.
 */
using UnityEngine;

public class SuperArmor : MonoBehaviour
{
    void Start()
    {
        GetComponent<Health>().BeforeStruck += StruckHandler;
    }

    void StruckHandler(AttackData ad)
    {
        if (enabled)
        {
            Debug.Log("Super Armor!");
            ad.SuperArmor = true;
            ad.ForceAndDirection = 0;
            ad.StunFrames = 0;
        }
    }
}
