using UnityEngine;

/// <summary>
/// Flies by Direction, a velocity in units per second in its own space (negative x is forward,
/// mirrored when it faces right), pulled down by gravity. Contact effects come from other
/// components such as PassiveHitbox.
/// </summary>
public class Projectile : MonoBehaviour
{
    const float Gravity = 9.81f;

    public Vector2 Direction;

    void FixedUpdate()
    {
        transform.Translate(Direction * Time.fixedDeltaTime);
        Direction.y -= Gravity * Time.fixedDeltaTime;

        // Once more than a unit below the main camera's view it is done: destroyed, or only hidden
        // when it is a child of its owner, which reuses it (Knight's sword).
        var cam = UsefulShit.Camera;
        if (cam && transform.position.y < cam.transform.position.y - cam.orthographicSize - 1)
        {
            if (transform.parent)
            {
                gameObject.SetActive(false);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
