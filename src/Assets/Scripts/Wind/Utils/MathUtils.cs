/*
 * Small 2D geometry helpers: angles to and from vectors, closest points on a segment or a box
 * collider, screen-to-world conversion, and an explosion force whose strength falls with distance.
 */
using UnityEngine;

namespace Assets.Scripts.Wind.Utils
{
    public static class MathUtils
    {
        public static bool V2Equal(Vector2 a, Vector2 b)
        {
            return Mathf.Abs(a.x - b.x) < 0.0001f && Mathf.Abs(a.y - b.y) < 0.0001f;
        }

        public static Vector2 GetForce(float angle, float force)
        {
            var rad = angle * Mathf.Deg2Rad;
            // Angle 0 with force 1200 gives (1200, 0); angle 90 gives about (0, 1200).
            return new Vector2(Mathf.Cos(rad) * force, Mathf.Sin(rad) * force);
        }

        public static float GetAngleFromVector(Vector2 v)
        {
            return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
        }

        public static Vector3 CanvasToWorldPostion(RectTransform canvas, Camera camera, Vector3 position)
        {
            var world = camera.ScreenToWorldPoint(position);
            world.z = 0;
            return world;
        }

        public static Vector3 GetClosetPointToGOwithBoxCollider(Vector3 point, GameObject go)
        {
            var box = go.GetComponent<BoxCollider2D>();
            // Clamping in the collider's local space keeps the result inside a rotated or scaled
            // box; the local z is kept as it is.
            var local = go.transform.InverseTransformPoint(point);
            var min = box.offset - box.size / 2;
            var max = box.offset + box.size / 2;
            return go.transform.TransformPoint(new Vector3(Mathf.Clamp(local.x, min.x, max.x), Mathf.Clamp(local.y, min.y, max.y), local.z));
        }

        public static Vector2 GetClosestPointOnLineSegment(Vector2 a, Vector2 b, Vector2 point)
        {
            var ab = b - a;
            var length = Vector2.Dot(ab, ab);
            if (length <= 0) return a;

            // Example: a (0,0), b (4,0) and point (6,3) give a projection of 24/16 = 1.5, which
            // clamps to 1 and returns b. A zero-length segment returns a.
            return a + Mathf.Clamp01(Vector2.Dot(point - a, ab) / length) * ab;
        }
    }

    public static class Rigidbody2DExtensions
    {
        public static void AddExpExplosionForce(this Rigidbody2D body, Vector3 explosionPosition, float explosionForce, float explosionRadius, float upwardsModifier)
        {
            Vector2 position = body.transform.position;
            Vector2 center = explosionPosition;
            var distance = Vector2.Distance(position, center);
            if (distance >= explosionRadius) return;

            center.y -= upwardsModifier;
            // Strength falls linearly: radius 4 at distance 1 gives 0.75 of explosionForce.
            // Lowering the centre by upwardsModifier tilts the push upward.
            body.AddForce((position - center).normalized * explosionForce * (1 - distance / explosionRadius));
        }
    }
}
