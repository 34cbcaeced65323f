using UnityEngine;
using Yarn.Unity;

public class InteractableDialoguestarter : Interactable
{
    public TextAsset YarnFile;
    public string StartNode;
    // Start is called before the first frame update
    void Start()
    {
        OnInteract += StartDialogue;
    }

    void StartDialogue()
    {
        // The collider stays off during dialogue so it cannot be started again, and it is turned
        // back on when the dialogue ends.
        GetComponent<Collider2D>().enabled = false;
        var dr = FindObjectOfType<DialogueRunner>();
        if (YarnFile)
        {
            dr.AddScript(YarnFile);
        }
        dr.startNode = StartNode;
        dr.StartDialogue();
        DialogueUI.OnEndDialogueOnce += (a, b) =>
        {
            // This handler can run after the object is destroyed, and Unity's null check on this
            // component avoids touching it then.
            if (this != null && gameObject)
            {
                GetComponent<Collider2D>().enabled = true;
            }
        };
    }

}
