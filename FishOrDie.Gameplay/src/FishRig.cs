using System;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>How the rig moves: the swim-wave styles, plus Still for no wave.</summary>
    public enum FishMotion { Swim, Run, Thrash, Spent, Flop, Still }

    /// <summary>The fish body as a chain of rigid segments: drifting, held, or flopping.</summary>
    [DisallowMultipleComponent]
    public class FishRig : MonoBehaviour
    {
        // segments[0] is the head.
        [Tooltip("Segments by index; 0 is the head.")]
        public Transform[] segments = Array.Empty<Transform>();
        /// <summary>
        /// Parallel to segments by index; a null entry is skipped wherever bodies are touched.
        /// </summary>
        public Rigidbody[] bodies = Array.Empty<Rigidbody>();
        public CapsuleCollider[] colliders = Array.Empty<CapsuleCollider>();
        [Tooltip("Per segment, the local axis the body bends about (side-to-side; up/down for the flatfish).")]
        public Vector3[] bendAxes = Array.Empty<Vector3>();
        /// <summary>
        /// Local rotation of each segment at rest; the swim wave is applied on top of it, so it
        /// must be captured from the unbent pose.
        /// </summary>
        public Quaternion[] rest = Array.Empty<Quaternion>();
        [Tooltip("Relative segment masses from the builder (rho * pi r^2 len).")]
        public float[] massShares = Array.Empty<float>();

        // Model dims at scale 1, from the builder.
        [Tooltip("Nose to tail at scale 1, metres (+Z is the nose).")]
        public float modelLength = 1f;
        [Tooltip("Largest segment radius at scale 1, metres.")]
        public float modelRadius = 0.1f;
        [Tooltip("Height of the body's centre above its lowest point at scale 1, metres.")]
        public float centerHeight = 0.1f;

        public FishMotion Motion = FishMotion.Swim;
        public float BeatHz;

        /// <summary>True between Loosen and Freeze: the segments are following the world.</summary>
        public bool Physical { get; private set; }
        /// <summary>Whether segment 0 stays kinematic while the rest follow the world.</summary>
        public bool HeadPinned { get; private set; }

        /// <summary>Peak flop acceleration down the body of a pinned, flopping fish.</summary>
        public static float FlopTorque = 400f;
        /// <summary>
        /// Seeded randomly in Awake so fish spawned together do not wave in step.
        /// </summary>
        float _phase;
        float _flopPower = 1f;
        float _rollSign = 1f;

        /// <summary>
        /// Created once and shared by every fish, so changing its values changes all of them.
        /// </summary>
        static UnityEngine.PhysicsMaterial _slippery;
        /// <summary>Low friction, so the outer collider never pins a flopping fish.</summary>
        public static UnityEngine.PhysicsMaterial Slippery
        {
            get
            {
                if (_slippery == null)
                    _slippery = new UnityEngine.PhysicsMaterial("FishSkin")
                    {
                        dynamicFriction = 0.12f, staticFriction = 0.2f, bounciness = 0.15f,
                        frictionCombine = UnityEngine.PhysicsMaterialCombine.Minimum,
                        bounceCombine = UnityEngine.PhysicsMaterialCombine.Maximum,
                    };
                return _slippery;
            }
        }

        public int Count => segments == null ? 0 : segments.Length;

        /// <summary>
        /// The colliders get the low-friction material before the rig starts kinematic with
        /// colliders off.
        /// </summary>
        void Awake()
        {
            _phase = UnityEngine.Random.value * 10f;
            for (int i = 0; i < Count; i++)
            {
                if (colliders[i] != null)
                    colliders[i].sharedMaterial = Slippery;
            }
            SetAnimated();
        }

        /// <summary>Every rigidbody kinematic, segments pose-driven exactly as before.</summary>
        public void SetAnimated()
        {
            Physical = false;
            HeadPinned = false;
            for (int i = 0; i < Count; i++)
            {
                // Interpolation is off while kinematic because the pose is written directly in
                // LateUpdate.
                if (bodies[i] != null) { bodies[i].isKinematic = true; bodies[i].interpolation = RigidbodyInterpolation.None; }
                if (colliders[i] != null) colliders[i].enabled = false;
            }
        }

        /// <summary>Hand the wiggle to the engine. pinHead keeps segment 0 on the animated
        /// pose; the rest carry the given velocity.</summary>
        public void Loosen(bool pinHead, Vector3 velocity)
        {
            if (Count == 0) return;
            Physical = true;
            HeadPinned = pinHead;
            // Picked once per loosening so a free fish keeps rolling the same way instead of
            // fighting itself.
            _rollSign = UnityEngine.Random.value < 0.5f ? -1f : 1f;
            for (int i = 0; i < Count; i++)
            {
                Rigidbody b = bodies[i];
                if (b == null) continue;
                // Only segment 0 can be pinned; it stays kinematic with its collider off so it
                // cannot shove the loose segments.
                bool pin = pinHead && i == 0;
                b.isKinematic = pin;
                b.interpolation = pin ? RigidbodyInterpolation.None : RigidbodyInterpolation.Interpolate;
                if (!pin)
                {
                    b.linearVelocity = velocity;
                    // A pinned fish starts without spin; a free one gets a spin of 5 rad/s either
                    // way about its length to start a tumble.
                    b.angularVelocity = pinHead ? UnityEngine.Vector3.zero
                        : transform.forward * (UnityEngine.Random.value < 0.5f ? -5f : 5f);
                    b.WakeUp();
                }
                if (colliders[i] != null) colliders[i].enabled = !pin;
            }
        }

        /// <summary>
        /// Leaves every collider on, unlike SetAnimated, so a frozen fish still blocks; the motion
        /// is set to Still so LateUpdate stops waving it.
        /// </summary>
        public void Freeze()
        {
            Physical = false;
            for (int i = 0; i < Count; i++)
            {
                if (bodies[i] != null) bodies[i].isKinematic = true;
                if (colliders[i] != null) colliders[i].enabled = true;
            }
            Motion = FishMotion.Still;
        }

        /// <summary>Spread a whole-body mass over the segments in proportion to the builder's
        /// volume shares.</summary>
        public void SetMass(float kg)
        {
            float total = 0f;
            for (int i = 0; i < massShares.Length; i++) total += massShares[i];
            // With no shares, or shares summing to zero, each segment takes share 1 over a total
            // of 1, so every segment gets the full kg.
            if (total <= 0f) total = 1f;
            for (int i = 0; i < Count; i++)
            {
                if (bodies[i] == null) continue;
                float share = i < massShares.Length ? massShares[i] : 1f;
                // Example: 2 kg over shares 3,1 gives 1.5 and 0.5 kg; the 0.02 kg floor keeps tiny
                // segments from being too light for the solver.
                bodies[i].mass = Mathf.Max(0.02f, kg * share / total);
            }
        }

        /// <summary>Every segment continuous or discrete. The default detector can miss a
        /// fast slim capsule passing through a thin collider.</summary>
        public void SetContinuous(bool on)
        {
            for (int i = 0; i < Count; i++)
            {
                if (bodies[i] != null)
                    bodies[i].collisionDetectionMode = on ? CollisionDetectionMode.ContinuousDynamic
                        : CollisionDetectionMode.Discrete;
            }
        }

        /// <summary>Stop the segments colliding with another collider (the player's).</summary>
        public void IgnoreCollisionsWith(Collider other)
        {
            if (other == null) return;
            for (int i = 0; i < Count; i++)
            {
                if (colliders[i] != null) Physics.IgnoreCollision(colliders[i], other, true);
            }
        }

        /// <summary>Twists down the body, for the moment a fish is caught.</summary>
        public void Kick(float strength)
        {
            // Torques only mean anything once the engine owns the pose.
            if (!Physical) return;
            _flopPower = Mathf.Clamp01(strength);
            float sign = UnityEngine.Random.value < 0.5f ? -1f : 1f;
            for (int i = 1; i < Count; i++)
            {
                Rigidbody b = bodies[i];
                if (b == null || b.isKinematic) continue;
                Vector3 axis = segments[i].TransformDirection(bendAxes[i]);
                // Strength grows toward the tail: with 4 segments, segment 1 gets 0.75 times the
                // base and segment 3 gets 1.25 times.
                b.AddTorque(axis * (sign * 25f * strength * (0.5f + (float)i / Count)),
                    UnityEngine.ForceMode.VelocityChange);
            }
        }

        public Vector3 Centroid()
        {
            if (Count == 0) return transform.position;
            Vector3 c = UnityEngine.Vector3.zero;
            for (int i = 0; i < Count; i++) c += segments[i].position;
            return c / Count;
        }

        /// <summary>
        /// True when every loose body is under 0.2 m/s (0.04 is that speed squared); kinematic and
        /// null bodies do not count.
        /// </summary>
        public bool Sleeping()
        {
            for (int i = 0; i < Count; i++)
            {
                Rigidbody b = bodies[i];
                if (b != null && !b.isKinematic && b.linearVelocity.sqrMagnitude > 0.04f)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// ampDeg is the peak bend in degrees, hz the beat rate, and k the phase lag per segment,
        /// which sets how far the wave travels along the body.
        /// </summary>
        static void WaveParams(FishMotion m, out float ampDeg, out float hz, out float k)
        {
            switch (m)
            {
                case FishMotion.Run:    ampDeg = 22f; hz = 3.2f; k = 1.0f; break;
                case FishMotion.Thrash: ampDeg = 40f; hz = 6.0f; k = 1.3f; break;
                case FishMotion.Spent:  ampDeg = 7f;  hz = 0.9f; k = 0.8f; break;
                case FishMotion.Flop:   ampDeg = 38f; hz = 4.5f; k = 0.6f; break;
                case FishMotion.Still:  ampDeg = 0f;  hz = 0f;   k = 0f;   break;
                default:                ampDeg = 14f; hz = 1.6f; k = 0.9f; break; // Swim
            }
        }

        // Torque about the body's length on every loose segment whose bend axis still
        // points up or down, so a fish hanging free rolls over and settles on its flank.
        void RollOntoFlank()
        {
            for (int i = 0; i < Count; i++)
            {
                Rigidbody b = bodies[i];
                if (b == null || b.isKinematic) continue;
                float up = Vector3.Dot(segments[i].TransformDirection(bendAxes[i]), Vector3.up);
                if (Mathf.Abs(up) < 0.15f) continue;      // already on its side
                // The last segment has no next one and uses the line back from its predecessor,
                // which needs Count of at least 2.
                Vector3 axis = i + 1 < Count
                    ? segments[i + 1].position - segments[i].position
                    : segments[i].position - segments[i - 1].position;
                if (axis.sqrMagnitude < 1e-8f) continue;
                // Torque scales with how far the bend axis is from horizontal and flips with its
                // sign, so it pushes the fish toward its flank from either side.
                b.AddTorque(axis.normalized * (_rollSign * Mathf.Sign(up) * 40f * Mathf.Abs(up)),
                    UnityEngine.ForceMode.Acceleration);
            }
        }

        void LateUpdate()
        {
            if (Count < 2) return;
            if (Physical) return;   // the engine owns the pose
            WaveParams(Motion, out float ampDeg, out float hz, out float k);
            // An external beat rate overrides the table for swimming states only; Flop and Still
            // keep their own values.
            if (BeatHz > 0f && Motion != FishMotion.Flop && Motion != FishMotion.Still)
            {
                hz = BeatHz;
                if (Motion == FishMotion.Swim || Motion == FishMotion.Run) { ampDeg = 18f; k = 0.95f; }
                else if (Motion == FishMotion.Spent) ampDeg = 7f;
            }

            // Phase still advances with zero amplitude, so the wave resumes in step when motion
            // picks up again.
            _phase += UnityEngine.Time.deltaTime * hz * Mathf.PI * 2f;
            if (ampDeg <= 0f) return;

            // Amplitude grows tail-ward (travelling wave); the head lags the tail.
            int n = Count;
            for (int i = 1; i < n; i++)
            {
                float t = (float)i / (n - 1);
                float amp = ampDeg * (0.35f + 0.65f * t) *
                            Mathf.Sin(_phase - k * i) / Mathf.Max(1f, (n - 1) * 0.5f);
                segments[i].localRotation = rest[i] * Quaternion.AngleAxis(amp, bendAxes[i]);
            }
            // The head counter-swings slightly.
            segments[0].localRotation = rest[0] * Quaternion.AngleAxis(-ampDeg * 0.12f * Mathf.Sin(_phase), bendAxes[0]);
        }

        void FixedUpdate()
        {
            if (Physical && !HeadPinned && Count >= 2) RollOntoFlank();
            // The flop drive runs only for a pinned fish, so a free fish only rolls over.
            if (!Physical || !HeadPinned || Motion != FishMotion.Flop || Count < 2) return;
            // A travelling wave down the body — acceleration, so mass does not slow it.
            _phase += UnityEngine.Time.fixedDeltaTime * 4.5f * Mathf.PI * 2f;
            for (int i = 1; i < Count; i++)
            {
                Rigidbody b = bodies[i];
                if (b == null || b.isKinematic) continue;
                Vector3 axis = segments[i].TransformDirection(bendAxes[i]);
                b.AddTorque(axis * (Mathf.Sin(_phase - 0.6f * i) * FlopTorque * _flopPower),
                    UnityEngine.ForceMode.Acceleration);
            }
        }
    }
}
