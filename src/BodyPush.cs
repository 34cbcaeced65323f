/*
 * Creates a detached trigger object that follows a Mobile every physics step and tracks the other
 * BodyPush triggers it overlaps. GetPush turns the first tracked overlap into a horizontal push
 * away from it. The object destroys itself once its target is gone.
 */
using System.Collections.Generic;
using UnityEngine;

public class BodyPush : MonoBehaviour
{
    Mobile target;

    List<BodyPush> activeCollisions = new List<BodyPush>();

    float weight = 1;
    float radius = 1;

    /// <summary>
    /// Example: equal weights, centers closer than the sum of the radii, and the other body to the
    /// left give 2 × 1 × 1.1 = 2.2. A body heavier than 1.8 times the other gets 0. A null or
    /// destroyed entry is removed instead, and that call returns 0.
    /// </summary>
    public float GetPush()
    {
        if (activeCollisions.Count > 0)
        {
            if (activeCollisions[0] && activeCollisions[0].transform)
            {
                var collision = activeCollisions[0];
                var cWeight = collision.weight;
                if (cWeight * 1.8f < weight)
                {
                    return 0;
                }
                var delta = Mathf.Abs( collision.transform.position.x - transform.position.x);
                if(delta < radius + collision.radius)
                {
                    delta = 1.1f;
                }
                else
                {
                    delta = 0.75f;
                }
                if (collision.transform.position.x < transform.position.x)
                {
                    return 2 * cWeight/weight  * delta;
                }
                else
                {
                    return -2 * cWeight / weight * delta;
                }
            }
            else
            {
                activeCollisions.RemoveAt(0);
            }
        }

        return 0;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Colliders without a BodyPush add a null entry, which GetPush later removes.
        var bodyPush = collision.transform.GetComponent<BodyPush>();
        if (activeCollisions.Contains(bodyPush))
            return;
        activeCollisions.Add(bodyPush);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        activeCollisions.Remove(collision.transform.GetComponent<BodyPush>());
    }
    private void FixedUpdate()
    {
        if (target)
        {
            transform.position = target.transform.position;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public static BodyPush Create(Mobile mobile)
    {
        GameObject child = new GameObject("Push");
        child.transform.SetParent(mobile.transform);
        child.transform.SetParent(null);
        child.layer = LayerMask.NameToLayer("BodyPush");
        var bp = child.AddComponent<BodyPush>();
        bp.target = mobile;
        // Clamping the weight keeps the ratio in GetPush between 1/6 and 6.
        bp.weight =  Mathf.Clamp(mobile.GetComponent<Health>().weight, 0.5f, 3);
        bp.radius = mobile.radius * 0.5f;
        var bc = child.AddComponent<BoxCollider2D>();
        bc.size = new Vector2(mobile.radius * 1.5f, mobile.radius * 1.5f);
        bc.isTrigger = true;
        var rb = child.AddComponent<Rigidbody2D>();
        // The kinematic rigidbody lets the trigger raise its callbacks while it is moved by
        // setting its transform.
        rb.bodyType = RigidbodyType2D.Kinematic;

        return bp;
    }
}
