/*
 * Hit-stop: Freeze sets the time scale to 0 for a count of 60-per-second frames. A lazily created
 * object counts that time down in unscaled time, then restores GameSpeed.
 */
using UnityEngine;

public class ScreenFreeze : MonoBehaviour
{
    public static float GameSpeed { get; set; } = 1;
    private static ScreenFreeze _instance;

    private float duration;

    public static void Freeze(int frames)
    {
        if (frames == 0)
        {
            return;
        }

        if (!_instance)
        {
            // The time scale at first use is captured as the speed to restore.
            GameSpeed = Time.timeScale;
            var holder = new GameObject("Screen Freeze");
            _instance = holder.AddComponent<ScreenFreeze>();
        }

        var time = frames / 60f;
        // Freezes don't stack; the longer remaining one wins. 5 frames last about 0.083 s.
        _instance.duration = Mathf.Max(time, _instance.duration);
    }

    void Update()
    {
        if (duration > 0)
        {
            Time.timeScale = 0f;
            duration -= Time.unscaledDeltaTime;
        }
        else
        {
            Time.timeScale = GameSpeed;
        }
    }
}
