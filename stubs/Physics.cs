// Stands in for the Unity engine's 2D physics: queries over the circle colliders of active objects, and contact
// messages when two of them begin to overlap. There is no solid response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }

        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        /// <summary>
        /// Only the transform position is used, with no offset, and the radius is never scaled;
        /// Unity's CircleCollider2D adds its offset and scales the radius by the transform's scale.
        /// </summary>
        internal Vector2 Center { get { return transform.position; } }
    }

    public class Collision2D
    {
        /// <summary>The other collider in the contact.</summary>
        public Collider2D collider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        internal static HashSet<(CircleCollider2D, CircleCollider2D)> touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();

        static IEnumerable<CircleCollider2D> Colliders(int layerMask)
        {
            return Engine.objects.Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0)
                .SelectMany(o => o.components).OfType<CircleCollider2D>().Where(c => c.enabled);
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
        {
            int count = 0;
            foreach (var c in Colliders(layerMask).Where(c => Vector2.Distance(c.Center, point) <= radius + c.radius))
            {
                if (count == results.Length) break;
                results[count++] = c;
            }
            return count;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hits = new RaycastHit2D[1];
            RaycastNonAlloc(origin, direction, hits, distance, layerMask);
            return hits[0];
        }

        /// <summary>The hits along the ray, nearest first. A collider holding the origin is hit at distance 0.</summary>
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            var d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Colliders(layerMask))
            {
                var m = origin - c.Center;
                float b = Vector2.Dot(m, d), inside = m.sqrMagnitude - c.radius * c.radius;
                if (inside <= 0)
                {
                    hits.Add(new RaycastHit2D { collider = c, distance = 0 });
                    continue;
                }
                float discriminant = b * b - inside;
                if (b > 0 || discriminant < 0) continue;
                float t = -b - Mathf.Sqrt(discriminant);
                if (t <= distance) hits.Add(new RaycastHit2D { collider = c, distance = t });
            }
            int count = Math.Min(results.Length, hits.Count);
            hits.OrderBy(h => h.distance).Take(count).ToList().CopyTo(results);
            return count;
        }

        /// <summary>Each pair that begins to overlap gets OnTriggerEnter2D, when either is a trigger, or OnCollisionEnter2D, on both sides.</summary>
        internal static void Step()
        {
            // Any two enabled circle colliders on active objects can start a contact here, while
            // Unity reports a contact only when at least one of the pair has a Rigidbody2D.
            var all = Colliders(-1).OrderBy(c => c.id).ToList();
            var now = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            var entered = new List<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    var pair = (all[i], all[j]);
                    if (Vector2.Distance(all[i].Center, all[j].Center) >= all[i].radius + all[j].radius) continue;
                    now.Add(pair);
                    if (!touching.Contains(pair)) entered.Add(pair);
                }
            touching = now;
            foreach (var (a, b) in entered)
            {
                Contact(a, b, a.isTrigger || b.isTrigger);
                Contact(b, a, a.isTrigger || b.isTrigger);
            }
        }

        static void Contact(Collider2D self, Collider2D other, bool trigger)
        {
            foreach (var behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (trigger) Messages.Send(behaviour, "OnTriggerEnter2D", other);
                else Messages.Send(behaviour, "OnCollisionEnter2D", new Collision2D { collider = other });
            }
        }
    }
}
