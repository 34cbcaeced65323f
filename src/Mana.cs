/*
 * Mana pool that fills to Max in Awake, is spent only when enough remains, refills up to Max and
 * reports each change through OnChange. Each heal on the same object's Health restores the same
 * amount of mana.
 */
using System;
using UnityEngine;

public class Mana : MonoBehaviour
{
    public int Max;
    public int Left { get; set; }
    public event Action<Mana> OnChange;
    private void Awake()
    {
        Left = Max;
        GetComponent<Health>().OnHeal += (int heal) =>
        {
            Recover(heal);
        };
    }

    public bool Spend(int mana)
    {
        if (Left < mana)
        {
            return false;
        }
        Left -= mana;
        OnChange?.Invoke(this);
        return true;
    }

    public void Recover(int mana)
    {
        Left += mana;
        Left = Left > Max ? Max : Left;
        OnChange?.Invoke(this);
    }
}
