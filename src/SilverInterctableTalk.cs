/*
 * NPC that speaks its lines in order through SpeechBubbler, advancing only when Run reports
 * success and repeating the last line once reached.
 */
using UnityEngine;

public class SilverInterctableTalk : Interactable
{
    [TextArea]
    public string[] Text;
    int count = 0;
    // Start is called before the first frame update
    void Start()
    {
        OnInteract += StartDialogue;
    }

    void StartDialogue()
    {
        var sb = FindObjectOfType<SpeechBubbler>();
        if (sb.Run(this.gameObject, Text[count]))
        {
            count++;
            // Example: with three lines, count goes 1, 2, then stays at 2.
            count = count < Text.Length ? count : Text.Length - 1;
            // From the second successful talk on, a player to the left triggers LookBack on the
            // parent's Animator.
            if (count > 1)
            {
                var player = FindObjectOfType<PlatformingController>();
                if (player.transform.position.x < transform.position.x)
                {
                    GetComponentInParent<Animator>().SetTrigger("LookBack");
                }
            }
        }
    }
}
