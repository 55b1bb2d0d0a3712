/*
 * Simulates bullets as plain state records advanced every frame by a hidden Runner on a persistent
 * root object, and ejects spent casings as physics bodies. Fire queues a round. Tick steps each
 * live round through Ballistics.Step in small sub-steps, raycasting along every sub-step to catch
 * hits, and draws it as a LineRenderer tracer. Lines from dead rounds return to a pool, and
 * casings are recycled once 24 exist. Root must run before any pooled state is touched, because
 * recreating a destroyed root also clears every list and cached material.
 */
using System.Collections.Generic;
using FishOrDie.Core.Sim;
using FishOrDie.Rules;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// Pooled linecast bullets with gravity/drag + casing rigidbodies.
    public static class Projectiles
    {
        /// <summary>
        /// Sub-step length: a frame is split into ceil(dt/StepS) equal steps, so dt = 0.02 gives 3
        /// steps of about 0.0067 s each.
        /// </summary>
        private const float StepS = 1f / 120f;
        /// <summary>
        /// Seconds over which the tracer's drawn offset shrinks from the muzzle to the true path;
        /// at Age 0.025 the head sits at half the offset.
        /// </summary>
        private const float MergeS = 0.05f;
        private class Round
        {
            /// <summary>
            /// Offset is muzzle minus linecast origin and is used only for drawing, never for hit
            /// tests.
            /// </summary>
            public Vector3 Pos, Vel, Offset;
            public AmmoDef Ammo;
            public float Age;
            public bool InWater;
            public int Mask;
            /// <summary>
            /// When set, replaces only the blood and flash branch in Impact; the splash and impact
            /// sound still play.
            /// </summary>
            public System.Action<RaycastHit, Vector3> OnHit;   // overrides default (plant/tool fire)
            public LineRenderer Line;
        }

        private static readonly List<Round> _live = new();
        private static readonly Stack<LineRenderer> _linePool = new();
        /// <summary>
        /// FIFO order makes the oldest casing the one reused once the cap is reached.
        /// </summary>
        private static readonly Queue<Rigidbody> _casings = new();
        private static GameObject _root;
        private static Material _brass, _shell;

        public static int Live => _live.Count;

        /// <summary>One driver for every ballistic in the game. When the system's gone, so are they.</summary>
        private static GameObject Root()
        {
            if (_root != null) return _root;
            _live.Clear();               // refs to destroyed LineRenderers / outlived lures
            _linePool.Clear();
            _casings.Clear();
            _shell = null; _brass = null;
            _root = new GameObject("Projectiles");
            Object.DontDestroyOnLoad(_root);
            _root.AddComponent<Runner>();
            return _root;
        }

        /// <summary>Fire one round. <paramref name="origin"/> is linecast source, <paramref name="muzzle"/> the spawn point, <paramref name="mask"/>
        /// what it can hit (pass the clashing layers' bits), <paramref name="onHit"/> overrides the default fish/player/dig routing.</summary>
        public static void Fire(Vector3 origin, Vector3 dir, in AmmoDef ammo, Vector3 muzzle, int mask, System.Action<RaycastHit, Vector3> onHit = null)
        {
            // Ensures the Runner exists before the round is queued.
            Root();
            var r = new Round
            {
                Pos = origin, Vel = dir.normalized * ammo.MuzzleMps, Offset = muzzle - origin, Ammo = ammo,
                Mask = mask, OnHit = onHit, Line = _linePool.Count > 0 ? _linePool.Pop() : NewLine()
            };
            // Kept hidden until the first Advance sets its positions, so a pooled line never shows
            // at its previous round's spot.
            r.Line.enabled = false;
            _live.Add(r);
        }

        private static LineRenderer NewLine()
        {
            var line = new GameObject("Round");
            line.transform.SetParent(Root().transform, false);
            var lr = line.AddComponent<LineRenderer>();
            lr.sharedMaterial = Mats.Get("Flash");
            lr.positionCount = 2; lr.startWidth = 0.008f; lr.endWidth = 0.03f;
            lr.useWorldSpace = true; lr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            lr.receiveShadows = false;
            return lr;
        }

        private static void Tick(float dt)
        {
            // Iterates backwards so RemoveAt does not skip the round after a removed one.
            for (int i = _live.Count - 1; i >= 0; i--)
                if (!Advance(_live[i], dt))
                {
                    var r = _live[i];
                    r.Line.enabled = false;
                    _linePool.Push(r.Line);
                    _live.RemoveAt(i);
                }
        }

        /// <summary>CCD stepper: sub-steps at ~120Hz, linecast each. Returns false when the round dies.</summary>
        private static bool Advance(Round r, float dt)
        {
            // Mathf.Max keeps at least one step, so a zero dt still runs one zero-length step.
            int steps = Mathf.Max(1, Mathf.CeilToInt(dt / StepS));
            float h = dt / steps;
            var prev = r.Pos;
            for (int s = 0; s < steps; s++)
            {
                var p = new System.Numerics.Vector3(r.Pos.x, r.Pos.y, r.Pos.z);
                var v = new System.Numerics.Vector3(r.Vel.x, r.Vel.y, r.Vel.z);
                // Once in water, a fixed drag of 0.9 replaces the ammo's own drag.
                Ballistics.Step(ref p, ref v, h, r.InWater ? 0.9f : r.Ammo.DragPerM);
                var np = new Vector3(p.X, p.Y, p.Z);
                var seg = np - r.Pos;
                // Casts from the old position across the whole sub-step, so fast rounds cannot
                // tunnel through thin colliders; triggers are ignored.
                if (Physics.Raycast(r.Pos, seg, out var hit, seg.magnitude, r.Mask, QueryTriggerInteraction.Ignore))
                {
                    Impact(r, hit);
                    return false;
                }
                // Water entry fires once per round; the splash goes on the surface height under
                // the new point.
                if (!r.InWater && np.y < WaterSurface.HeightAt(np))
                {
                    r.InWater = true;
                    var ws = new Vector3(np.x, WaterSurface.HeightAt(np), np.z);
                    Fx.Splash(ws, 4); Sfx.PlayAt("impact_water", ws, 0.5f, Random.Range(0.9f, 1.1f));
                }
                r.Pos = np;
                r.Vel = new Vector3(v.X, v.Y, v.Z);
                r.Age += h;
                // A round also dies without impact after 2.5 s or below 60 m/s.
                if (r.Age > 2.5f || r.Vel.magnitude < 60f) return false;   // dead rounds don't count against Live
            }
            // tracer streak, collapsing into the offset covering elapsed/MergeS of dt
            float t = Mathf.Clamp01(1f - r.Age / MergeS);
            // Merged positions pull the drawn streak toward the muzzle early in the round's life.
            var merge = r.Offset * t;
            var head = r.Pos + merge;
            // TracerScale, clamped to 0–1, sets the tail position: 0 gives a zero-length line at
            // the head, 1 puts the tail at this frame's start position.
            var tail = Vector3.Lerp(head, prev + merge, Mathf.Clamp01(r.Ammo.TracerScale));
            // Tracers are hidden underwater.
            r.Line.enabled = !r.InWater;
            r.Line.SetPosition(0, tail);
            r.Line.SetPosition(1, head);
            return true;
        }

        /// <summary>Resolve impact by collider: fish → FishAgent, player → impact sound, else dig/splash/spark.</summary>
        private static void Impact(Round r, RaycastHit hit)
        {
            // Fish is looked up even when OnHit is set, so the sound still chooses fish_hit.
            var fish = hit.collider.GetComponentInParent<FishAgent>();
            if (r.OnHit != null) r.OnHit(hit, r.Vel);
            else if (fish != null) { Fx.Blood(hit.point, hit.normal, 8); fish.Visual?.Flash(); }
            // Any non-fish hit splashes, whether or not OnHit handled it.
            if (fish == null) Fx.Splash(hit.point, 3);
            bool player = hit.collider.GetComponentInParent<PlayerAvatar>() != null
                       || hit.collider.GetComponentInParent<RemotePlayerView>() != null;
            Sfx.PlayAt(fish != null ? "fish_hit" : player ? "impact_player"
                       : hit.collider is TerrainCollider ? "impact_sand" : "impact_wood",
                       hit.point, 0.7f, Random.Range(0.9f, 1.1f));
        }

        /// <summary>Spawn a brass/shell casing (pooled, max 24) ejecting opposite barrel.</summary>
        public static void EjectCasing(Vector3 at, Vector3 right, Vector3 up, Vector3 carrierVelocity, bool shotgunShell)
        {
            Root();
            // Below 24 casings a new one is built; from then on the oldest is dequeued and
            // re-enqueued at the end, keeping the count at 24.
            Rigidbody rb = _casings.Count >= 24 ? _casings.Dequeue() : null;
            if (rb == null)
            {
                var go = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                go.name = "Casing";
                go.transform.SetParent(_root.transform, false);
                // Falls back to layer 0 when no Lure layer exists.
                go.layer = LayerMask.NameToLayer("Lure") >= 0 ? LayerMask.NameToLayer("Lure") : 0;   // Lure: no player collision
                // Swaps the primitive's default collider for a box collider.
                Object.Destroy(go.GetComponent<Collider>());
                go.AddComponent<BoxCollider>();   // thin, cheap, catches the dock
                rb = go.AddComponent<Rigidbody>(); rb.mass = 0.01f;
                rb.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
            }
            var t = rb.transform;
            t.localScale = shotgunShell ? new Vector3(0.022f, 0.03f, 0.022f) : new Vector3(0.01f, 0.012f, 0.01f);
            // Materials are created lazily once and reset by Root when the root is recreated.
            if (_brass == null) { _brass = Mats.Clone("Metal", new Color(0.86f, 0.66f, 0.27f)); _shell = Mats.Clone("Metal", new Color(0.75f, 0.12f, 0.1f)); }
            t.GetComponent<Renderer>().sharedMaterial = shotgunShell ? _shell : _brass;
            t.SetPositionAndRotation(at, Random.rotation);
            // Launch velocity inherits the carrier's velocity plus a random sideways and upward
            // kick.
            rb.linearVelocity = carrierVelocity + right * Random.Range(1.6f, 2.4f) + up * Random.Range(1.2f, 2f);
            rb.angularVelocity = Random.insideUnitSphere * 20f;
            rb.gameObject.SetActive(true);
            _casings.Enqueue(rb);
        }

        /// <summary>
        /// Feeds the frame delta into Tick once per frame while the root lives.
        /// </summary>
        private class Runner : MonoBehaviour { private void Update() => Tick(Time.deltaTime); }
    }
}
