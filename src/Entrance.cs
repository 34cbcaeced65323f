/*
 * A marker that names an arrival point and the transition type to use there.
 */
using UnityEngine;

public class Entrance : MonoBehaviour
{
    public string EntranceName = "1";
    public TransitionTypes transition = TransitionTypes.ZipLeft;
}
