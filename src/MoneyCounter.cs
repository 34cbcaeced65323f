/*
 * Moves the displayed money toward the static Held total in steps, one step every few physics
 * ticks, and plays a coin sound for each step.
 */
using TMPro;
using UnityEngine;

public class MoneyCounter : MonoBehaviour
{
    public static int Held;
    public TextMeshProUGUI Text;

    public AudioClip smolCoinClip;
    public AudioClip lastCoinClip;
    public AudioClip bigCoinClip;

    AudioListener Listener;

    int displayedMoneyCount;
    int frame;

    void Start()
    {
        Listener = FindObjectOfType<AudioListener>();
    }

    void FixedUpdate()
    {
        int dif = Held - displayedMoneyCount;
        dif = dif < 0 ? -dif : dif;

        // A step fires when frame passes 3; resetting frame to 0 or 1 (the int Range excludes its
        // upper bound) puts steps five or four ticks apart.
        if (frame++ > 3)
        {
            if (displayedMoneyCount != Held)
            {
                CoinSound(dif);

                // Each step is a third of the gap, but at least one: counting from 0 to 30, the
                // display shows 10, 16, 20, 23 and so on.
                if (dif > 3)
                    dif /= 3;
                else
                    dif = 1;

                if (displayedMoneyCount < Held)
                    displayedMoneyCount += dif;
                else
                    displayedMoneyCount -= dif;

                Text.text = "$ " + displayedMoneyCount;
            }

            frame = Random.Range(0, 2);
        }
    }

    void CoinSound(int dif)
    {
        // The sound depends on the gap before the step, so the final one-coin step plays the
        // last-coin clip.
        if (dif > 5)
        {
            AudioPool.PlaySound(Listener.transform.position, bigCoinClip, 0.5f, 1f);
        }
        else if (dif == 1)
        {
            AudioPool.PlaySound(Listener.transform.position, lastCoinClip, 0.5f, 1f);
        }
        else
        {
            AudioPool.PlaySound(Listener.transform.position, smolCoinClip, 0.35f, 1f);
        }
    }
}
