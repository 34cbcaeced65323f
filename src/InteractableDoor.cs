/*
 * Door that, when used, starts a LocalTransition toward its Destination door's position, and draws
 * a gizmo line to that door.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InteractableDoor : Interactable
{
    public InteractableDoor Destination;
    // Start is called before the first frame update
    void Start()
    {
        OnInteract += Transiton;
        // Casting through Vector2 sets z to zero.
        transform.position = (Vector2)transform.position;
    }

    void Transiton()
    {
        FindObjectOfType<LocalTransition>().StartTransition(Destination.transform.position);
    }

    void OnDrawGizmos()
    {
        if (Destination)
        {
            Gizmos.DrawLine(transform.position, Destination.transform.position);
        }
    }
}
