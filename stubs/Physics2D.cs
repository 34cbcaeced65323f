// Stand-in for the engine's 2D physics: colliders, shape and ray queries, the layer tables and the
// trigger messages, sent only where at least one of the two colliders has a Rigidbody2D. Nothing is
// simulated: bodies only group colliders, and colliders do not rotate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider ? collider.transform : null;
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct LayerMask
    {
        // The project's layer names: filled by the host, kept across resets.
        static readonly string[] names = new string[32];

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public static string LayerToName(int layer) => names[layer] ?? "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        public static void SetLayerName(int layer, string layerName) => names[layer] = layerName;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>
        /// How a box (centre c, half size h) moving along the unit vector d for dist meets this collider;
        /// a zero d is an overlap test.
        /// </summary>
        internal abstract RaycastHit2D Sweep(Vector2 c, Vector2 h, Vector2 d, float dist);

        internal Rigidbody2D Body => GetComponentInParent<Rigidbody2D>();

        /// <summary>
        /// Every hit, nearest first, skipping this collider and those of its object or body. Box
        /// colliders only.
        /// </summary>
        public int Cast(Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity)
        {
            // Without a filter the cast sees the layers its own layer collides with.
            ((BoxCollider2D)this).Box(out var c, out var h);
            var hits = Physics2D.Query(c, h, direction, distance, ~Physics2D.ignored[gameObject.layer], this);
            int count = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, count);
            return count;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal void Box(out Vector2 centre, out Vector2 half)
        {
            // TransformPoint mirrors the offset with the 180 degree turn used for facing.
            centre = transform.TransformPoint(offset);
            var scale = transform.lossyScale;
            half = new Vector2(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y)) * 0.5f;
        }

        internal override RaycastHit2D Sweep(Vector2 c, Vector2 h, Vector2 d, float dist)
        {
            Box(out var centre, out var half);
            return Physics2D.SweepBox(this, c, h, d, dist, centre, half);
        }
    }

    /// <summary>
    /// A one-sided surface (the slopes): met only from above while moving against its normal, which
    /// is perpendicular to each segment and points up. Overlap tests see it from both sides.
    /// </summary>
    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        internal override RaycastHit2D Sweep(Vector2 c, Vector2 h, Vector2 d, float dist)
        {
            var best = default(RaycastHit2D);
            for (int i = 0; i + 1 < points.Length; i++)
            {
                var hit = Physics2D.SweepEdge(this, c, h, d, dist, transform.TransformPoint(points[i] + offset), transform.TransformPoint(points[i + 1] + offset));
                if (hit && (!best || hit.distance < best.distance))
                {
                    best = hit;
                }
            }
            return best;
        }
    }

    public static class Physics2D
    {
        /// <summary>
        /// Contact tolerance: overlaps thinner than this count as touching, so a box resting on a
        /// surface can slide along it or leave it.
        /// </summary>
        const float Skin = 1e-4f;

        internal static readonly int[] ignored = new int[32];
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            var hits = BoxCastAll(origin, size, angle, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default;
        }

        /// <summary>
        /// Every hit, nearest first.
        /// </summary>
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            return Query(origin, new Vector2(Math.Abs(size.x), Math.Abs(size.y)) * 0.5f, direction, distance, layerMask, null).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            var hits = Query(origin, Vector2.zero, direction, distance, layerMask, null);
            return hits.Count > 0 ? hits[0] : default;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = -1) => Raycast(start, end - start, (end - start).magnitude, layerMask);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                ignored[layer1] |= 1 << layer2;
                ignored[layer2] |= 1 << layer1;
            }
            else
            {
                ignored[layer1] &= ~(1 << layer2);
                ignored[layer2] &= ~(1 << layer1);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (ignored[layer1] & 1 << layer2) != 0;

        /// <summary>
        /// Sends OnTriggerEnter2D / OnTriggerExit2D to both objects of each trigger pair, one of them
        /// on a Rigidbody2D, that starts or stops overlapping. Called by the frame loop after each fixed step.
        /// </summary>
        internal static void Step()
        {
            var live = Live();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                if (!live[i].isTrigger)
                {
                    continue;
                }
                for (int j = 0; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if ((!b.isTrigger || j > i) && !GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer) && Touching(a, b) && (a.Body != null || b.Body != null) && !Siblings(a, b))
                    {
                        now.Add(contacts.Contains((b, a)) ? (b, a) : (a, b));
                    }
                }
            }
            var old = contacts;
            contacts = now;
            foreach (var pair in old)
            {
                if (!now.Contains(pair))
                {
                    Send("OnTriggerExit2D", pair.Item1, pair.Item2);
                }
            }
            foreach (var pair in new List<(Collider2D, Collider2D)>(now))
            {
                if (!old.Contains(pair))
                {
                    Send("OnTriggerEnter2D", pair.Item1, pair.Item2);
                }
            }
        }

        internal static void ResetState() => contacts.Clear();

        static void Send(string message, Collider2D a, Collider2D b)
        {
            // A destroyed side gets nothing; an inactive one is skipped by SendEngineMessage.
            if (a)
            {
                a.gameObject.SendEngineMessage(message, b);
            }
            if (b)
            {
                b.gameObject.SendEngineMessage(message, a);
            }
        }

        static List<Collider2D> Live()
        {
            var live = new List<Collider2D>();
            foreach (var go in GameObject.All)
            {
                if (go.activeInHierarchy)
                {
                    foreach (var collider in go.GetComponents<Collider2D>())
                    {
                        if (collider.enabled)
                        {
                            live.Add(collider);
                        }
                    }
                }
            }
            return live;
        }

        static bool Siblings(Collider2D a, Collider2D b)
        {
            if (a.gameObject == b.gameObject)
            {
                return true;
            }
            var body = a.Body;
            return body != null && body == b.Body;
        }

        static bool Touching(Collider2D a, Collider2D b)
        {
            var box = a as BoxCollider2D ?? b as BoxCollider2D;
            if (box is null)
            {
                return false;
            }
            box.Box(out var c, out var h);
            return (box == a ? b : a).Sweep(c, h, Vector2.zero, 0);
        }

        /// <summary>
        /// Hits of a box (c, h; a zero h is a ray) on the layers of mask, nearest first. Triggers count.
        /// </summary>
        internal static List<RaycastHit2D> Query(Vector2 c, Vector2 h, Vector2 direction, float distance, int layerMask, Collider2D self)
        {
            var d = distance > 0 ? direction.normalized : Vector2.zero;
            var hits = new List<RaycastHit2D>();
            foreach (var other in Live())
            {
                if ((layerMask & 1 << other.gameObject.layer) != 0 && (self is null || !Siblings(self, other)))
                {
                    var hit = other.Sweep(c, h, d, distance);
                    if (hit)
                    {
                        hits.Add(hit);
                    }
                }
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        /// <summary>
        /// A box (o, he) moving along d meets the box (c, h): the slab test against the box grown by he.
        /// Starting inside gives distance 0 and the normal opposite d, as the engine does.
        /// </summary>
        internal static RaycastHit2D SweepBox(Collider2D collider, Vector2 o, Vector2 he, Vector2 d, float dist, Vector2 c, Vector2 h)
        {
            float[] os = { o.x, o.y }, ds = { d.x, d.y }, lo = { c.x - h.x - he.x, c.y - h.y - he.y }, hi = { c.x + h.x + he.x, c.y + h.y + he.y };
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 2; i++)
            {
                if (ds[i] == 0)
                {
                    if (os[i] <= lo[i] + Skin || os[i] >= hi[i] - Skin)
                    {
                        return default;
                    }
                    continue;
                }
                float t1 = (lo[i] - os[i]) / ds[i], t2 = (hi[i] - os[i]) / ds[i];
                if (t1 > t2)
                {
                    var t = t1;
                    t1 = t2;
                    t2 = t;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    axis = i;
                }
                exit = Math.Min(exit, t2);
            }
            if (enter >= exit || exit <= Skin || enter > dist)
            {
                return default;
            }
            var inside = axis < 0 || enter < -Skin;
            enter = Math.Max(enter, 0);
            var at = o + d * enter;
            // The middle of where the two boxes meet: on the touching face, or the shared area.
            var point = new Vector2((Math.Max(at.x - he.x, c.x - h.x) + Math.Min(at.x + he.x, c.x + h.x)) * 0.5f,
                (Math.Max(at.y - he.y, c.y - h.y) + Math.Min(at.y + he.y, c.y + h.y)) * 0.5f);
            var normal = inside ? -d : axis == 0 ? new Vector2(-Math.Sign(d.x), 0) : new Vector2(0, -Math.Sign(d.y));
            return new RaycastHit2D { collider = collider, point = point, normal = normal, distance = enter };
        }

        /// <summary>
        /// A box (c, h) moving along d meets the segment a-b from above: the box's lowest corner reaches
        /// the segment, or an end of the segment reaches a face of the box.
        /// </summary>
        internal static RaycastHit2D SweepEdge(Collider2D collider, Vector2 c, Vector2 h, Vector2 d, float dist, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            var crossing = SweepBox(collider, a, Vector2.zero, ab.normalized, ab.magnitude, c, h);
            var overlap = crossing ? new RaycastHit2D { collider = collider, point = crossing.point, normal = -d } : default;
            var n = new Vector2(-ab.y, ab.x).normalized;
            if (n.y < 0)
            {
                n = -n;
            }
            float dn = Vector2.Dot(d, n);
            if (d == Vector2.zero)
            {
                return overlap;
            }
            if (dn >= 0 || Vector2.Dot(c - a, n) < 0)
            {
                return default;
            }
            var corner = c + new Vector2(n.x > 0 ? -h.x : h.x, n.y > 0 ? -h.y : h.y);
            float sunk = -Vector2.Dot(corner - a, n);
            if (crossing && sunk > Skin)
            {
                return overlap;
            }
            var best = default(RaycastHit2D);
            if (sunk <= Skin)
            {
                float t = Math.Max(0, sunk / dn);
                var p = corner + d * t;
                float u = Vector2.Dot(p - a, ab) / ab.sqrMagnitude;
                if (u >= 0 && u <= 1 && t <= dist)
                {
                    best = new RaycastHit2D { collider = collider, point = p, normal = n, distance = t };
                }
            }
            foreach (var end in new[] { a, b })
            {
                var hit = SweepBox(collider, end, Vector2.zero, -d, dist, c, h);
                if (hit && (!best || hit.distance < best.distance))
                {
                    best = new RaycastHit2D { collider = collider, point = end, normal = -hit.normal, distance = hit.distance };
                }
            }
            return best;
        }
    }
}
