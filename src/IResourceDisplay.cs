/*
 * Contract for a view that shows a current value against a maximum.
 */
using UnityEngine;

public interface IResourceDisplay
{
    void SetScale(int current, int max);
    void SetCurrent(int current);
    void Setmax(int max);
}
