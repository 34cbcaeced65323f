// Stand-in for the engine's animation: Animator (a store of parameters and the state last played),
// AnimationClip, and the UnityEngine.Playables / UnityEngine.Animations graph types, which record
// which clip a graph plays on an Animator. Nothing is animated.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>
        /// Seconds. Settable here so the host can make placeholder clips.
        /// </summary>
        public float length { get; set; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// Host-side record: the state name last passed to Play.
        /// </summary>
        public string CurrentState { get; private set; }

        /// <summary>
        /// Host-side record: the clip a playing PlayableGraph drives on this Animator, else null.
        /// </summary>
        public AnimationClip PlayingClip { get; internal set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            CurrentState = stateName;
        }

        /// <summary>
        /// Triggers are bool parameters that stay set until ResetTrigger (no state machine consumes them).
        /// </summary>
        public void SetTrigger(string name)
        {
            bools[name] = true;
        }

        public void ResetTrigger(string name)
        {
            bools[name] = false;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out var v) && v;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out var v) ? v : 0;
        }
    }
}

namespace UnityEngine.Playables
{
    public enum DirectorUpdateMode
    {
        GameTime = 1
    }

    public struct PlayableGraph
    {
        private class State
        {
            public readonly List<AnimationPlayableOutput> outputs = new List<AnimationPlayableOutput>();
            public bool playing;
        }

        private State state;

        public static PlayableGraph Create()
        {
            return new PlayableGraph { state = new State() };
        }

        public void SetTimeUpdateMode(DirectorUpdateMode value)
        {
        }

        /// <summary>
        /// Each output's Animator now plays its source clip (Animator.PlayingClip).
        /// </summary>
        public void Play()
        {
            state.playing = true;
            foreach (var output in state.outputs)
            {
                output.Apply();
            }
        }

        public void Destroy()
        {
            if (state == null)
            {
                return;
            }
            foreach (var output in state.outputs)
            {
                output.Release();
            }
            state.outputs.Clear();
            state.playing = false;
        }

        internal void Add(AnimationPlayableOutput output)
        {
            state.outputs.Add(output);
        }

        internal bool IsPlaying => state.playing;
    }
}

namespace UnityEngine.Animations
{
    public struct AnimationClipPlayable
    {
        internal AnimationClip clip;

        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip)
        {
            return new AnimationClipPlayable { clip = clip };
        }
    }

    public struct AnimationPlayableOutput
    {
        private class Link
        {
            public PlayableGraph graph;
            public Animator target;
            public AnimationClip clip;
        }

        private Link link;

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            var output = new AnimationPlayableOutput { link = new Link { graph = graph, target = target } };
            graph.Add(output);
            return output;
        }

        public void SetSourcePlayable(AnimationClipPlayable source)
        {
            link.clip = source.clip;
            if (link.graph.IsPlaying)
            {
                Apply();
            }
        }

        internal void Apply()
        {
            if (link.target != null)
            {
                link.target.PlayingClip = link.clip;
            }
        }

        internal void Release()
        {
            if (link.target != null && link.target.PlayingClip == link.clip)
            {
                link.target.PlayingClip = null;
            }
        }
    }
}
