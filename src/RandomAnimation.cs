/*
 * Picks one clip at random, plays it on the Animator through a PlayableGraph updated on game time,
 * and destroys the object after the clip's length.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

[RequireComponent(typeof(Animator))]
public class RandomAnimation : MonoBehaviour
{
    public AnimationClip[] clips;

    private PlayableGraph playableGraph;

    void Start()
    {
        playableGraph = PlayableGraph.Create();
        playableGraph.SetTimeUpdateMode(DirectorUpdateMode.GameTime);

        var output = AnimationPlayableOutput.Create(playableGraph, "Animation", GetComponent<Animator>());
        // Integer Random.Range excludes its upper bound, so every index from 0 to Length - 1 is
        // possible.
        var clip = clips[Random.Range(0, clips.Length)];

        var clipPlayable = AnimationClipPlayable.Create(playableGraph, clip);

        output.SetSourcePlayable(clipPlayable);

        playableGraph.Play();

        // One play-through later the object is destroyed, which disables it and destroys the
        // graph.
        Destroy(gameObject, clip.length);
    }

    void OnDisable()
    {
        playableGraph.Destroy();
    }
}
