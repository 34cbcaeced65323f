/*
 * Plays a randomly chosen clip at the main camera's position at random intervals while enabled.
 * OnEnable starts a coroutine that waits one frame, caches the camera transform, then keeps
 * waiting and handing one clip to AudioPool with volume and pitch jittered by the variation
 * fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AmbientWaterDrops : MonoBehaviour
{
    public float frequency;
    public float volume;
    public float volumeVariation;
    public float pitchVariation;
    public AudioClip[] clips;

    private AudioClip RandomClip => clips[Random.Range(0, clips.Length)];
    private float RandomPitch => 1f + Random.Range(-pitchVariation, pitchVariation);
    private float RandomVolume => volume + Random.Range(-volumeVariation, volumeVariation);

    private void OnEnable()
    {
        StartCoroutine(Routine());
    }

    private IEnumerator Routine()
    {
        yield return null;

        var place = Camera.main.transform;

        while (enabled)
        {
            // A non-positive frequency is overwritten in the field with 0.1, so the division below
            // stays finite.
            if (frequency <= 0) frequency = 0.1f;
            // The gap is 1/frequency scaled by 0.5 to 1.5; frequency 2 gives waits from 0.25 to
            // 0.75 seconds.
            yield return new WaitForSeconds(1f / frequency * (0.5f + Random.value));
            AudioPool.PlaySound(place.position, RandomClip, RandomVolume, RandomPitch);
        }
    }
}
