// Stands in for the engine: collider shapes, each answering distance queries in world space.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only Minimum and Maximum are named; Unity's Average (0) and Multiply (1) are missing, so the
    /// unset value 0 of a new material has no name here.
    /// </summary>
    public enum PhysicsMaterialCombine { Minimum = 2, Maximum = 3 }

    public sealed class PhysicsMaterial : Object
    {
        public PhysicsMaterial(string name) { this.name = name; }
        public float dynamicFriction { get; set; }
        public float staticFriction { get; set; }
        public float bounciness { get; set; }
        public PhysicsMaterialCombine frictionCombine { get; set; }
        public PhysicsMaterialCombine bounceCombine { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public PhysicsMaterial sharedMaterial { get; set; }

        internal bool Live => enabled && !m_Destroyed && gameObject.activeInHierarchy;

        /// <summary>Signed distance from a world point to the surface, negative inside.</summary>
        internal virtual float Distance(Vector3 p) => float.PositiveInfinity;

        /// <summary>A world sphere that holds the shape.</summary>
        internal virtual void Bound(out Vector3 center, out float radius) { center = transform.position; radius = float.PositiveInfinity; }

        /// <summary>Points of the shape used to find where it overlaps others.</summary>
        internal virtual Vector3[] Probes() => new[] { transform.position };
        internal virtual float ProbeRadius => 0f;

        /// <summary>True when the shape's bound and the sphere (c, r) are apart, so no probe within that sphere reaches it.</summary>
        internal bool Beyond(Vector3 c, float r)
        {
            Physics.Bound(this, out Vector3 b, out float rb);
            r += rb + 1e-3f;
            return (c - b).sqrMagnitude > r * r;
        }

        internal bool MayTouch(Vector3 origin, Vector3 dir, float length, float radius)
        {
            Bound(out Vector3 c, out float r);
            if (float.IsInfinity(r)) return true;
            float t = Mathf.Clamp(Vector3.Dot(c - origin, dir), 0f, length);
            return (origin + dir * t - c).sqrMagnitude <= (r + radius) * (r + radius);
        }

        internal Vector3 Normal(Vector3 p)
        {
            const float e = 1e-3f;
            var n = new Vector3(Distance(p + new Vector3(e, 0f, 0f)) - Distance(p - new Vector3(e, 0f, 0f)),
                                Distance(p + new Vector3(0f, e, 0f)) - Distance(p - new Vector3(0f, e, 0f)),
                                Distance(p + new Vector3(0f, 0f, e)) - Distance(p - new Vector3(0f, 0f, e)));
            return n.normalized;
        }

        /// <summary>The point on the collider nearest to <paramref name="position"/> (itself when inside).</summary>
        public virtual Vector3 ClosestPoint(Vector3 position)
        {
            float d = Distance(position);
            return d <= 0f ? position : position - Normal(position) * d;
        }

        internal static float MaxAbs(Vector3 s) => Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));

        internal static float Segment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float t = ab.sqrMagnitude < 1e-12f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude);
            return (p - (a + ab * t)).magnitude;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        Vector3 Half => Vector3.Scale(size * 0.5f, transform.lossyScale);

        internal override float Distance(Vector3 p)
        {
            Vector3 h = Half, l = Quaternion.Inverse(transform.rotation) * (p - transform.TransformPoint(center));
            var q = new Vector3(Math.Abs(l.x) - Math.Abs(h.x), Math.Abs(l.y) - Math.Abs(h.y), Math.Abs(l.z) - Math.Abs(h.z));
            return Vector3.Max(q, Vector3.zero).magnitude + Math.Min(Math.Max(q.x, Math.Max(q.y, q.z)), 0f);
        }

        internal override void Bound(out Vector3 c, out float r) { c = transform.TransformPoint(center); r = Half.magnitude; }

        internal override Vector3[] Probes()
        {
            var list = new Vector3[9];
            Vector3 h = size * 0.5f;
            list[8] = transform.TransformPoint(center);
            for (int i = 0; i < 8; i++)
                list[i] = transform.TransformPoint(center + Vector3.Scale(h, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
            return list;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override float Distance(Vector3 p) => (p - transform.TransformPoint(center)).magnitude - radius * MaxAbs(transform.lossyScale);
        internal override void Bound(out Vector3 c, out float r) { c = transform.TransformPoint(center); r = radius * MaxAbs(transform.lossyScale); }
        internal override Vector3[] Probes() => new[] { transform.TransformPoint(center) };
        internal override float ProbeRadius => radius * MaxAbs(transform.lossyScale);
    }

    /// <summary>A capsule along its direction axis (0 = X, 1 = Y, 2 = Z).</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal void Ends(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale, axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float along = Math.Abs(s[direction]);
            r = radius * Math.Max(Math.Abs(s[(direction + 1) % 3]), Math.Abs(s[(direction + 2) % 3]));
            float half = Math.Max(0f, height * along * 0.5f - r);
            Vector3 c = transform.TransformPoint(center), w = transform.rotation * axis;
            a = c - w * half;
            b = c + w * half;
        }

        internal override float Distance(Vector3 p) { Ends(out Vector3 a, out Vector3 b, out float r); return Segment(p, a, b) - r; }
        internal override void Bound(out Vector3 c, out float r) { Ends(out Vector3 a, out Vector3 b, out float cr); c = (a + b) * 0.5f; r = (b - a).magnitude * 0.5f + cr; }
        internal override Vector3[] Probes() { Ends(out Vector3 a, out Vector3 b, out _); return new[] { a, (a + b) * 0.5f, b }; }
        internal override float ProbeRadius { get { Ends(out _, out _, out float r); return r; } }
    }

    /// <summary>Collides against the terrain's heights below and above its square.</summary>
    public class TerrainCollider : Collider
    {
        internal TerrainData terrainData { get; set; }

        internal override float Distance(Vector3 p)
        {
            if (terrainData == null || !terrainData.Inside(p - transform.position)) return float.PositiveInfinity;
            Vector3 l = p - transform.position;
            float h = terrainData.Height(l.x, l.z);
            float gx = terrainData.Height(l.x + 0.5f, l.z) - terrainData.Height(l.x - 0.5f, l.z);
            float gz = terrainData.Height(l.x, l.z + 0.5f) - terrainData.Height(l.x, l.z - 0.5f);
            return (l.y - h) / (float)Math.Sqrt(1f + gx * gx + gz * gz);
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 l = position - transform.position;
            return terrainData == null || l.y <= terrainData.Height(l.x, l.z) ? position
                : new Vector3(position.x, transform.position.y + terrainData.Height(l.x, l.z), position.z);
        }
    }
}
