using UnityEngine;

public class LookAtPlayer : MonoBehaviour
{
    Transform player;
    Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        // A PlatformingController must exist when Start runs.
        player = FindObjectOfType<PlatformingController>().transform;
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        float direction = player.transform.position.x - transform.position.x;
        // Turns horizontal offset into a 0–1 blend centred on 0.5. A player 0.3 to the left gives
        // 0.2.
        direction = Mathf.Clamp(direction + 0.5f, 0.01f, 0.99f);
        animator.SetFloat("Look", direction);
    }
}
