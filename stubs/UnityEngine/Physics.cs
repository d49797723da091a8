// Stand-in for the Unity engine (not Unity): plain 2D physics. Bodies fall, are pushed and stop where they first
// touch a solid collider; collider shapes are axis-aligned bounds; contacts send the collision and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1;
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1;
        public float drag { get; set; }

        public void AddForce(Vector2 force) { velocity += force / mass * Time.fixedDeltaTime; }
    }

    public sealed class ConstantForce2D : Behaviour
    {
        public Vector2 force { get; set; }
    }

    public class Joint2D : Behaviour
    {
    }

    public sealed class DistanceJoint2D : Joint2D
    {
    }

    public sealed class HingeJoint2D : Joint2D
    {
    }

    public struct Bounds
    {
        public Vector2 min;
        public Vector2 max;

        public Vector3 center { get { return (min + max) / 2; } }
        public Vector3 size { get { return max - min; } }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal virtual Vector2[] Corners() { return new Vector2[0]; }

        public Bounds bounds
        {
            get
            {
                var points = Corners().Select(c => (Vector2)transform.TransformPoint(c + offset)).ToArray();
                return new Bounds
                {
                    min = new Vector2(points.Min(p => p.x), points.Min(p => p.y)),
                    max = new Vector2(points.Max(p => p.x), points.Max(p => p.y)),
                };
            }
        }

        internal static Vector2[] Box(Vector2 size)
        {
            float x = size.x / 2, y = size.y / 2;
            return new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2[] Corners() { return Box(size); }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = Box(Vector2.one);

        internal override Vector2[] Corners() { return points; }
    }

    public class Collision2D
    {
        public Collision2D(Collider2D collider) { this.collider = collider; }

        public Collider2D collider { get; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit2D
    {
        /// <summary>
        /// Only the collider is filled in here. Unity's RaycastHit2D also gives the point, normal
        /// and distance of the hit.
        /// </summary>
        public Collider2D collider { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public class Physics2D
    {
        private const float Touch = 0.001f;
        public static Vector2 gravity = new Vector2(0, -9.81f);
        internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        private static IEnumerable<Collider2D> Live()
        {
            return Engine.colliders.Where(c => c.enabled && !c.destroyed && Engine.IsLive(c.gameObject)).ToList();
        }

        private static bool Overlap(Bounds a, Bounds b, float margin)
        {
            return a.min.x <= b.max.x + margin && b.min.x <= a.max.x + margin && a.min.y <= b.max.y + margin && b.min.y <= a.max.y + margin;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            var hit = new RaycastHit2D();
            var best = float.MaxValue;
            var dir = direction.normalized;
            foreach (var col in Live())
            {
                var b = col.bounds;
                float enter;
                if (dir == Vector2.zero)
                {
                    if (!Overlap(b, new Bounds { min = origin, max = origin }, 0)) continue;
                    enter = 0;
                }
                else
                {
                    float t0 = 0, t1 = distance;
                    if (!Slab(origin.x, dir.x, b.min.x, b.max.x, ref t0, ref t1) || !Slab(origin.y, dir.y, b.min.y, b.max.y, ref t0, ref t1)) continue;
                    enter = t0;
                }
                if (enter < best)
                {
                    best = enter;
                    hit = new RaycastHit2D { collider = col };
                }
            }
            return hit;
        }

        private static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-8f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            t0 = Math.Max(t0, Math.Min(a, b));
            t1 = Math.Min(t1, Math.Max(a, b));
            return t0 <= t1;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return Live().Where(c =>
            {
                var b = c.bounds;
                var nearest = new Vector2(Math.Clamp(point.x, b.min.x, b.max.x), Math.Clamp(point.y, b.min.y, b.max.y));
                return (nearest - point).magnitude <= radius;
            }).ToArray();
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB)
        {
            var area = new Bounds
            {
                min = new Vector2(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y)),
                max = new Vector2(Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y)),
            };
            return Live().Where(c => Overlap(c.bounds, area, 0)).ToArray();
        }

        internal static void Simulate(float step)
        {
            var live = Live().ToList();
            foreach (var body in Engine.bodies.ToList())
            {
                if (body.destroyed || !Engine.IsLive(body.gameObject)) continue;
                // In this stub, a body with any enabled joint is held still with zero velocity. In
                // Unity, the joint constrains the body toward its connected body.
                if (body.GetComponents<Joint2D>().Any(j => j.enabled))
                {
                    body.velocity = Vector2.zero;
                    continue;
                }
                if (!body.isKinematic)
                {
                    var v = body.velocity + gravity * body.gravityScale * step;
                    foreach (var force in body.GetComponents<ConstantForce2D>().Where(f => f.enabled)) v += force.force / body.mass * step;
                    body.velocity = v * (1 / (1 + body.drag * step));
                }
                var delta = body.velocity * step;
                if (delta == Vector2.zero) continue;
                var hitTime = body.isKinematic ? 1f : TimeOfImpact(body, delta, live);
                // On impact the body stops dead here, with its velocity zeroed. Unity resolves the
                // contact instead, so bodies can slide or bounce.
                if (hitTime < 1f)
                {
                    delta *= hitTime;
                    body.velocity = Vector2.zero;
                }
                body.transform.position += (Vector3)delta;
            }
            UpdateContacts(live);
        }

        private static float TimeOfImpact(Rigidbody2D body, Vector2 delta, List<Collider2D> live)
        {
            var mine = live.Where(c => !c.isTrigger && c.attachedRigidbody == body).Select(c => c.bounds).ToList();
            var best = 1f;
            foreach (var other in live.Where(c => !c.isTrigger && c.attachedRigidbody != body))
            {
                var b = other.bounds;
                foreach (var a in mine)
                {
                    float enter = float.MinValue, exit = float.MaxValue;
                    if (!Axis(a.min.x, a.max.x, b.min.x, b.max.x, delta.x, ref enter, ref exit)) continue;
                    if (!Axis(a.min.y, a.max.y, b.min.y, b.max.y, delta.y, ref enter, ref exit)) continue;
                    if (enter <= exit && enter >= -1e-4f && enter < best) best = Math.Max(0, enter);
                }
            }
            return best;
        }

        private static bool Axis(float aMin, float aMax, float bMin, float bMax, float d, ref float enter, ref float exit)
        {
            if (Math.Abs(d) < 1e-9f) return aMax > bMin && aMin < bMax;
            var e0 = d > 0 ? (bMin - aMax) / d : (bMax - aMin) / d;
            var e1 = d > 0 ? (bMax - aMin) / d : (bMin - aMax) / d;
            enter = Math.Max(enter, e0);
            exit = Math.Min(exit, e1);
            return true;
        }

        private static void UpdateContacts(List<Collider2D> live)
        {
            var bounds = live.Select(c => c.bounds).ToList();
            var bodies = live.Select(c => c.attachedRigidbody).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (var i = 0; i < live.Count; i++)
            {
                for (var j = i + 1; j < live.Count; j++)
                {
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    if ((ra == null && rb == null) || ra == rb) continue;
                    if (Overlap(bounds[i], bounds[j], Touch)) now.Add((live[i], live[j]));
                }
            }
            foreach (var pair in now.Where(p => !contacts.Contains(p)).ToList())
            {
                contacts.Add(pair);
                var (a, b) = pair;
                if (a.isTrigger || b.isTrigger)
                {
                    Engine.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                    Engine.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    Engine.SendToObject(a.gameObject, "OnCollisionEnter2D", new Collision2D(b));
                    Engine.SendToObject(b.gameObject, "OnCollisionEnter2D", new Collision2D(a));
                }
            }
            foreach (var pair in contacts.Where(p => !now.Contains(p)).ToList())
            {
                contacts.Remove(pair);
                var (a, b) = pair;
                // No OnTriggerExit2D is sent here when a trigger pair separates, and no Stay
                // messages are sent. Unity sends both.
                if (a.isTrigger || b.isTrigger) continue;
                Engine.SendToObject(a.gameObject, "OnCollisionExit2D", new Collision2D(b));
                Engine.SendToObject(b.gameObject, "OnCollisionExit2D", new Collision2D(a));
            }
        }
    }
}
