using UnityEngine;

/// <summary>
/// The scene's song: MusicPlayer plays clip on Start, looping it with delay seconds between plays
/// when delay is above zero.
/// </summary>
public class MusicTheme : MonoBehaviour
{
    public AudioClip clip;
    public float delay;
}
