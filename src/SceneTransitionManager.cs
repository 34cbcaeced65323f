using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Changes scene behind a fade and lands the player at the named Entrance. Lives through loads;
/// a scene that brings its own copy loses that copy's component, so the first stays the Instance.
/// </summary>
public class SceneTransitionManager : MonoBehaviour
{
    public static SceneTransitionManager Instance { get; private set; }

    bool busy;

    void Awake()
    {
        if (Instance)
        {
            Destroy(this);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Ignored while a transition is running.
    /// </summary>
    public void StartTransition(string scene, string entrance)
    {
        if (!busy)
        {
            StartCoroutine(Transition(scene, entrance));
        }
    }

    IEnumerator Transition(string scene, string entrance)
    {
        busy = true;
        yield return Fade(Color.black, 0.5f);
        SceneManager.LoadScene(scene);
        // The new scene's objects are there, and have started, from the next frame.
        yield return null;
        // The new scene's overlay starts black, then clears the way the entrance says.
        Fade(Color.black, 0);
        var player = FindObjectOfType<PlatformingController>();
        var arrival = FindObjectsOfType<Entrance>().FirstOrDefault(e => e.EntranceName == entrance);
        var type = arrival ? arrival.transition : TransitionTypes.Fade;
        if (player && arrival)
        {
            player.transform.position = arrival.transform.position;
            if (type == TransitionTypes.ZipRight || type == TransitionTypes.ZipLeft)
            {
                // Runs in through the entrance for a moment before control comes back.
                player.FaceRight = type == TransitionTypes.ZipRight;
                player.HMomentum = type == TransitionTypes.ZipRight ? 3.5f : -3.5f;
                player.Disable = 0.4f;
            }
            if (ResetManager.Instance)
            {
                ResetManager.Instance.RespawnPoint = arrival.transform.position;
            }
            var camera = FindObjectOfType<CameraFollow>();
            if (camera)
            {
                camera.Snap();
            }
        }
        yield return Fade(Color.clear, type == TransitionTypes.none ? 0 : 0.5f);
        busy = false;
    }

    static Coroutine Fade(Color color, float seconds)
    {
        var fader = FindObjectOfType<OverlayFader>();
        return fader ? fader.Fade(color, seconds) : null;
    }
}
