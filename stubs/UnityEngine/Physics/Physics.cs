// Stands in for the engine: physics queries against the colliders that exist, and a simple rigidbody step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        internal static readonly List<Collider> Colliders = new List<Collider>();
        internal static readonly List<Rigidbody> Bodies = new List<Rigidbody>();
        static readonly bool[,] s_IgnoredLayers = new bool[32, 32];
        static readonly HashSet<(Collider, Collider)> s_IgnoredPairs = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
            => s_IgnoredLayers[layer1, layer2] = s_IgnoredLayers[layer2, layer1] = ignore;

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) { s_IgnoredPairs.Add((collider1, collider2)); s_IgnoredPairs.Add((collider2, collider1)); }
            else { s_IgnoredPairs.Remove((collider1, collider2)); s_IgnoredPairs.Remove((collider2, collider1)); }
        }

        /// <summary>Poses are read straight from the transforms, so there is nothing to sync.</summary>
        public static void SyncTransforms() { }

        internal static bool Collides(Collider a, Collider b)
            => !s_IgnoredLayers[a.gameObject.layer & 31, b.gameObject.layer & 31] && !s_IgnoredPairs.Contains((a, b));

        /// <summary>
        /// The trigger setting is never read, so colliders are never filtered as triggers the way
        /// Unity filters them.
        /// </summary>
        static IEnumerable<Collider> Query(int layerMask, QueryTriggerInteraction triggers)
        {
            foreach (Collider c in Colliders.ToArray())
                if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0)
                    yield return c;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
                                   QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCast(origin, 0f, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask,
                                   QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>Sweeps a sphere along a ray (sphere tracing against each collider's distance field);
        /// colliders the sphere starts inside are skipped, as the engine does.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
                                      int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            // Caps the sweep at 100000 metres, whereas Unity's query can reach any distance,
            // including infinity.
            maxDistance = Math.Min(maxDistance, 1e5f);
            bool found = false;
            foreach (Collider c in Query(layerMask, queryTriggerInteraction))
            {
                if (!c.MayTouch(origin, dir, maxDistance, radius) || c.Distance(origin) <= radius) continue;
                float t = 0f;
                for (int i = 0; i < 256 && t <= maxDistance; i++)
                {
                    float d = c.Distance(origin + dir * t) - radius;
                    if (d < 1e-3f)
                    {
                        if (!found || t < hitInfo.distance)
                        {
                            Vector3 at = origin + dir * t;
                            hitInfo = new RaycastHit { collider = c, distance = t, normal = c.Normal(at), point = radius > 0f ? c.ClosestPoint(at) : at };
                            found = true;
                        }
                        break;
                    }
                    t += Math.Max(d, 1e-3f);
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask,
                                               QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var list = new List<Collider>();
            foreach (Collider c in Query(layerMask, queryTriggerInteraction))
                if (!c.Beyond(position, radius) && c.Distance(position) <= radius) list.Add(c);
            return list.ToArray();
        }

        /// <summary>True if any collider reaches into the box (tested at its corners, edge and face middles and centre).</summary>
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask,
                                    QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            foreach (Collider c in Query(layerMask, queryTriggerInteraction))
            {
                if (c.Beyond(center, halfExtents.magnitude)) continue;
                // Only 27 sample points of the box are tested, so a collider thin enough to fall
                // between them is missed; Unity tests the whole box volume.
                for (int x = -1; x <= 1; x++)
                    for (int y = -1; y <= 1; y++)
                        for (int z = -1; z <= 1; z++)
                            if (c.Distance(center + orientation * Vector3.Scale(halfExtents, new Vector3(x, y, z))) <= 0f) return true;
            }
            return false;
        }

        /// <summary>One fixed step: every dynamic body integrates, then is pushed out of what it hits.</summary>
        internal static void Step(float dt)
        {
            Steady(true);
            try
            {
                foreach (Rigidbody rb in Bodies.ToArray())
                    if (!rb.m_Destroyed && !rb.isKinematic && rb.gameObject.activeInHierarchy) rb.Integrate(dt);
            }
            finally { Steady(false); }
        }

        /// <summary>While steady (a step with no script running), bounds are kept until their body moves.</summary>
        static readonly Dictionary<Collider, (Vector3, float)> s_Bounds = new Dictionary<Collider, (Vector3, float)>();
        static bool s_Steady;

        internal static void Steady(bool on) { s_Steady = on; s_Bounds.Clear(); }

        internal static void Moved(Collider[] colliders)
        {
            foreach (Collider c in colliders) s_Bounds.Remove(c);
        }

        internal static void Bound(Collider c, out Vector3 center, out float radius)
        {
            if (!s_Steady) { c.Bound(out center, out radius); return; }
            if (!s_Bounds.TryGetValue(c, out var b)) { c.Bound(out b.Item1, out b.Item2); s_Bounds[c] = b; }
            (center, radius) = b;
        }
    }
}
