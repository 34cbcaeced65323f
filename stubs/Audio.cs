// Stand-in for the engine's audio (AudioSource, AudioClip, AudioListener). Nothing is heard: a
// source records what it plays and counts as playing until the clip's length has passed.
using System;
using UnityEngine;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>
        /// Seconds: samples / frequency.
        /// </summary>
        public float length { get; private set; }

        /// <summary>
        /// Makes a silent clip (the host's placeholder for sound).
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        private bool started;
        private float endTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public int priority { get; set; } = 128;

        /// <summary>
        /// True from Play (or PlayDelayed) until the clip's length, stretched by pitch, has passed
        /// in real time (audio ignores timeScale); a looping clip plays until Stop.
        /// </summary>
        public bool isPlaying => started && clip != null && (loop || Time.realtimeSinceStartup < endTime);

        public void Play()
        {
            PlayDelayed(0);
        }

        public void PlayDelayed(float delay)
        {
            started = clip != null;
            if (started)
            {
                endTime = Time.realtimeSinceStartup + delay + clip.length / Math.Max(Math.Abs(pitch), 0.01f);
            }
        }

        public void Stop()
        {
            started = false;
        }
    }
}
