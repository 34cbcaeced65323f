/*
 * After each frame's movement, offsets the element by a fraction of the camera's offset from this
 * object, giving parallax.
 */
using UnityEngine;

public class BackgroundElement : MonoBehaviour
{
    [Range(-0.15f, 1)]
    public float distance = 0.8f;

    public Transform element;

    Transform Camera;
    void Start()
    {
        Camera = FindObjectOfType<CameraFollow>().CameraOffsetRoot;
    }

    void LateUpdate()
    {
        // The Vector2 cast drops z, so the local z becomes 0.
        element.localPosition = (Vector2)(Camera.position - transform.position) * distance;
    }
}
