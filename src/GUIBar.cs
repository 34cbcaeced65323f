using UnityEngine;

/// <summary>
/// A bar drawn by the transform's x scale: 1 is full, 0 is empty.
/// </summary>
public class GUIBar : MonoBehaviour
{
    public void SetScale(int current, int max)
    {
        var scale = transform.localScale;
        scale.x = (float)current / max;
        transform.localScale = scale;
    }
}
