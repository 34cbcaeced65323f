/*
 * Plays footstep and hurt sounds for a Mobile. FixedUpdate watches for the change into standing
 * (grounded or suspended) and plays a half-intensity landing step. Step picks the clip from an
 * AudioZone collider just below, or falls back to its own StepSound.
 */
using UnityEngine;

public class Sounds : MonoBehaviour
{
    public AudioClip StepSound;
    public AudioClip HurtSound;

    Mobile mobile;

    LayerMask Audio;
    MusicPlayer Music;

    // Start is called before the first frame update
    void Start()
    {
        mobile = GetComponent<Mobile>();
        // Health is looked up and hooked only when a hurt clip is set.
        if (HurtSound)
        {
            GetComponent<Health>().OnStruck += OnStruck;
        }
        Audio = LayerMask.GetMask("Audio");
        Music = FindObjectOfType<MusicPlayer>();
    }

    /// <summary>
    /// Last seen standing state; starting true means an object already standing at start plays no
    /// landing step.
    /// </summary>
    bool grounded = true;
    void FixedUpdate()
    {
        if (grounded != (mobile.Grounded || mobile.Suspend))
        {
            grounded = mobile.Grounded || mobile.Suspend;
            if (grounded) Step(0.5f);
        }
    }

    /// <summary>
    /// Gain is intensity squared times Volume.Steps squared, so the landing call with 0.5 gets a
    /// quarter of a full step's gain. Nothing plays while airborne.
    /// </summary>
    public void Step(float intensity = 1)
    {
        if (mobile.Grounded || mobile.Suspend)
        {
            // A 0.1-unit box swept 0.25 units down looks for an Audio-layer collider; when hit,
            // its AudioZone supplies the clip and scales the gain by its Volume.
            var hit = Physics2D.BoxCast(transform.position, new Vector2(0.1f, 0.1f), 0, Vector2.down, 0.25f, Audio);
            if (hit)
            {
                var zone = hit.collider.GetComponent<AudioZone>();
                AudioPool.PlaySoundBypass(transform.position, zone.StepSound, zone.Volume * intensity * intensity * Volume.Steps * Volume.Steps, 1f);
            }
            else
            {
                AudioPool.PlaySoundBypass(transform.position, StepSound, intensity * intensity * Volume.Steps * Volume.Steps, 1f);
            }
        }
    }

    public void OnStruck(AttackData attackData)
    {
        // Blocked hits replay the same clip with the third and fourth arguments lowered to 0.3 and
        // 0.9.
        if (!attackData.blocked)
        {
            AudioPool.PlaySound(transform.position, HurtSound, 1, 1);
        }
        else
        {
            AudioPool.PlaySound(transform.position, HurtSound, 0.3f, 0.9f);
        }
    }
}
