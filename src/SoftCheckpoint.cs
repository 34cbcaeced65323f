/*
 * A trigger that sets only the soft respawn point and leaves the full one unchanged. Start puts it
 * on the Pickups layer and makes its collider a trigger.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class SoftCheckpoint : MonoBehaviour
{
    void Start()
    {
        gameObject.layer = LayerMask.NameToLayer("Pickups");
        GetComponent<Collider2D>().isTrigger = true;
        
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        FindObjectOfType<ResetManager>().SoftRespawnPoint = transform.position;
    }
}
