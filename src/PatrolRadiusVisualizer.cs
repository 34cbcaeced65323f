/*
 * Draws an editor line from left units left of the object to right units right of it at its
 * height.
 */
using UnityEngine;

public class PatrolRadiusVisualizer : MonoBehaviour
{
    public float left;
    public float right;

    public void OnDrawGizmos()
    {
        Vector3 l = new Vector3(transform.position.x - left, transform.position.y);
        Vector3 r = new Vector3(transform.position.x + right, transform.position.y);
        Gizmos.DrawLine(l, r);
    }
}
