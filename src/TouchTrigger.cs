/*
 * Crumbling platform: once a grounded Mobile on the Player layer is found in a box just above it,
 * the animator runs Shake, then Destroy after 0.75 seconds, then Stable five seconds later.
 */
using UnityEngine;
using System.Collections;

public class TouchTrigger : MonoBehaviour
{
    LayerMask PlayerLayer;

    // Start is called before the first frame update
    void Start()
    {
        PlayerLayer = LayerMask.GetMask("Player");
    }

    /// <summary>
    /// playing blocks new checks until Routine finishes, so one touch starts exactly one cycle of
    /// about 5.75 seconds.
    /// </summary>
    bool playing;
    void FixedUpdate()
    {
        if (playing) return;

        // A zero-distance cast works as an overlap test of a 0.6 box centred one unit above the
        // object.
        var hit = Physics2D.BoxCast(transform.position + Vector3.up, new Vector2(0.6f, 0.6f), 0, Vector2.zero, 0, PlayerLayer);
        if (hit)
        {
            var m = hit.transform.GetComponent<Mobile>();
            if (m && m.Grounded)
            {
                StartCoroutine(Routine());
            }
        }
    }

    IEnumerator Routine()
    {
        playing = true;
        GetComponent<Animator>().SetTrigger("Shake");
        yield return new WaitForSeconds(0.75f);
        GetComponent<Animator>().SetTrigger("Destroy");
        yield return new WaitForSeconds(5);
        GetComponent<Animator>().SetTrigger("Stable");
        playing = false;
    }
}
