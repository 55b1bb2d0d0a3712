using System.Collections.Generic;
using FishOrDie.Core;
using FishOrDie.Core.Net;
using FishOrDie.Core.Sim;
using FishOrDie.Net;
using FishOrDie.Rules;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>What a client-side fish is doing; Free until it first lands or flops.</summary>
    public enum FishAgentState { Free, Flopping, Lunging, Landed, Dead, Grabbed, Escaped }

    /// <summary>
    /// One fish, client-side. Local fish are simulated here and published to the server; remote fish
    /// are snapshot-interpolated. In every mode the same GameObject carries the same visual stack,
    /// the same Rigidbody, and an identical collider.
    /// </summary>
    public class FishAgent : MonoBehaviour
    {
        [System.NonSerialized]
        public FishInfo Info;
        public FishAgentState State { get; private set; }
        public bool IsLocal { get; private set; } = true;
        public bool Towed { get; private set; }
        public FishAnim RemoteAnim { get; private set; }
        public Vector3 RemoteVelocity { get; private set; }
        public FishVisual Visual { get; private set; }
        public Rigidbody Body { get; private set; }

        private FishBrain _brain;
        private Transform _body;
        private FishRig _rig;
        private CapsuleCollider _collider;
        private bool _ragdoll;
        private float _stateTime;
        private float _hopTime = -10f;
        private float _lastBiteAt = -10f;
        public int Hp { get; private set; }
        public ulong FishId => Info.FishId;
        public bool CanGrab => State == FishAgentState.Dead;

        public FishOrDie.Rules.SpeciesDef Def { get; private set; }

        private float _diedAt = -1f;
        private float _stunUntil = -1f;
        public bool Stunned => Time.time < _stunUntil;
        private bool _grabRequested;
        private bool _dazed;
        private RemoteEntityInterpolator _interp;
        private Vector3 _lastRemotePos;
        private float _nextSplashAt;

        private static IGameServer Server => GameSession.I != null ? GameSession.I.Server : null;

        public static FishAgent Create(FishInfo info, bool isLocal)
        {
            var go = new GameObject($"Fish_{info.FishId}");
            go.layer = LayerMask.NameToLayer("Fish");
            go.tag = "Fish";
            var agent = go.AddComponent<FishAgent>();
            agent.Info = info;
            agent.Hp = info.Hp;
            agent.Def = Species.Get(info.SpeciesId);
            agent.Visual = FishVisual.Attach(go, info.SpeciesId, info.WeightG, info.Variant);
            agent._body = go.transform.Find("Body");
            agent._rig = agent.Visual.Rig != null && agent.Visual.Rig.Count > 0 ? agent.Visual.Rig : null;

            float length = agent.Visual.LengthM;
            var col = go.AddComponent<CapsuleCollider>();
            col.direction = 2; // along local Z, tail to head
            col.height = length;
            // Thickness from the model silhouette — but never so fat that the fish floats proud
            // of the thing it lies on.
            col.radius = agent.Visual.Rig != null
                ? Mathf.Clamp(agent.Visual.CenterHeightM, 0.04f, length * 0.3f)
                : Mathf.Max(0.05f, length * 0.16f);
            // Lift the capsule by its radius so its lowest point sits at the transform origin; the
            // origin is then the point of contact with whatever the fish lies on.
            col.center = new Vector3(0f, col.radius, 0f);
            agent._collider = col;

            // Raise the visual body by the same radius so the model stays centred in the lifted
            // capsule.
            if (agent.Visual.Rig != null) agent._body.localPosition = new Vector3(0f, col.radius, 0f);
            // The rig's segment colliders must not push against the fish's own capsule. Bosses get
            // continuous collision on their segments as well.
            if (agent._rig != null) { agent._rig.IgnoreCollisionsWith(col); agent._rig.SetContinuous(agent.Def.Boss); }

            var rb = go.AddComponent<Rigidbody>();
            // Weight is in grams, so 2500 g gives a mass of 2.5. The floor of 0.1 keeps tiny fish
            // from being flung by any contact.
            rb.mass = Mathf.Max(0.1f, info.WeightG / 1000f);
            rb.interpolation = RigidbodyInterpolation.Interpolate;
            rb.angularDamping = 2.2f;
            rb.linearDamping = 0.6f;
            rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
            // Only yaw is free, so a live fish on a plain body stays upright while it hops.
            rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
            agent.Body = rb;

            // Seed for the brain, mixed from id and weight, so the same fish makes the same
            // choices each time it is created. The multiply is unchecked ulong math that wraps,
            // then the cast to int keeps only the low 32 bits, so large ids still give a valid
            // seed.
            agent._brain = new FishBrain(agent.Def, (int)((long)(info.FishId * 7919) + info.WeightG));
            agent.SetLocal(isLocal);
            // A fish that arrives already dead or mounted goes straight to Dead, which also runs
            // the death visuals and settling.
            if (info.State == FishState.Dead || info.State == FishState.Banked) agent.SetState(FishAgentState.Dead);
            return agent;
        }

        public void SetLocal(bool local)
        {
            IsLocal = local;
            if (local)
            {
                int lm = LayerMask.NameToLayer("Fish");
                if (lm >= 0) gameObject.layer = lm;
                _interp = null;
                // A fish being towed, dead or grabbed stays kinematic even when it becomes local
                // again, so taking ownership does not drop it into physics.
                if (!Towed && State != FishAgentState.Dead && State != FishAgentState.Grabbed)
                {
                    Body.isKinematic = false; Body.useGravity = true;
                    Body.interpolation = RigidbodyInterpolation.Interpolate;
                }
            }
            else
            {
                int lm = LayerMask.NameToLayer("Remote");
                if (lm >= 0) gameObject.layer = lm;
                // Remote fish are driven by snapshots. Rigidbody interpolation would blend against
                // poses the physics engine never produced, so it is switched off and the body is
                // made kinematic.
                Body.interpolation = RigidbodyInterpolation.None;
                Body.isKinematic = true; Body.useGravity = false;
                // An active ragdoll is left as it is, so a death tumble that is already running is
                // not cut short.
                if (_rig != null && !_ragdoll) _rig.SetAnimated();
                _interp ??= new RemoteEntityInterpolator();
                _interp.Clear();
                // Seed the buffer with the current pose so sampling has a starting point before
                // the first snapshot arrives.
                _interp.Push(Time.time, transform.position, transform.eulerAngles.y, 0f, Vector3.zero);
                _lastRemotePos = transform.position;
            }
        }

        public void ApplyRemotePose(in FishSnapshot s)
        {
            if (IsLocal || _interp == null) return;

            RemoteAnim = s.Anim;
            var pos = new Vector3(s.X, s.Y, s.Z);
            // The interpolation buffer lags, so a remote fish being swum to the surface arrives a
            // fraction below it and the body clips through. Keep it at or above the water line
            // while it is free.
            if (Info.State == FishState.Hooked)
                pos.y = Mathf.Max(pos.y, WaterSurface.HeightAt(pos) - 0.08f);
            // Only yaw is carried, so the pitch slot is always 0.
            _interp.Push(Time.time, pos, s.Yaw, 0f, new Vector3(s.Vx, s.Vy, s.Vz));
            // A remote flop/lunge is the fish surfacing onto land — make it look it.
            if (State == FishAgentState.Free &&
                (s.Anim == FishAnim.Flop || s.Anim == FishAnim.Lunge))
                SetState(FishAgentState.Flopping);
        }

        public void BeginTow()
        {
            Towed = true;
            Body.isKinematic = true; Body.useGravity = false;
            if (_rig != null) { _ragdoll = false; _rig.SetAnimated(); _rig.Motion = FishMotion.Still; }
            if (_collider != null) _collider.enabled = true;
        }

        /// <summary>Move a towed fish directly onto a socket — deck-local position, deck-local facing.</summary>
        public void TowTo(Vector3 position, Vector3 heading)
        {
            transform.position = position;
            // A heading close to zero length is ignored, because LookRotation needs a usable
            // direction; the fish then keeps its current facing.
            if (heading.sqrMagnitude > 1e-3f) transform.rotation = Quaternion.LookRotation(heading.normalized, Vector3.up);
            // Set the body as well as the transform so the physics pose matches at once instead of
            // on the next physics step.
            Body.position = position;
            Body.rotation = transform.rotation;
        }

        /// <summary>Hand the fish back off the hook and let it drop.</summary>
        public void EndTow(Vector3 position)
        {
            Towed = false;
            transform.position = position;
            Body.position = position;
            // The body stays kinematic here. A dead rigged fish falls through its ragdoll, and any
            // other fish keeps this pose until something else takes it.
            Body.isKinematic = true;
            // Push the new transform into physics before the ragdoll segments are loosened from
            // it.
            Physics.SyncTransforms();
            if (_rig != null && State == FishAgentState.Dead)
            {
                _diedAt = Time.time;
                StartRagdoll(Vector3.down);
            }
            // Forced so the server gets the drop point at once instead of waiting for the next 10
            // Hz slot.
            PublishPose(force: true);
        }

        /// <summary>Server placed this fish — drop at the given position, no jump, no sound.</summary>
        public void PlaceAt(Vector3 position, Quaternion rotation)
        {
            transform.SetPositionAndRotation(position, rotation);
            Body.position = position;
            Body.rotation = rotation;
            // Velocities can only be written on a non-kinematic body, so they are cleared only
            // when it is one.
            if (!Body.isKinematic)
            {
                Body.linearVelocity = Vector3.zero;
                Body.angularVelocity = Vector3.zero;
            }
            Physics.SyncTransforms();
            // Reset the remote buffer to the placed pose so the fish snaps there instead of
            // gliding from its old position.
            if (_interp != null) { _interp.Clear(); _interp.Push(Time.time, position, rotation.eulerAngles.y, 0f, Vector3.zero); _lastRemotePos = position; }
        }

        /// <summary>Plop this fish onto the boat deck instead of the ground. Deck-local physics; the
        /// rig stays live so it flops and can give its grip on the hook.</summary>
        public bool OnBoat => _deck != null;

        private BoatController _deck;
        private Vector3 _deckPos, _deckVel;
        private Vector3 _arcFrom;          // deck-local launch point
        private float _arc = -1f;

        public void RideBoat(BoatController boat, Vector3 from)
        {
            _deck = boat;
            // Because the body is kinematic, FixedUpdate returns early for a fish on deck, and
            // RideDeck moves it by hand.
            Body.isKinematic = true;                       // the deck is plain transforms, no physics body
            Body.interpolation = RigidbodyInterpolation.None;
            if (_rig != null) { _rig.Freeze(); _rig.Motion = FishMotion.Flop; }
            // Parent to the boat so the deck-local position follows the boat as it moves. The
            // launch point is turned into deck-local space right after.
            transform.SetParent(boat.transform, true);
            _arcFrom = boat.transform.InverseTransformPoint(from);
            _deckPos = BoatController.DeckLocal;
            _deckVel = Vector3.zero;
            _arc = 0f;
            transform.localPosition = _arcFrom;
            SetState(FishAgentState.Landed);
        }

        /// <summary>
        /// One tick of the on-deck life. A live fish runs on the same brain as a free fish: it flops,
        /// lunges and darts at whoever is on deck, and bites them when it comes at them fast enough.
        /// </summary>
        private void RideDeck(float dt)
        {
            float r = _collider != null ? _collider.radius : 0.1f;
            bool hooked = State != FishAgentState.Dead && State != FishAgentState.Grabbed
                          && State != FishAgentState.Escaped;

            // Airborne arc in from where it came over the rail.
            if (_arc >= 0f)
            {
                // The arc takes DeckArcS (0.7 s) from 0 to 1. While it runs, no AI and no bites
                // happen.
                _arc = Mathf.Min(1f, _arc + dt / DeckArcS);
                var p = Vector3.Lerp(_arcFrom, _deckPos, _arc);
                // The sine peaks at the middle of the arc, so the fish rises 1.5 m above the
                // straight line halfway through.
                p.y += Mathf.Sin(_arc * Mathf.PI) * 1.5f;
                transform.localPosition = p;
                // -1 means no arc is running.
                if (_arc >= 1f) _arc = -1f;
                return;
            }

            // With no living local player, the fish aims 50 m down the deck.
            var target = _deckPos + Vector3.forward * 50f;
            var me = PlayerAvatar.Local;
            if (me != null && (PlayerHealth.Local == null || PlayerHealth.Local.Alive))
                target = _deck.transform.InverseTransformPoint(me.transform.position);
            var to = target - _deckPos; to.y = 0f;
            float dist = to.magnitude;
            // Grounded: it can only jump while it is actually ON the deck.
            bool grounded = _deckPos.y <= BoatController.DeckHeightAt(_deckPos.z) + r + 0.01f;

            if (hooked && !Stunned)
            {
                var action = _brain.Tick(dt, dist, out float speed);
                var dir = dist > 0.05f ? to / dist : transform.localRotation * Vector3.forward;
                switch (action)
                {
                    case BrainAction.Hop:
                        // Hop and the telegraph add velocity only when grounded, so a fish already in
                        // the air cannot jump again. Lunge adds velocity even in mid-air.
                        if (grounded) _deckVel = dir * speed + Vector3.up * (speed * 0.55f);
                        SetState(FishAgentState.Flopping);
                        if (_rig != null) _rig.Kick(0.8f);
                        Sfx.PlayAt("flop", transform.position, 0.6f, Random.Range(0.85f, 1.2f));
                        _hopTime = Time.time;
                        break;
                    case BrainAction.LungeTelegraph:
                        SetState(FishAgentState.Lunging);
                        Visual.Flash();
                        if (grounded) _deckVel = Vector3.up * 2.5f;
                        break;
                    case BrainAction.Lunge:
                        _deckVel = dir * speed + Vector3.up * (speed * 0.25f);
                        if (_rig != null) _rig.Kick(1f);
                        Sfx.PlayAt("flop", transform.position, 1f, 0.7f);
                        _hopTime = Time.time;
                        break;
                    case BrainAction.Escape:
                        break;
                }
                if (action == BrainAction.Hop || action == BrainAction.Lunge)
                    transform.localRotation = Quaternion.LookRotation(dir, Vector3.up);
            }

            // Gravity + ballistic step along the deck, clamped to the boat.
            _deckVel.y -= 9.81f * dt;
            // DeckStep clamps horizontal movement to the boat. If the position did not change, the
            // fish hit an edge, so its horizontal speed is reversed at 40% as a bounce.
            var np = BoatController.DeckStep(_deckPos, new Vector3(_deckVel.x, 0f, _deckVel.z) * dt);
            if (Mathf.Approximately(np.x, _deckPos.x) && Mathf.Approximately(np.z, _deckPos.z))
            { _deckVel.x *= -0.4f; _deckVel.z *= -0.4f; }
            float rest = BoatController.DeckHeightAt(np.z) + r;
            np.y = _deckPos.y + _deckVel.y * dt;
            bool grounded2 = np.y <= rest;
            // On landing, vertical speed is zeroed and 60% of horizontal speed is kept, so hops
            // die out after a few bounces.
            if (grounded2) { np.y = rest; _deckVel = new Vector3(_deckVel.x * 0.6f, 0f, _deckVel.z * 0.6f); }
            _deckPos = np;
            transform.localPosition = _deckPos;
            // Horizontal deck speed stands in for closing speed in the bite check below.
            float lateral = new Vector2(_deckVel.x, _deckVel.z).magnitude;

            // A flopping fish on the deck is a fish flopping at you. Damage needs closing speed.
            if (hooked && (State == FishAgentState.Flopping || State == FishAgentState.Lunging)
                && lateral >= ContactSpeed && Time.time - _lastBiteAt >= BiteCooldownS
                && dist < Visual.LengthM * 0.5f + 0.6f
                && Mathf.Abs(target.y - _deckPos.y) < 1.6f)
            {
                var px = PlayerHealth.Local;
                if (px != null && px.Alive)
                {
                    _lastBiteAt = Time.time;
                    px.Hurt(this, FishCombat.ContactDamage(Info.SpeciesId, Info.WeightG));
                }
            }
        }

        /// <summary>Fling a caught fish out of the water onto the ground it was landed on.</summary>
        public void Fling(Vector3 from, Vector3 to, float flightTime)
        {
            var n = to - from;
            // Launch velocity that reaches `to` after flightTime under gravity: vy = dy/t - g*t/2.
            // For example, dy = 0, t = 1 and g = -9.81 give vy = 4.905. flightTime must not be
            // zero.
            var v = new Vector3(n.x / flightTime, n.y / flightTime - Physics.gravity.y * 0.5f * flightTime, n.z / flightTime);
            var flat = new Vector3(v.x, 0f, v.z);
            var rot = flat.sqrMagnitude > 1e-4f ? Quaternion.LookRotation(flat.normalized, Vector3.up) : transform.rotation;
            Body.isKinematic = false;                      // kinematic bodies ignore velocity set here
            // PlaceAt clears velocity, so the launch velocity has to be set after it.
            PlaceAt(from, rot);
            Body.linearVelocity = v;
            SetState(FishAgentState.Landed);
            if (_rig != null && IsLocal) { _rig.Motion = FishMotion.Flop; _rig.Loosen(true, v); }
        }

        public void SetState(FishAgentState s)
        {
            // Setting the same state again does nothing, which keeps _stateTime and the death
            // effects from being reset.
            if (State == s) return;
            State = s; _stateTime = 0f;
            if (s == FishAgentState.Dead)
            {
                Visual.SetDead();
                _diedAt = Time.time;
                if (_deck != null)
                {
                    // On deck: it's still and on its side on the boat.
                    if (_rig != null) { _rig.Motion = FishMotion.Still; }
                    // Lay it on its side by rolling the deck-local rotation 90 degrees about its
                    // facing.
                    transform.localRotation *= Quaternion.Euler(0f, 0f, 90f);
                    return;
                }
                if (_rig != null)
                {
                    _rig.Motion = FishMotion.Still;
                    // Drop through real physics.
                    if (IsLocal && !Towed && !Body.isKinematic) StartRagdoll(Body.linearVelocity + Vector3.up * 1.5f);
                    else if (!IsLocal && _body != null) _body.localRotation = Quaternion.Euler(0f, 0f, 90f);
                }
                else
                {
                    // A fish with no rig has its rotation freed and is spun around Z so it tumbles
                    // over.
                    Body.constraints = RigidbodyConstraints.None;
                    if (!Body.isKinematic) { Body.angularVelocity = new Vector3(0f, 0f, 6f); Body.linearVelocity = Vector3.up * 1.5f; }
                }
            }
        }

        /// <summary>Reconcile with server authority. The server can change ownership and killing blows.</summary>
        public void ApplyServerInfo(FishInfo info)
        {
            bool changed = info.State != Info.State;
            Info = info;
            Hp = info.Hp;
            var server = Server;
            if (server != null && State != FishAgentState.Dead && State != FishAgentState.Grabbed)
            {
                bool mineNow = info.OwnerId == server.LocalPlayerId;
                if (mineNow != IsLocal) SetLocal(mineNow);
            }
            // A server state change is pushed as a snapshot 0.3 m above the reported point so the
            // fish shows the change even without a fresh pose stream.
            if (!IsLocal && changed && _interp != null)
                _interp.Push(Time.time, new Vector3(info.X, info.Y + 0.3f, info.Z),
                             transform.eulerAngles.y, 0f, Vector3.zero);
            // Die is not announced here, so the popup and sound play only on the client that
            // landed the killing hit.
            if ((info.State == FishState.Dead || info.State == FishState.Banked) && State != FishAgentState.Dead && State != FishAgentState.Grabbed)
                Die(info.ValueCoins, false);
        }

        /// <summary>Hand the fish to physics.</summary>
        private void StartRagdoll(Vector3 velocity)
        {
            _ragdoll = true;
            // The main body is held kinematic and its capsule disabled while the rig segments
            // carry the physics, so the two do not collide with each other.
            Body.isKinematic = true;
            if (_collider != null) _collider.enabled = false;
            _rig.Loosen(false, velocity);
        }

        /// <summary>Still again. Go back to one body so it can be grabbed like any other fish.</summary>
        private void SettleRagdoll()
        {
            _ragdoll = false;
            int n = _rig.Count;
            // Keep the shape it is lying in and where the segments ended up.
            var pos = new Vector3[n]; var rot = new Quaternion[n];
            // Record the segment poses first, because moving the root transform below would drag
            // the child segments along with it.
            for (int i = 0; i < n; i++) { pos[i] = _rig.segments[i].position; rot[i] = _rig.segments[i].rotation; }

            var c = _rig.Centroid();
            float water = WaterSurface.HeightAt(c);
            float floor = World.TryGroundHeight(c, out float g) ? g : c.y - _collider.radius;
            // Lie ON the thing it died on — fall to the floor under it, or rest on the surface if
            // it is in deep enough water.
            var dest = new Vector3(c.x, Mathf.Max(floor, Mathf.Min(c.y, water - 0.05f) - _collider.radius), c.z);
            // Segments that are underwater are lifted by the same amount so the whole body floats
            // at the surface.
            if (c.y < water)
            {
                float up = (water - 0.05f) - c.y;
                for (int i = 0; i < n; i++) pos[i].y += up;
            }
            transform.position = dest;
            Body.position = dest;
            for (int i = 0; i < n; i++) _rig.segments[i].SetPositionAndRotation(pos[i], rot[i]);
            _rig.Freeze();
            if (_collider != null) _collider.enabled = true;
            Physics.SyncTransforms();
            PublishPose(force: true);
        }

        /// <summary>
        /// Buoyancy and drag on every live body of the ragdoll.
        /// </summary>
        private void FloatSegments()
        {
            for (int i = 0; i < _rig.Count; i++)
            {
                var b = _rig.bodies[i];
                if (b == null || b.isKinematic) continue;
                float depth = WaterSurface.DepthAt(b.position);
                if (depth <= 0f) continue;
                // Buoyancy grows with depth and is capped once a segment is 0.25 m under (0.25 × 4
                // = 1). The 0.95 factor on velocity acts as water drag each step.
                b.AddForce(Vector3.up * Mathf.Min(depth * 4f, 1f) * b.mass * 25f, ForceMode.Force);
                b.linearVelocity *= 0.95f;
            }
        }

        public void TakeHit(int damage, Vector3 hitPoint, Vector3 dir, ushort weaponItemId,
                            float knock = 1.2f, float stunS = 0f)
        {
            if (State == FishAgentState.Dead || State == FishAgentState.Grabbed || State == FishAgentState.Escaped) return;
            Fx.Blood(hitPoint, -dir, knock > 3f ? 24 : 14);
            Visual.Flash();
            // VelocityChange applies the knock regardless of mass. Forces can only be applied to a
            // non-kinematic body.
            if (!Body.isKinematic) Body.AddForce(dir * knock, ForceMode.VelocityChange);
            if (_rig != null) _rig.Kick(Mathf.Clamp01(knock / 6f));
            // A stunning hit dazes the fish for a while.
            if (stunS > 0f) _stunUntil = Time.time + stunS;
            Hp -= damage;
            // The hit is reported even by non-owners. Only the owner decides the death locally;
            // other clients wait for ApplyServerInfo.
            Server?.HitFish(Info.FishId, weaponItemId, 1);
            if (Hp <= 0 && IsLocal)
                Die(Info.ValueCoins > 0 ? Info.ValueCoins : FishOrDie.Rules.Economy.Value(Info.SpeciesId, Info.WeightG, Info.Variant), true);
        }

        public void OnServerHp(int hp) { Hp = hp; }

        public void Die(long valueCoins, bool announce)
        {
            if (State == FishAgentState.Dead || State == FishAgentState.Grabbed) return;
            // Store the value so later reads of Info carry what this fish was worth.
            Info.ValueCoins = valueCoins;
            SetState(FishAgentState.Dead);
            Fx.Gibs(transform.position + Vector3.up * 0.2f, Mathf.Clamp(Visual.LengthM, 0.4f, 2f));
            if (announce)
            {
                Fx.Popup(transform.position + Vector3.up * 0.8f, $"BING!  +{valueCoins} fish",
                         new Color(1f, 0.8f, 0.2f), 7f);
                Sfx.PlayAt("fish_killed", transform.position);
                Sfx.PlayAt("splash", transform.position, 0.5f, 0.8f);
            }
            // Forced so other clients see the Dead pose without waiting for the next publish slot.
            if (IsLocal) PublishPose(force: true);
        }

        private float _nextPublishAt;
        public const float PublishInterval = 0.1f;   // 10 Hz

        public const float DeadSettleS = 1.5f;     // time a dead fish tumbles before it settles
        public const float ContactSpeed = 1.5f;    // closing speed that counts as a bite
        public const float DeckArcS = 0.7f;        // time to land on the deck
        public const float BiteCooldownS = 0.8f;   // can't be bitten twice this fast
        private void PublishPose(bool force = false)
        {
            var server = Server;
            // Towed, grabbed and escaped fish are posed by others or are gone, so nothing is sent
            // for them.
            if (server == null || !IsLocal || Towed || State == FishAgentState.Grabbed || State == FishAgentState.Escaped) return;
            if (!force && Time.time < _nextPublishAt) return;
            _nextPublishAt = Time.time + PublishInterval;
            var vel = Body != null && !Body.isKinematic ? Body.linearVelocity : Vector3.zero;
            var p = transform.position;
            // Every other state is published as Flop, so remote clients only ever see Dead, Lunge
            // or Flop from this publisher.
            var anim = State == FishAgentState.Dead ? FishAnim.Dead
                     : State == FishAgentState.Lunging ? FishAnim.Lunge
                     : FishAnim.Flop;
            server.PublishFish(new FishSnapshot
            {
                FishId = Info.FishId, X = p.x, Y = p.y, Z = p.z,
                Yaw = transform.eulerAngles.y,
                Vx = vel.x, Vy = vel.y, Vz = vel.z, Anim = anim,
            });
        }

        /// <summary>Called when a grab of this fish has been requested.</summary>
        public void OnGrabRequested() { _grabRequested = true; }

        public void OnGrabbed(bool byMe)
        {
            if (State == FishAgentState.Grabbed) return;
            SetState(FishAgentState.Grabbed);
            if (byMe) Sfx.Play("coin", 0.9f, 1.0f);
            // The object is only hidden, not destroyed, so the state can still be read.
            gameObject.SetActive(false);
        }

        private void FixedUpdate()
        {
            if (_rig != null && _rig.Physical) FloatSegments();
            // A fish that is on the boat is held there — gravity and buoyancy would put it back in
            // the water, and its damage has to come from RideDeck, not from OnCollisionEnter.
            if (_deck != null || Body == null || Body.isKinematic) return;

            float depth = WaterSurface.DepthAt(transform.position);
            if (depth > 0f)
            {
                // Buoyancy scales with mass and caps at 1 m of depth. The 0.96 factor damps
                // velocity each physics step.
                Body.AddForce(Vector3.up * Mathf.Min(depth, 1f) * Body.mass * 25f, ForceMode.Force);
                Body.linearVelocity *= 0.96f;
            }

            // The water forces above still act on remote, dead and escaped bodies that are not
            // kinematic; only the AI below is skipped.
            if (!IsLocal || State == FishAgentState.Dead || State == FishAgentState.Grabbed || State == FishAgentState.Escaped) return;
            if (Stunned) return;
            // A flopping or lunging fish bites anyone it comes into.
            if (State == FishAgentState.Flopping || State == FishAgentState.Lunging) BiteIfTouching(Body.linearVelocity);
            float d = NearestPlayer(out var target);
            var act = _brain.Tick(Time.fixedDeltaTime, d, out float speed);
            // A fish below the water is being swum there, not choosing to flop — it only acts at the
            // surface or on the ground.
            if ((act == BrainAction.Hop || act == BrainAction.LungeTelegraph) && depth <= 0f && !OnGround()) act = BrainAction.None;
            switch (act)
            {
                case BrainAction.Hop:
                    Hop(target, speed, 0.55f);
                    SetState(FishAgentState.Flopping);
                    // The first hop is the stir into the flop-thrash — kick the whole rig so the body
                    // reads as waking up before it starts hopping.
                    if (_rig != null) _rig.Kick(0.8f);
                    break;
                case BrainAction.LungeTelegraph:
                    SetState(FishAgentState.Lunging);
                    Visual.Flash();
                    Body.linearVelocity = new Vector3(0f, 2.5f, 0f);
                    break;
                case BrainAction.Lunge:
                    Hop(target, speed, 0.25f);
                    if (_rig != null) _rig.Kick(1f);
                    Sfx.PlayAt("flop", transform.position, 1f, 0.7f);
                    break;
                case BrainAction.Escape:
                    Escape();
                    break;
            }
        }

        /// <summary>Something is solid right below the fish — on the ground, another fish, or the boat.</summary>
        private bool OnGround()
        {
            // The mask is built once and shared by every fish. It casts against everything except
            // fish, players, remote objects, lures, water and the view model.
            if (_groundMask == 0)
                _groundMask = ~LayerMask.GetMask("Fish", "Player", "Remote", "Lure", "Water", "ViewModel");
            float r = _collider != null ? _collider.radius : 0.1f;
            // The ray starts 5 cm up so it is not already inside the ground, and reaches the
            // capsule radius plus 0.15 m.
            return Physics.Raycast(transform.position + Vector3.up * 0.05f, Vector3.down,
                                   r + 0.15f, _groundMask, QueryTriggerInteraction.Ignore);
        }
        private static int _groundMask;

        private void Hop(Vector3 target, float speed, float upFactor)
        {
            var dir = target - transform.position; dir.y = 0f;
            // If the target is within 0.1 m horizontally, the fish hops straight ahead to avoid a
            // zero-length direction.
            if (dir.sqrMagnitude < 0.01f) dir = transform.forward; else dir.Normalize();
            Body.linearVelocity = dir * speed + Vector3.up * (speed * upFactor);
            Body.MoveRotation(Quaternion.LookRotation(dir, Vector3.up));
            _hopTime = Time.time;
            Sfx.PlayAt("flop", transform.position, 0.6f, Random.Range(0.85f, 1.2f));
        }

        private void Escape()
        {
            SetState(FishAgentState.Escaped);
            Hud.Prompt("the " + Def.Name + " got away");
            Server?.LoseFish(Info.FishId, LoseReason.Escaped);
            // The spawner removes it if one exists; otherwise the object is destroyed directly.
            if (FishSpawner.I != null) FishSpawner.I.Remove(Info.FishId);
            else Destroy(gameObject);
        }

        private float NearestPlayer(out Vector3 target)
        {
            // With nobody around, aim straight ahead.
            target = transform.position + transform.forward;
            // Stays at float.MaxValue when nobody is found, which the brain treats as no one in
            // range.
            float best = float.MaxValue;
            var me = PlayerAvatar.Local;
            if (me != null && (PlayerHealth.Local == null || PlayerHealth.Local.Alive))
            {
                var p = me.transform.position;
                // Distances ignore height, so a player on a ledge above still counts as close.
                float d = Vector3.Distance(new Vector3(p.x, 0, p.z), new Vector3(transform.position.x, 0, transform.position.z));
                if (d < best) { best = d; target = p; }
            }
            foreach (var kv in RemotePlayers.Positions)
            {
                float d = Vector3.Distance(new Vector3(kv.Value.x, 0, kv.Value.z), new Vector3(transform.position.x, 0, transform.position.z));
                if (d < best) { best = d; target = kv.Value; }
            }
            return best;
        }

        private void Update()
        {
            _stateTime += Time.deltaTime;

            // A fish can be knocked into a daze mid-flop. Hold the rig still while it lasts and let
            // it carry on when it's over.
            if (_rig != null && State != FishAgentState.Dead)
            {
                // Only a rig that was flopping is stilled, and _dazed records that so the flop
                // resumes exactly once when the stun ends.
                if (Stunned && _rig.Motion == FishMotion.Flop) { _rig.Motion = FishMotion.Still; _dazed = true; }
                else if (!Stunned && _dazed) { _rig.Motion = FishMotion.Flop; _dazed = false; }
            }

            if (!IsLocal) { UpdateRemote(); return; }

            PublishPose(force: false);

            if (_deck != null) { RideDeck(Time.deltaTime); return; }

            // The ragdoll has had its moment. Bring the fish back to one body and let it sit.
            if (_ragdoll && State == FishAgentState.Dead && Time.time - _diedAt > DeadSettleS)
                if (_rig.Sleeping() || Time.time - _diedAt > DeadSettleS * 3f) SettleRagdoll();

            // A dead fish on a plain body stops once it has had time to settle.
            if (State == FishAgentState.Dead && !Body.isKinematic && Time.time - _diedAt > DeadSettleS)
            {
                var p = transform.position;
                float wh = WaterSurface.HeightAt(p);
                if (p.y < wh) p.y = wh - 0.05f;    // floats on the surface
                // Going kinematic here pins the fish where it lies, because the water forces in
                // FixedUpdate stop for kinematic bodies.
                Body.isKinematic = true;
                transform.position = p;
            }

            if (_rig == null && _body != null)
            {
                // Flop tilt is only for the body fallback. A rigged fish gets the actual flop from
                // the skeleton.
                if (State == FishAgentState.Flopping || State == FishAgentState.Lunging)
                {
                    // The wobble fades over about 0.83 s after the last hop, because 1 / 1.2 ≈
                    // 0.83.
                    float wobble = Mathf.Sin(Time.time * 14f) * 22f * Mathf.Clamp01(1f - (Time.time - _hopTime) * 1.2f);
                    _body.localRotation = Quaternion.Euler(0f, 0f, wobble);
                }
            }

            if (transform.position.y < -30f)
            {
                Debug.LogWarning($"[FOD] fish {Info.FishId} fell out of the world; removing");
                if (FishSpawner.I != null) FishSpawner.I.Remove(Info.FishId);
                else Destroy(gameObject);
            }
        }

        /// <summary>Remote fish: apply the interpolated pose and animate by state.</summary>
        private void UpdateRemote()
        {
            if (_interp != null && _interp.Sample(Time.time, out var pos, out float yaw, out _))
            {
                // The floor keeps the division from exploding on a zero-length frame.
                float dt = Mathf.Max(Time.deltaTime, 0.0001f);
                RemoteVelocity = (pos - _lastRemotePos) / dt;
                _lastRemotePos = pos;
                transform.SetPositionAndRotation(pos, Quaternion.Euler(0f, yaw, 0f));
                if (Body != null) { Body.position = pos; Body.rotation = transform.rotation; }
            }

            if (_body != null && State != FishAgentState.Dead && State != FishAgentState.Grabbed)
            {
                float amp = RemoteAnim == FishAnim.Thrash ? 25f
                          : RemoteAnim == FishAnim.Run ? 12f
                          : RemoteAnim == FishAnim.Flop || RemoteAnim == FishAnim.Lunge ? 22f
                          : RemoteAnim == FishAnim.Spent ? 5f : 8f;
                // A rigged fish takes its motion from the rig; only a fish without a rig uses the
                // sine tilt on its body.
                if (_rig != null) _rig.Motion = RigMotion(RemoteAnim);
                else _body.localRotation = Quaternion.Euler(0f, 0f, Mathf.Sin(Time.time * 14f) * amp);

                // Only a darting or thrashing free fish near the surface splashes.
                if (Info.State == FishState.Hooked
                    && (RemoteAnim == FishAnim.Run || RemoteAnim == FishAnim.Thrash)
                    && Time.time >= _nextSplashAt
                    && WaterSurface.DepthAt(transform.position) > -0.5f)
                {
                    _nextSplashAt = Time.time + (RemoteAnim == FishAnim.Thrash ? 0.25f : 0.5f);
                    Fx.Splash(transform.position, RemoteAnim == FishAnim.Thrash ? 10 : 5);
                }
            }

            // The viewer's own contact damage: a remote snapper should still be able to take a bite.
            if (RemoteAnim == FishAnim.Flop || RemoteAnim == FishAnim.Lunge)
            {
                // Bites from remote fish are checked here, because a remote fish is kinematic and
                // its collisions are not handled on this client.
                if (State != FishAgentState.Dead) BiteIfTouching(RemoteVelocity);
            }

            if (transform.position.y < -30f && FishSpawner.I != null) FishSpawner.I.Remove(Info.FishId);
        }

        public static FishMotion RigMotion(FishAnim a)
        {
            switch (a)
            {
                case FishAnim.Thrash: return FishMotion.Thrash;
                case FishAnim.Run: return FishMotion.Run;
                case FishAnim.Spent: return FishMotion.Spent;
                case FishAnim.Flop:
                case FishAnim.Lunge: return FishMotion.Flop;
                case FishAnim.Dead: return FishMotion.Still;
                default: return FishMotion.Swim;
            }
        }

        /// <summary>A flopping or lunging fish carries weight at you — hit or be hit.</summary>
        private void BiteIfTouching(Vector3 velocity)
        {
            // The bite needs ContactSpeed (1.5) and waits out BiteCooldownS between bites. Reach
            // is half the fish's length plus 0.6 m, and the height gap must be under 1.6 m.
            if (Time.time - _lastBiteAt < BiteCooldownS || velocity.magnitude < ContactSpeed) return;
            var me = PlayerHealth.Local;
            if (me == null || !me.Alive) return;
            var to = me.transform.position - transform.position;
            float reach = Visual.LengthM * 0.5f + 0.6f;
            if (Mathf.Abs(to.y) >= 1.6f || new Vector2(to.x, to.z).magnitude >= reach) return;
            _lastBiteAt = Time.time;
            me.Hurt(this, FishCombat.ContactDamage(Info.SpeciesId, Info.WeightG));
        }

        private void OnCollisionEnter(Collision c) { TryBite(c.gameObject, c.relativeVelocity.magnitude); }
        private void OnControllerColliderHitProxy(GameObject other, float speed) { TryBite(other, speed); }

        private void TryBite(GameObject other, float speed)
        {
            // Only the owner applies collision bites, so one contact is not counted twice across
            // clients.
            if (!IsLocal) return;
            if (State != FishAgentState.Flopping && State != FishAgentState.Lunging) return;
            if (!other.CompareTag("Player")) return;
            if (Time.time - _lastBiteAt < BiteCooldownS) return;
            // A slow contact still bites if the fish itself is moving fast enough, for example
            // when a player walks into a lunging fish.
            if (speed < ContactSpeed) { if (Body.linearVelocity.magnitude < ContactSpeed) return; }
            var health = other.GetComponent<PlayerHealth>();
            if (health == null || !health.Alive) return;
            _lastBiteAt = Time.time;
            health.Hurt(this, FishCombat.ContactDamage(Info.SpeciesId, Info.WeightG));
        }
    }
}
