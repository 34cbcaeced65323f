/*
 * Static front for the Shake on the last-awoken instance: raises trauma, sets the wobble, or
 * shakes by distance from a source.
 */
using UnityEngine;

public class ScreenShake : Shake
{
    private static ScreenShake _instance;

    private void Awake()
    {
        _instance = this;
    }

    public static void Shake(float trauma)
    {
        // Keeps the stronger value instead of adding.
        _instance.Trauma = Mathf.Max(trauma, _instance.Trauma);
    }

    public static void Wobble(float drunk)
    {
        _instance.Drunk = drunk;
    }

    public static void Shake(float trauma, Vector2 sourceLocation)
    {
        // Normalises distance by 8 units horizontally and 4 vertically, taking the larger. Under 1
        // gives full trauma; from 1 to 1.4 scales it by 1.5 minus distance (0.5 down to 0.1);
        // farther does nothing.
        float distance = Mathf.Max(
            Mathf.Abs(sourceLocation.x - _instance.transform.position.x) / 8f,
            Mathf.Abs(sourceLocation.y - _instance.transform.position.y) / 4f
            );

        if (distance < 1f)
        {
            Shake(trauma);
        }
        else if (distance < 1.4f)
        {
            Shake(trauma * (1.5f - distance));
        }
    }
}
