/*
 * Holds a step sound and a volume, and moves its object to the "Audio" layer at start.
 */
using UnityEngine;

public class AudioZone : MonoBehaviour
{
    [Range(.1f, 2f)]
    public float Volume = 1;

    public AudioClip StepSound;

    void Start()
    {
        gameObject.layer = LayerMask.NameToLayer("Audio");
    }
}
