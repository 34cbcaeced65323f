/*
 * Mirrors the scene's Mana into a bar on every change, and the direct Refresh fills the bar at
 * start without waiting for a change.
 */
using UnityEngine;

public class ManaBar : MonoBehaviour
{
    public GUIBar Bar;

    void Start()
    {
        var mana = FindObjectOfType<Mana>();

        mana.OnChange += Refresh;

        Refresh(mana);
    }

    void Refresh(Mana m)
    {
        Bar.SetScale(m.Left, m.Max);
    }
}
