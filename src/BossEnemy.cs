/*
 * Shows the scene's BossHealth for this enemy every frame it is on camera.
 */
using UnityEngine;

public class BossEnemy : MonoBehaviour
{
	BossHealth hp;

	void Start ()
	{
		hp = FindObjectOfType<BossHealth> ();
	}
	
	void Update ()
	{
		if (UsefulShit.OnCamera (transform))
			hp.Show (this);
	}
}
