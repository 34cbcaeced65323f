/*
 * Plays background music through the required AudioSource and sets its volume from Volume.Music
 * every frame. It starts the scene's MusicTheme clip if one exists. PlaySong either loops a clip
 * natively or, given a delay, repeats it by hand with a pause before each play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicPlayer : MonoBehaviour
{
    private AudioSource source;
    public bool IsPlaying => source.isPlaying;
    void Start()
    {
        source = GetComponent<AudioSource>();
        // In Unity, priority 0 is the most important, so this source is the last to be culled.
        source.priority = 0;

        var theme = FindObjectOfType<MusicTheme>();

        if (theme)
        {
            PlaySong(theme.clip, theme.delay);
        }
    }

    void Update()
    {
        source.volume = Volume.Music;
    }

    public void PlaySong(AudioClip clip, float delay = 0f)
    {
        // Stops any pending delayed loop before switching songs; the manual loop of the song asked
        // for again goes on.
        if (clip == null || clip != source.clip || source.loop)
            StopAllCoroutines();

        if (clip == null)
        {
            source.Stop();
            return;
        }

        // Requesting the clip already assigned leaves playback as it is.
        if (clip != source.clip)
        {
            if (delay > 0)
            {
                StartCoroutine(PlayDelayed(clip, delay));
            }
            else
            {
                source.clip = clip;
                source.loop = true;
                // Loops natively, starting after half a second.
                source.PlayDelayed(0.5f);
            }
        }
    }

    private IEnumerator PlayDelayed(AudioClip clip, float delay = 0f)
    {
        while (true)
        {
            yield return new WaitForSeconds(delay);
            source.clip = clip;
            source.loop = false;
            source.Play();
            // Waits the clip's length in real time, then the delay in scaled time; a 30 s clip
            // with a 2 s delay replays every 32 s at normal time scale.
            yield return new WaitForSecondsRealtime(clip.length);
        }
    }
}
