/*
 * Global volume multipliers for steps, music and effects, each starting at 1.
 */
using UnityEngine;

public static class Volume
{
    public static float Steps { get; set; } = 1f;
    public static float Music { get; set; } = 1f;
    public static float Effects { get; set; } = 1f;
}
