/*
 * The Strike helpers cast a collider in place, with a zero direction, to find overlapping objects.
 * They skip the caller's own transform and use the Health components found. The results go into
 * one static buffer of 16, so at most 16 overlaps are seen per call. The int-returning overload
 * hurts each Health not already in the struck list and records it there.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AttackExtentions
{

    static readonly RaycastHit2D[] hit = new RaycastHit2D[16];
    public static List<Health> Strike(this MonoBehaviour source, Collider2D collider)
    {
        var hits = new List<Health>();
        var hitCount = collider.Cast(Vector2.zero, hit);
        for (int i = 0; i < hitCount; i++)
        {
            if(hit[i].transform != source.transform)
            {
                var health = hit[i].transform.GetComponent<Health>();
                if (health)
                {
                    hits.Add(health);
                }
            }
            
        }

        return hits;
    }
    /// <summary>
    /// Uses fixed values of 20 stun frames and no horizontal knockback.
    /// </summary>
    public static bool Strike(this MonoBehaviour source, Collider2D collider, int damage)
    {
        return Strike(source, collider, new AttackData() { Damage = damage, Source = source.gameObject, StunFrames = 20, ForceAndDirection = 0 }, new List<Health>()) > 0;
    }

    /// <summary>
    /// Reusing one struck list across calls lets a multi-frame attack hurt each target once.
    /// impactPoint is overwritten by each new hit, so it ends up holding the last one.
    /// </summary>
    public static int Strike(this MonoBehaviour source, Collider2D collider, AttackData data, List<Health> struck = null)
    {
        if(struck == null)
        {
            struck = new List<Health>();
        }
        var hits = 0;
        var hitCount = collider.Cast(Vector2.zero, hit);
        for (int i = 0; i < hitCount; i++)
        {
            if (hit[i].transform != source.transform)
            {
                var health = hit[i].transform.GetComponent<Health>();
                if (health && !struck.Contains(health))
                {
                    health.Hurt(data);
                    struck.Add(health);
                    hits++;
                    data.impactPoint = hit[i].point;
                }
            }
        }

        return hits;
    }

}
