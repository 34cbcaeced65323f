/*
 * Plays one clip on the required Animator through a PlayableGraph updated on game time, bypassing
 * the animator controller, and destroys the graph when disabled.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

[RequireComponent(typeof(Animator))]
public class PlayAnimationSample : MonoBehaviour
{

    public AnimationClip clip;

    private PlayableGraph playableGraph;

    void Start()
    {
        playableGraph = PlayableGraph.Create();
        // GameTime mode follows Time.timeScale, so playback halts while time scale is 0.
        playableGraph.SetTimeUpdateMode(DirectorUpdateMode.GameTime);

        var output = AnimationPlayableOutput.Create(playableGraph, "Animation", GetComponent<Animator>());

        var clipPlayable = AnimationClipPlayable.Create(playableGraph, clip);

        output.SetSourcePlayable(clipPlayable);

        playableGraph.Play();
    }

    void OnDisable()
    {
        playableGraph.Destroy();
    }
}
