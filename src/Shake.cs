/*
 * Offsets and rolls the object each frame around its starting local position using Perlin noise.
 * Trauma gives fast, decaying motion and Drunk slow, persistent motion, each weighted by its
 * square. On a camera, the offset scales with orthographic size.
 */
using UnityEngine;

public class Shake : MonoBehaviour
{
    public float Trauma;
    public float Drunk;

    private Vector3 orig;
    private float time;
    private Camera c;

    void Start()
    {
        orig = transform.localPosition;
        c = GetComponent<Camera>();
    }

    void Update()
    {
        Vector3 trauma_component = Vector3.zero;
        float trauma_rotation = 0;

        if (Trauma > 0)
        {
            // Mixing level time with real time keeps the noise moving while the time scale is 0.
            time = Time.timeSinceLevelLoad * 40 + Time.realtimeSinceStartup * 20;

            // Squaring keeps small trauma subtle: 0.5 gives 0.25 amplitude.
            var amt = Trauma * Trauma;

            trauma_component += amt * new Vector3(
                   (0.5f - Mathf.PerlinNoise(1, time)),
                   (0.5f - Mathf.PerlinNoise(10, time))
               );
            trauma_rotation += amt * (0.5f - Mathf.PerlinNoise(20, time)) * 3f;
            // Above 0.66, decay is proportional to trauma (1.0 drops at 1.5 per second); below it,
            // trauma falls 1 per real second. It may dip under zero, which ends the shake.
            Trauma -= Trauma > .66f ? Time.unscaledDeltaTime * Trauma * 1.5f : Time.unscaledDeltaTime;
        }

        if (Drunk > 0)
        {
            var amt = Drunk * Drunk;
            trauma_component += amt * new Vector3(
                   (0.5f - Mathf.PerlinNoise(1, Time.timeSinceLevelLoad * 0.22f)),
                   (0.5f - Mathf.PerlinNoise(10, Time.timeSinceLevelLoad * 0.17f))
               );
            trauma_rotation += amt * (0.5f - Mathf.PerlinNoise(20, Time.timeSinceLevelLoad * 0.20f)) * 1.5f;
        }

        if (c)
        {
            // Offsets are sized for orthographic size 6; size 12 doubles them.
            trauma_component *= (c.orthographicSize / 6);
        }

        transform.localPosition = orig + trauma_component;
        // Rotation is set outright each frame, so any other roll on this transform is replaced.
        transform.localRotation = Quaternion.AngleAxis(trauma_rotation, Vector3.forward);
    }
}
