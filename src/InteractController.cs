/*
 * While the Mobile is grounded, not suspended and past its cooldown, each frame box-casts a 1×1
 * area at this position against the Interactable layer. It shows the marker on any hit. Upward
 * input above 0.5 calls Interact on the hit object's Interactable. InputToken and marker are set
 * elsewhere.
 */
using UnityEngine;

public class InteractController : MonoBehaviour, IControllable
{
    public Mobile Mobile { get; set; }
    public GameObject marker;

    public InputToken InputToken { get; set; }
    public bool OverInteractable { get; private set; }

    private float useableWhen;
    private bool CanDo => Mobile.Grounded && !Mobile.Suspend && useableWhen < Time.timeSinceLevelLoad;

    private void Start()
    {
        Mobile = GetComponent<Mobile>();
    }

    private void Update()
    {
		if (CanDo)
		{
			RaycastHit2D hit = Physics2D.BoxCast(transform.position, new Vector2(1, 1), 0, Vector2.zero, 0, LayerMask.GetMask("Interactable"));
			// RaycastHit2D converts to true only when a collider was hit.
			OverInteractable = hit;
			marker.SetActive(OverInteractable);
			if (hit)
			{
				marker.transform.position = hit.transform.position;
			}
			if (InputToken.Vertical > 0.5f && OverInteractable)
			{
				hit.transform.GetComponentInChildren<Interactable>().Interact();
				// For the next 0.33 seconds CanDo is false, which also hides the marker and stops
				// a held input from interacting again.
				useableWhen = Time.timeSinceLevelLoad + 0.33f;
			}
		}
		else
		{
			OverInteractable = false;
			marker.SetActive(false);
		}

	}


}
