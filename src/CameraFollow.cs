using System.Linq;
using UnityEngine;

/// <summary>
/// Eases towards the player (plus the focus shift) each LateUpdate, kept inside the
/// CameraConstraints box that holds the player. The Camera is a child of this object.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    /// <summary>
    /// The transform under this one that the camera hangs from: where the view is, before shake
    /// and pixel snap; BackgroundElement measures from it.
    /// </summary>
    public Transform CameraOffsetRoot;

    PlatformingController player;
    Camera view;
    CameraConstraints constraints;
    Vector2 focus;

    void Start()
    {
        player = FindObjectOfType<PlatformingController>();
        view = GetComponentInChildren<Camera>();
        Snap();
    }

    void LateUpdate()
    {
        // Covers about a tenth of the remaining way each 1/60 s frame.
        transform.position = Vector3.Lerp(transform.position, Target(), Time.deltaTime * 6);
    }

    /// <summary>
    /// The camera looks at the player moved by this offset, until the next shift.
    /// </summary>
    public void ShiftFocus(Vector2 direction)
    {
        focus = direction;
    }

    public void Snap()
    {
        transform.position = Target();
    }

    /// <summary>
    /// A box passed in is used as it is; null picks the box that holds the player, keeping the
    /// current one if none does.
    /// </summary>
    public void CalculateConstraints(CameraConstraints box)
    {
        constraints = box != null ? box : FindObjectsOfType<CameraConstraints>().FirstOrDefault(Holds) ?? constraints;
    }

    Vector3 Target()
    {
        // Leaving the box switches to the one the player walked into.
        if (!Holds(constraints))
        {
            CalculateConstraints(null);
        }

        Vector2 target = (Vector2)player.transform.position + focus;
        if (constraints != null)
        {
            float halfHeight = view.orthographicSize;
            target.x = Fit(target.x, constraints.MinX, constraints.MaxX, halfHeight * view.aspect);
            target.y = Fit(target.y, constraints.MinY, constraints.MaxY, halfHeight);
        }

        return new Vector3(target.x, target.y, transform.position.z);
    }

    bool Holds(CameraConstraints box)
    {
        var p = player.transform.position;
        return box != null && p.x >= box.MinX && p.x <= box.MaxX && p.y >= box.MinY && p.y <= box.MaxY;
    }

    static float Fit(float value, float min, float max, float half)
    {
        // A box narrower than the view keeps the view centred on it.
        return max - min < half * 2 ? (min + max) / 2 : Mathf.Clamp(value, min + half, max - half);
    }
}
