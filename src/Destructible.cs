using UnityEngine;

/// <summary> MonoBehaviour that destroys its game object when knocked out, optionally spawning a drop in its place. </summary>
[RequireComponent(typeof(Health))]
public class Destructible : MonoBehaviour
{
    public GameObject Drop;

    private void Start()
    {
        GetComponent<Health>().OnStruck += OnStruck;
    }

    /// <summary> Destroys gameobject when knocked out. Can also spawn one more object after it is destroyed. </summary>
    /// <param name="ad"> Data of the attack. </param>
    private void OnStruck(AttackData ad)
    {
        if (ad.Struck.KO)
        {
            // Destroy takes effect at the end of the frame, so transform.position is still
            // readable below for placing the drop.
            Destroy(gameObject);
            if (Drop)
            {
                GameObject drop = GameObject.Instantiate(Drop);
                drop.transform.position = transform.position;
                Mobile mobile = drop.GetComponent<Mobile>();
                if (mobile)
                {
                    // Gives a dropped Mobile an initial vertical momentum of 1.5.
                    mobile.VMomentum = 1.5f;
                }
            }
        }
    }
}
