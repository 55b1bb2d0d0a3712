// Stands in for the engine: rigidbodies (semi-implicit Euler with push-out contacts) and the character controller.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyInterpolation { None, Interpolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
    }

    /// <summary>
    /// Only the other collider and the relative velocity are kept here, whereas Unity's Collision
    /// also carries contact points, impulse and the other rigidbody.
    /// </summary>
    public sealed class Collision
    {
        internal Collision(Collider other, Vector3 relativeVelocity) { collider = other; this.relativeVelocity = relativeVelocity; }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Vector3 relativeVelocity { get; }
    }

    public sealed class Rigidbody : Component
    {
        Vector3 m_Velocity, m_Spin, m_Push, m_Twist;
        Dictionary<Collider, Vector3> m_Touching = new Dictionary<Collider, Vector3>();

        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float linearDamping { get; set; }
        public float angularDamping { get; set; } = 0.05f;
        /// <summary>
        /// Defaults to the body's local origin and is never worked out from the colliders, whereas
        /// Unity computes the centre of mass from the attached colliders until it is set.
        /// </summary>
        public Vector3 centerOfMass { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        /// <summary>
        /// Stored but never read; every body is instead split into up to 16 sub-moves by its speed,
        /// whatever mode Unity would have been given.
        /// </summary>
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 linearVelocity { get => m_Velocity; set => m_Velocity = value; }
        public Vector3 angularVelocity { get => m_Spin; set => m_Spin = value; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        Vector3 WorldCenter => transform.position + transform.rotation * centerOfMass;

        internal override void CloneFixup() => m_Touching = new Dictionary<Collider, Vector3>();

        /// <summary>
        /// Empty here: bodies in this stub never go to sleep, whereas Unity's WakeUp wakes a
        /// sleeping body.
        /// </summary>
        public void WakeUp() { }
        /// <summary>
        /// The rotation is written to the transform at once, whereas Unity applies MoveRotation
        /// during the next physics step.
        /// </summary>
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        /// <summary>Pushes add up and act at the next physics step, as in the engine.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => m_Push += Change(force, mode);
        /// <summary>A force-mode torque turns against the inertia of a solid box around the body's colliders.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode != ForceMode.Force) { m_Twist += mode == ForceMode.Acceleration ? torque * Time.fixedDeltaTime : torque; return; }
            Vector3 inertia = Inertia(), local = Quaternion.Inverse(transform.rotation) * torque;
            m_Twist += transform.rotation * new Vector3(local.x / inertia.x, local.y / inertia.y, local.z / inertia.z) * Time.fixedDeltaTime;
        }

        Vector3 Inertia()
        {
            Vector3 lo = Vector3.zero, hi = Vector3.zero;
            bool any = false;
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                Vector3 r = Vector3.one * c.ProbeRadius;
                foreach (Vector3 p in c.Probes())
                {
                    Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
                    lo = any ? Vector3.Min(lo, l - r) : l - r;
                    hi = any ? Vector3.Max(hi, l + r) : l + r;
                    any = true;
                }
            }
            Vector3 sz = any ? hi - lo : Vector3.one;
            float k = mass / 12f;
            return new Vector3(Math.Max(1e-4f, k * (sz.y * sz.y + sz.z * sz.z)), Math.Max(1e-4f, k * (sz.x * sz.x + sz.z * sz.z)),
                               Math.Max(1e-4f, k * (sz.x * sz.x + sz.y * sz.y)));
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - WorldCenter, force), mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint) => m_Velocity + Vector3.Cross(m_Spin, worldPoint - WorldCenter);

        /// <summary>Velocity change for a push; a force acts over one fixed step.</summary>
        Vector3 Change(Vector3 f, ForceMode mode)
        {
            if (isKinematic) return Vector3.zero;
            switch (mode)
            {
                case ForceMode.Force: return f * (Time.fixedDeltaTime / mass);
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                default: return f;
            }
        }

        internal void Integrate(float dt)
        {
            m_Velocity += m_Push;
            m_Spin += m_Twist;
            m_Push = m_Twist = Vector3.zero;
            if (useGravity) m_Velocity += Physics.gravity * dt;
            m_Velocity *= 1f / (1f + dt * linearDamping);
            m_Spin *= 1f / (1f + dt * angularDamping);
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) m_Velocity.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) m_Velocity.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) m_Velocity.z = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) m_Spin.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) m_Spin.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) m_Spin.z = 0f;

            Collider[] own = GetComponentsInChildren<Collider>();
            // Fast bodies move in short pieces so they do not pass through thin colliders.
            int steps = Math.Min(16, 1 + (int)(m_Velocity.magnitude * dt / 0.1f));
            var touching = new Dictionary<Collider, Vector3>();
            for (int s = 0; s < steps; s++)
            {
                transform.position += m_Velocity * (dt / steps);
                float angle = m_Spin.magnitude * dt / steps * Mathf.Rad2Deg;
                if (angle > 0f)
                {
                    // Turns about the centre of mass, which stays put.
                    Vector3 com = WorldCenter;
                    Quaternion turn = Quaternion.AngleAxis(angle, m_Spin);
                    transform.rotation = turn * transform.rotation;
                    transform.position = com + turn * (transform.position - com);
                }
                foreach (Collider mine in own)
                    if (mine.Live) PushOut(mine, own, touching);
            }
            Physics.Moved(own);
            foreach (var (other, hitVelocity) in touching)
                if (!m_Touching.ContainsKey(other) && other)
                {
                    // The scripts told may move anything.
                    Physics.Steady(false);
                    Vector3 rel = hitVelocity - (other.GetComponentInParent<Rigidbody>()?.m_Velocity ?? Vector3.zero);
                    Notify(gameObject, new Collision(other, rel));
                    if (own.Length > 0) Notify(other.gameObject, new Collision(own[0], -rel));
                    Physics.Steady(true);
                }
            m_Touching = touching;
        }

        void PushOut(Collider mine, Collider[] own, Dictionary<Collider, Vector3> touching)
        {
            mine.Bound(out Vector3 bc, out float br);
            foreach (Collider other in Physics.Colliders.ToArray())
            {
                if (!other.Live || Array.IndexOf(own, other) >= 0 || other.Beyond(bc, br) || !Physics.Collides(mine, other)) continue;
                float r = mine.ProbeRadius;
                foreach (Vector3 p in mine.Probes())
                {
                    float d = other.Distance(p) - r;
                    if (d >= 0f) continue;
                    Vector3 n = other.Normal(p);
                    transform.position -= n * d;
                    mine.Bound(out bc, out br);
                    if (!touching.ContainsKey(other)) touching[other] = m_Velocity;
                    float into = Vector3.Dot(m_Velocity, n);
                    if (into >= 0f) break;
                    // The push stops motion into the surface; sliding loses speed by friction times that push.
                    m_Velocity -= n * into;
                    Vector3 slide = m_Velocity - n * Vector3.Dot(m_Velocity, n);
                    // Only this body's own material is read, and bounciness and frictionCombine
                    // are ignored, unlike Unity, which combines both colliders' materials; 0.6
                    // matches Unity's default dynamic friction.
                    float cut = -into * (mine.sharedMaterial != null ? mine.sharedMaterial.dynamicFriction : 0.6f);
                    m_Velocity -= slide.magnitude <= cut ? slide : slide.normalized * cut;
                    break;
                }
            }
        }

        /// <summary>
        /// Only OnCollisionEnter is ever raised, once when a pair first touches; Unity also sends
        /// OnCollisionStay and OnCollisionExit.
        /// </summary>
        static void Notify(GameObject go, Collision c)
        {
            foreach (Component cmp in go.m_Components.ToArray())
                if (cmp is MonoBehaviour mb && mb.isActiveAndEnabled) mb.Send("OnCollisionEnter", c);
        }
    }

    /// <summary>An upright capsule moved by Move, sliding along what it touches.</summary>
    public sealed class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float slopeLimit { get; set; } = 45f;
        /// <summary>
        /// stepOffset, skinWidth and minMoveDistance are stored but never read, so Move here climbs
        /// no steps and skips no tiny moves, as Unity does; Move also returns nothing rather than
        /// Unity's CollisionFlags.
        /// </summary>
        public float stepOffset { get; set; } = 0.3f;
        public float skinWidth { get; set; } = 0.08f;
        public float minMoveDistance { get; set; } = 0.001f;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        void Ends(out Vector3 a, out Vector3 b)
        {
            Vector3 c = transform.TransformPoint(center);
            float half = Math.Max(0f, height * 0.5f - radius);
            a = c - Vector3.up * half;
            b = c + Vector3.up * half;
        }

        internal override float Distance(Vector3 p) { Ends(out Vector3 a, out Vector3 b); return Segment(p, a, b) - radius; }
        internal override void Bound(out Vector3 c, out float r) { c = transform.TransformPoint(center); r = Math.Max(height * 0.5f, radius); }
        internal override Vector3[] Probes() { Ends(out Vector3 a, out Vector3 b); return new[] { a, (a + b) * 0.5f, b }; }
        internal override float ProbeRadius => radius;

        /// <summary>A disabled controller does not move.</summary>
        public void Move(Vector3 motion)
        {
            if (!Live) return;
            Vector3 start = transform.position;
            isGrounded = false;
            int steps = Math.Min(32, 1 + (int)(motion.magnitude / Math.Max(0.05f, radius * 0.5f)));
            float cosLimit = Mathf.Cos(slopeLimit * Mathf.Deg2Rad);
            for (int s = 0; s < steps; s++)
            {
                transform.position += motion / steps;
                for (int pass = 0; pass < 3; pass++)
                {
                    Bound(out Vector3 bc, out float br);
                    foreach (Collider other in Physics.Colliders.ToArray())
                    {
                        if (other == this || !other.Live || other.Beyond(bc, br) || !Physics.Collides(this, other)) continue;
                        foreach (Vector3 p in Probes())
                        {
                            float d = other.Distance(p) - radius;
                            if (d >= 0f) continue;
                            Vector3 n = other.Normal(p);
                            bool walkable = n.y >= cosLimit * 0.99f;
                            // Ground it can walk on lifts it straight up, so it stands on a slope without sliding.
                            transform.position -= walkable ? Vector3.up * (d / n.y) : n * d;
                            Bound(out bc, out br);
                            if (walkable || n.y > 0.1f && motion.y < 0f) isGrounded = true;
                            break;
                        }
                    }
                }
            }
            velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
        }
    }
}
