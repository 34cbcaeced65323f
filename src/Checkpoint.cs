/*
 * Any trigger entry makes this position the full respawn point, which also moves the soft respawn
 * point here.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        FindObjectOfType<ResetManager>().RespawnPoint = transform.position;
    }
}
