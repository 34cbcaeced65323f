/*
 * Counts physics steps to drip a projectile from just below itself every 60 steps, with the "Drip"
 * animation triggered 15 steps ahead of each drop. Being struck restarts the count and hides the
 * object after half a second. A reset shows it again, restores its starting count and heals it.
 */
using UnityEngine;

public class CeilingBlob : MonoBehaviour, ResetManager.IOnReset
{

    /// <summary>
    /// Sets the phase of the drip cycle, so blobs with different values drip at different times.
    /// For example, 30 gives the animation on step 15, the first drop on step 30, and then a drop
    /// every 60 steps.
    /// </summary>
    [Range(0, 60)]
    public int OffSet;

    int startOffset;

    public Projectile Drop;

    void Start()
    {
        GetComponent<Health>().OnStruck += OnHurt;
        ResetManager.Instance.Observers.Add(this);
        // Kept so that Reset puts the blob back in the same phase it started with.
        startOffset = OffSet;
    }

    void OnHurt(AttackData ad)
    {
        // Restarting the count keeps a drop from spawning during the half second before the object
        // is hidden.
        OffSet = 0;
        Debug.Log(1);
        StartCoroutine(Kill());
    }

    System.Collections.IEnumerator Kill()
    {
        Debug.Log(2);
        yield return new WaitForSeconds(0.5f);
        Debug.Log(3);
        gameObject.SetActive(false);
    }

    void FixedUpdate()
    {
        OffSet++;

        if (OffSet == 45)
        {
            GetComponent<Animator>().SetTrigger("Drip");
        }

        if (OffSet >= 60)
        {
            Drip();
            OffSet = 0;
        }
    }

    void Drip()
    {
        Instantiate(Drop, transform.position + new Vector3(0, -0.2f), Quaternion.identity);
    }

    public void Reset()
    {
        gameObject.SetActive(true);
        OffSet = startOffset;
        GetComponent<Health>().Heal(999);
    }
}
