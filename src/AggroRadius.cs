using System;
using UnityEngine;

/// <summary> Class that sets an aggro radius, and events for in/out of radius of a player. </summary>
public class AggroRadius : MonoBehaviour
{
    public float dx = 5f;
    public float dy = 2f;

    int tick;
    public event Action OnInRadius;
    Transform player;

    Transform Player
    {
        get
        {
            // Looks the player up on first use and keeps it.
            return player ?? (player = FindObjectOfType<PlatformingController>().transform);
        }
    }

    private void FixedUpdate()
    {
        // Checks once every 12 physics steps, on steps 4, 16, 28 and so on. The event repeats
        // while the player stays in range.
        if (tick++ % 12 == 4)
        {
            if (InRange)
            {
                OnInRadius?.Invoke();
            }
        }
    }

    /// <summary> This bool will return with a true value if a player is in the radius. </summary>
    bool InRange
    {
        get
        {
            Vector2 delta = transform.position - Player.position;
            // A box test: with the defaults the player must be within 5 units horizontally and 2
            // vertically.
            return Mathf.Abs(delta.x) < dx && Mathf.Abs(delta.y) < dy;
        }
    }
}
