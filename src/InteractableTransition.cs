using UnityEngine;

public class InteractableTransition : Interactable
{
    public string targetScene;
    public string targetEntrance;
    // Start is called before the first frame update
    void Start()
    {
        OnInteract += Transition;
    }

    void Transition()
    {
        // Passes the scene and entrance names to the shared transition manager.
        SceneTransitionManager.Instance.StartTransition(targetScene, targetEntrance);
    }
}
