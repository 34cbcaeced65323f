/*
 * Publishes its transform as a static root. Each late update it resets to its parent's origin
 * rounded to the pixel grid of the scene's PixelPerfectCamera. It disables itself when no such
 * camera exists.
 */
using UnityEngine;
using UnityEngine.U2D;

public class CameraRoot : MonoBehaviour
{
    public static Transform Root { get; private set; }
    private PixelPerfectCamera camera;

    void Awake()
    {
        Root = transform;
    }

    void Start()
    {
        camera = FindObjectOfType<PixelPerfectCamera>();

        if (!camera)
        {
            enabled = false;
        }
    }

    void LateUpdate()
    {
        transform.localPosition = Vector3.zero;
        transform.position = camera.RoundToPixel(transform.position);
    }
}
