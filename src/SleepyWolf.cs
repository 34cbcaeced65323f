/*
 * Keeps a wolf asleep with pushing off until a grounded player comes within 2 units horizontally
 * and 1 vertically. It then plays a wake animation and raises OnWakeUp 1.25 seconds later. Pushing
 * is restored on disable.
 */
using System.Collections;
using UnityEngine;

public class SleepyWolf : MonoBehaviour
{
    Mobile player;
    bool sleeping;
    public event System.Action OnWakeUp;
    // Start is called before the first frame update
    void Start()
    {
        Sleep();
        player = FindObjectOfType<PlatformingController>();
        GetComponent<Mobile>().push = false;
    }

    private void OnEnable()
    {
        Sleep();
    }

    private void OnDisable()
    {
        GetComponent<Mobile>().AddPush();
    }

    // Update is called once per frame
    void Update()
    {
        // WakeUp clears sleeping before its first yield, so only one wake coroutine starts per
        // sleep.
        if (sleeping && player.Grounded && Mathf.Abs(player.transform.position.x - transform.position.x) < 2 && Mathf.Abs(player.transform.position.y - transform.position.y) < 1)
        {
            StartCoroutine(WakeUp());
        }
    }

    void Sleep()
    {
        sleeping = true;
        GetComponent<Animator>().Play("DeadRest");
        GetComponent<Mobile>().RemovePush();
    }

    IEnumerator WakeUp()
    {
        sleeping = false;
        GetComponent<Animator>().Play("WakeUp");
        yield return new WaitForSeconds(1.25f);
        OnWakeUp?.Invoke();
    }

}
