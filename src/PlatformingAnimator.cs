/*
 * Copies PlatformingController state into Animator parameters every frame: turning, ledge drop and
 * hang, flinch, speed, grounded, falling, crouch and KO. In Start it subscribes to the
 * controller's jump events and to Health.OnStruck, so the controller, Health and Animator must sit
 * on the same object.
 */
using UnityEngine;

public class PlatformingAnimator : MonoBehaviour, IControllable
{
    Animator Animator;
    private bool right;

    [field: SerializeField] public InputToken InputToken { get; set; }
    PlatformingController pc;
    void Start()
    {
        Animator = GetComponent<Animator>();
        pc = GetComponent<PlatformingController>();
        pc.OnJump += Jump;
        pc.OnStartJump += StartJump;
        // Seeding the tracked facing keeps a Turn from firing on the first frame.
        right = pc.FaceRight;
        GetComponent<Health>().OnStruck += Flinch;
    }

    void StartJump()
    {
        Animator.SetTrigger("JumpStartup");
    }

    void Jump()
    {
        Animator.SetTrigger("Jump");
        SpawnJumpClip();
    }
    public GameObject JumpClip;
    public void SpawnJumpClip() 
    {
        // The jump effect spawns only when the body is above ground level by less than 0.5. E.g.
        // 0.3 above spawns it; 0.6 above, or below ground, does not.
        if (pc.GroundLevel - pc.transform.position.y > -0.5f && pc.GroundLevel < pc.transform.position.y)
        {
            Instantiate(JumpClip, new Vector3(transform.position.x, pc.GroundLevel, 0), Quaternion.identity).transform.SetForward(pc.Forward);
        }
    }

    private void Update()
    {

        // Turn fires once per facing change while not flinching. Otherwise the trigger is reset so
        // it can't play later, and facing is resynced either way.
        if (right != pc.FaceRight && !pc.Flinching)
        {
            Animator.SetTrigger("Turn");
            right = pc.FaceRight;
        }
        else
        {
            Animator.ResetTrigger("Turn");
            right = pc.FaceRight;

        }
        // DropToGrabLedge starts the duration at 1.5, so values above 1.14 show the drop-down.
        // Values from 0 to 1.14 are the hang, and StateProgression rises as the controller counts
        // down, e.g. 0.66 gives 0.34.
        if(pc.LedgeGrabDuration > 1.14f)
        {
            Animator.ResetTrigger("Turn");
            Animator.SetBool("DropToLedge", true);
            Animator.SetBool("OnLedge", false);
        }
        else if (pc.LedgeGrabDuration > 0)
        {
            Animator.SetBool("DropToLedge", false);
            Animator.SetFloat("StateProgression", 1-pc.LedgeGrabDuration);
            Animator.SetBool("OnLedge", true);
        }
        else
        {
            Animator.SetBool("OnLedge", false);
            Animator.SetBool("DropToLedge", false);
        }
        // Flinching stays on until less than 0.1 s of flinch remains.
        Animator.SetBool("Flinching", pc.FlinchLeft > 0.1f);
        
        if(pc.Sliding)
        {
            Animator.SetFloat("Speed", 0);
        }
        if (pc.SlipperyGround)
        {
            // On slippery ground, Speed comes from stick input times 4, not from momentum. It
            // grows 1.5 times when pushing while momentum runs against facing, e.g. full input
            // gives 6 and then 9.
            float speed = InputToken.AbsHor *4;
            if (InputToken.Horizontal != 0 && Mathf.Sign(pc.HMomentum) != pc.Forward)
            {
                speed *= 1.5f;
            }
            Animator.SetFloat("Speed", speed);
        }
        else
        {
            Animator.SetFloat("Speed", Mathf.Abs(pc.HMomentum));
        }
        Animator.SetBool("Grounded", pc.Grounded);
        // Falling means descending faster than 3.
        Animator.SetBool("Falling", pc.VMomentum < -3);
        Animator.SetBool("Crouching", pc.Crouching);
        GetComponent<Animator>().SetBool("KO", pc.KO);
        // A slide shows as airborne and falling, overriding the values set above.
        if(pc.Sliding)
        {
            Animator.SetBool("Grounded", false);
            Animator.SetBool("Falling", true);
        }
    }

    private void Flinch(AttackData ad)
    {
        // Blocked hits skip the flinch unless the character is KO.
        if(!ad.blocked || pc.KO)
        {
            Animator.SetTrigger("Flinch");
            Animator.ResetTrigger("Turn");
            Animator.SetBool("Flinching", true);
        }
    }
}
