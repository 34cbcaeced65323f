/*
 * On trigger entry, heals a Health that has lost health or bonus health. With Respawn set, the
 * pickup registers with ResetManager in Start and only deactivates on use, so Reset can switch it
 * back on; otherwise it destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class HealthPickup : MonoBehaviour, ResetManager.IOnReset
{
    public int Heal = 100;
    void Start()
    {
        // Respawn is read only here, so changing it after Start won't register or unregister the
        // pickup.
        if (Respawn)
        {
            ResetManager.Instance.Observers.Add(this);
        }
    }
    public void Reset() => gameObject.SetActive(true);
    public bool Respawn;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // An entrant with nothing lost leaves the pickup untouched.
        if(collision.GetComponent<Health>() is Health hp && hp && (hp.Loss > 0 || hp.LostBonusHealth > 0))
        {
            hp.Heal(Heal);
            if (Respawn)
            {
                gameObject.SetActive(false);
            }
            else
            Destroy(gameObject);
        }
    }
}
