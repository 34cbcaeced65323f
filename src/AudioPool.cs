using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one-shot sounds at a place through reused AudioSources: the scene's AudioPool, or one
/// made on first use when the scene has none.
/// </summary>
public class AudioPool : MonoBehaviour
{
    private static AudioPool _instance;

    private readonly List<AudioSource> sources = new List<AudioSource>();

    private void Awake()
    {
        _instance = this;
    }

    public static void PlaySound(Vector3 position, AudioClip clip, float volumeScale = 1, float pitch = 1)
    {
        PlaySoundBypass(position, clip, volumeScale * Volume.Effects, pitch);
    }

    /// <summary>
    /// Plays at the given volume without Volume.Effects. A null clip plays nothing.
    /// </summary>
    public static void PlaySoundBypass(Vector3 position, AudioClip clip, float volume, float pitch)
    {
        if (clip == null)
        {
            return;
        }
        if (!_instance)
        {
            _instance = new GameObject("Audio Pool").AddComponent<AudioPool>();
        }
        var source = _instance.sources.Find(s => !s.isPlaying);
        if (source == null)
        {
            source = new GameObject("Sound").AddComponent<AudioSource>();
            source.transform.SetParent(_instance.transform);
            _instance.sources.Add(source);
        }
        source.transform.position = position;
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
    }
}
