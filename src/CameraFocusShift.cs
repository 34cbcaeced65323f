/*
 * Makes its box collider a trigger on the Pickups layer and, on any trigger entry, asks the first
 * CameraFollow found to shift focus by direction.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class CameraFocusShift : MonoBehaviour
{
    public Vector2 direction;

    void Start()
    {
        GetComponent<BoxCollider2D>().isTrigger = true;
        gameObject.layer = LayerMask.NameToLayer("Pickups");
    }

    void OnTriggerEnter2D()
    {
        FindObjectOfType<CameraFollow>().ShiftFocus(direction);
    }
}
