using UnityEngine;

public class InteractableTextBubble : Interactable
{
    [TextAreaAttribute]
    public string Text;
    // Start is called before the first frame update
    void Start()
    {
        OnInteract += StartDialogue;
    }

    void StartDialogue()
    {
        // Needs a SpeechBubbler in the scene, and the bubble is shown on this object.
        FindObjectOfType<SpeechBubbler>().Run(this.gameObject, Text);
    }
}
