using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared helpers: the main camera's view, facing (sprites face left; facing right is a 180
/// degree turn about Y) and ForEach over any collection.
/// </summary>
public static class UsefulShit
{
    public static Camera Camera => Camera.main;

    public static bool OnCamera(this Transform transform, float margin = 0)
    {
        return OnCamera((Vector2)transform.position, margin);
    }

    /// <summary>
    /// Inside the main camera's orthographic view grown by margin on every side (negative shrinks).
    /// Without a main camera nothing is on camera.
    /// </summary>
    public static bool OnCamera(Vector2 point, float margin)
    {
        var cam = Camera;
        if (!cam)
        {
            return false;
        }
        Vector2 d = point - (Vector2)cam.transform.position;
        return Mathf.Abs(d.x) <= cam.orthographicSize * cam.aspect + margin && Mathf.Abs(d.y) <= cam.orthographicSize + margin;
    }

    /// <summary>
    /// A positive forward faces right, anything else faces left.
    /// </summary>
    public static void SetForward(this Transform transform, int forward)
    {
        transform.rotation = Quaternion.Euler(0, forward > 0 ? 180 : 0, 0);
    }

    public static int Forward(this Transform transform)
    {
        return (transform.rotation * new Vector3(1, 0, 0)).x < 0 ? 1 : -1;
    }

    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items)
        {
            action(item);
        }
    }
}
