/*
 * Base for usable objects: Interact raises OnInteract, which subclasses subscribe to in their
 * Start.
 */
using UnityEngine;
using Yarn.Unity;

[RequireComponent(typeof(BoxCollider2D))]
public class Interactable : MonoBehaviour
{
    public System.Action OnInteract;
    void OnDrawGizmosSelected()
    {
        gameObject.layer = LayerMask.NameToLayer("Interactable");
    }

    public void Interact()
    {
        OnInteract?.Invoke();
    }
}
