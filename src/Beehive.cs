/*
 * Spawns a bee from BeeFab at the hive and steers it each physics step: toward the player while
 * the hive is on camera, back to the hive otherwise. A knockout hides the hive and stops its
 * FixedUpdate. A reset replaces the bee and heals the hive.
 */
using UnityEngine;

public class Beehive : MonoBehaviour, ResetManager.IOnReset
{
    public AirFollow BeeFab;
    AirFollow Bee { get; set; }
    Transform Player { get; set; }

    void Start()
    {
        Player = FindObjectOfType<PlatformingController>().transform;
        // Registering lets the reset call Revive.
        FindObjectOfType<ResetManager>().Observers.Add(this);
        GetComponent<Health>().OnStruck += OnHurt;
        Revive();
    }

    void Kill()
    {
        SetEnabled(false);
    }

    void Revive()
    {
        // The old bee is destroyed first so that a reset leaves one bee.
        if (Bee) Destroy(Bee.gameObject);
        Bee = Instantiate(BeeFab);
        Bee.transform.position = transform.position;
        SetEnabled(true);
        GetComponent<Health>().Heal(10000);
    }

    public void OnHurt(AttackData data)
    {
        if (data.Struck.KO)
        {
            Kill();
        }
    }

    void SetEnabled(bool e)
    {
        GetComponent<SpriteRenderer>().enabled = e;
        GetComponent<Collider2D>().enabled = e;
        // Disabling this component stops FixedUpdate, so the bee keeps whatever target it was last
        // given.
        enabled = e;
    }

    void FixedUpdate()
    {
        if (UsefulShit.OnCamera(transform, 1))
        {
            Bee.Target = Player;
            return;
        }
        
        Bee.Target = transform;
    }

    void ResetManager.IOnReset.Reset()
    {
        Revive();
    }
}
