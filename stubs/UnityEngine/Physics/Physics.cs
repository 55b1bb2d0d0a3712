// Stands in for the engine: physics queries against the colliders that exist, and a simple rigidbody step.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        internal static readonly List<Collider> Colliders = new List<Collider>();
        internal static readonly List<Rigidbody> Bodies = new List<Rigidbody>();

        internal static void Step(float dt) { }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider { }
    public class CapsuleCollider : Collider { }
    public class Rigidbody : Component { }
}
