using System.Collections;
using UnityEngine;

/// <summary>
/// Fades a full-screen overlay (a sprite over the view) in real time, so a freeze or a slowed
/// game does not stretch it.
/// </summary>
public class OverlayFader : MonoBehaviour
{
    public SpriteRenderer Overlay;

    /// <summary>
    /// Fades from the overlay's colour now to the given one; the returned Coroutine ends when the
    /// colour is reached. A zero time sets it at once.
    /// </summary>
    public Coroutine Fade(Color color, float seconds)
    {
        return StartCoroutine(Fading(color, seconds));
    }

    IEnumerator Fading(Color color, float seconds)
    {
        Color from = Overlay.color;
        for (float t = 0; t < seconds; t += Time.unscaledDeltaTime)
        {
            Overlay.color = Color.Lerp(from, color, t / seconds);
            yield return null;
        }
        Overlay.color = color;
    }
}
