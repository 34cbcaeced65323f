/*
 * Reports the world-space bounds of the attached BoxCollider2D, widened on each side by padX and
 * padY and recomputed from the transform and collider on every read.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class CameraConstraints : MonoBehaviour
{
    public float padY;
    public float padX;

    /// <summary>
    /// Example: x at 10, size.x 4, offset.x 1 and padX 0.5 give MaxX 13.5 and MinX 8.5.
    /// </summary>
    public float MaxX => transform.position.x + Collider.size.x/2 + Collider.offset.x + padX;
    public float MinX => transform.position.x - Collider.size.x/2 + Collider.offset.x - padX;
    public float MaxY => transform.position.y + Collider.size.y/2 + Collider.offset.y + padY;
    public float MinY => transform.position.y - Collider.size.y/2 + Collider.offset.y - padY;

    BoxCollider2D Collider => GetComponent<BoxCollider2D>();
}
