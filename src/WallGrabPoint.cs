/*
 * Works out lazily which side the wall of a grab point is on and reports it from Forward as -1 or
 * 1. Small box probes left and right, slightly below the point, test the Solid layer first and
 * then Semisolid on the left. HangOnly is a plain flag.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class WallGrabPoint : MonoBehaviour
{
    int forward;
    public int Forward
    {
        get
        {
            // Zero means not yet computed, and the result is cached after the first read. A Solid
            // collider 0.2 units left and 0.1 below gives -1; otherwise one on the right gives 1.
            if (forward == 0)
            {
                var check = Physics2D.BoxCast(transform.position + new Vector3(-0.2f, -0.1f), new Vector2(0.1f, 0.1f), 0, Vector2.zero, 0, LayerMask.GetMask("Solid"));
                if (check)
                {
                    forward = -1;
                }
                else
                {
                    check = Physics2D.BoxCast(transform.position + new Vector3(0.2f, -0.1f), new Vector2(0.1f, 0.1f), 0, Vector2.zero, 0, LayerMask.GetMask("Solid"));
                    if (check)
                    {
                        forward = 1;
                    }
                    else
                    {
                        // With no Solid on either side, a Semisolid on the left gives -1, and
                        // anything else defaults to 1.
                        check = Physics2D.BoxCast(transform.position + new Vector3(-0.2f, -0.1f), new Vector2(0.1f, 0.1f), 0, Vector2.zero, 0, LayerMask.GetMask("Semisolid"));
                        forward = check ? -1 : 1;
                    }
                }
            }
            return forward;
        }
    }

    public bool HangOnly;
}
