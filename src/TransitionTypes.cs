/*
 * Serializable set of transition styles, including none to skip a transition.
 */
using UnityEngine;
[System.Serializable]
public enum TransitionTypes
{
    ZipRight,
    ZipLeft,
    Fade,
    none
}
