/*
 * Teleports the player within the scene behind a fade. It disables control and slows game speed,
 * fades to black over 0.65 s, moves the player, snaps the camera, waits, fades back and restores
 * speed to 1. While busy, further requests are dropped rather than queued.
 */
using System.Collections;
using UnityEngine;

public class LocalTransition : MonoBehaviour
{
    bool busy;
    public void StartTransition(Vector2 destination)
    {
        if (!busy)
        {
            StartCoroutine(Transition(destination));
        }
    }


    IEnumerator Transition(Vector2 destination)
    {
        busy = true;
        var player = FindObjectOfType<PlatformingController>();
        // Control is disabled for 0.33 s of physics time and horizontal momentum is zeroed, so no
        // speed carries into the new spot.
        player.Disable = 0.33f;
        ScreenFreeze.GameSpeed = 0.33f;
        player.HMomentum = 0;
        var fade = FindObjectOfType<OverlayFader>();
        yield return fade.Fade(Color.black, 0.65f);
        // The position changes only once the screen is fully black, and then the camera snaps to
        // it.
        player.transform.position = destination;
        FindObjectOfType<CameraFollow>().Snap();
        // Realtime waits count wall-clock time, independent of Time.timeScale.
        yield return new WaitForSecondsRealtime(0.2f);
        yield return fade.Fade(Color.clear, 0.3f);
        yield return new WaitForSecondsRealtime(0.1f);
        ScreenFreeze.GameSpeed = 1;
        busy = false;
    }
}
