/*
 * A one-shot hidden-area trigger. On first contact it disables its collider and plays a sound. If
 * a cover tilemap is set, it fades that cover from white to clear over about a second and then
 * deactivates it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Tilemaps;

[RequireComponent(typeof(Collider2D))]
public class Secret : MonoBehaviour
{
    public AudioClip SoundEffect;
    public Tilemap SecretCover;
    void Start()
    {
        // Start forces the Pickups layer and trigger mode, so only a collider is needed when
        // placing it.
        gameObject.layer = LayerMask.NameToLayer("Pickups");
        GetComponent<Collider2D>().isTrigger = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Disabling the collider first keeps the reveal from firing again.
        GetComponent<Collider2D>().enabled = false;
        AudioPool.PlaySound(collision.transform.position, SoundEffect);
        if(SecretCover)
        {
            StartCoroutine(Unveil());
        }
    }

    IEnumerator Unveil()
    {
        // t advances by frame time, so the fade lasts about a second whatever the frame rate. The
        // last frame may stop short of fully clear before the cover is deactivated.
        for (float t = 0; t < 1; t += Time.deltaTime)
        {
            SecretCover.color = Color.Lerp(Color.white, Color.clear, t);
            yield return null;
        }
        SecretCover.gameObject.SetActive(false);
    }
}
