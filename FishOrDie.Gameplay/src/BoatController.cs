using FishOrDie.Core.Net;
using FishOrDie.Rules;
using UnityEngine;
namespace FishOrDie.Gameplay
{
    /// <summary>
    /// The player's boat. It floats on four buoys, is driven by throttle and steering from the helm,
    /// and has a deck the rider can walk between the helm and the casting deck at the bow.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class BoatController : Interactable
    {
        public const float MassKg = 350f;
        public const float DraftM = 0.45f;
        public const float MaxSpeedMps = 12f, ThrustN = 2600f, SteerTorqueNm = 900f;
        public float SpeedCapMps { get; set; } = MaxSpeedMps;
        public const float LinearDampingPerS = 0.55f, AngularDampingPerS = 2f;
        public const float RightingAngleDeg = 25f, RightingTorqueNm = 3000f;
        public const float BuoyLocalY = -0.2f;
        public const float BuoyDampingNsPerM = 500f, SideGripPerS = 1.5f;
        /// <summary>Per-buoy spring: the four together hold the hull's weight at its draft.</summary>
        static float SpringNPerM => MassKg * 9.81f / (4f * DraftM);
        /// <summary>
        /// 0.45 - 0.2 = 0.25 m, the draft less the buoys' 0.2 m drop below the origin. RestHeightAt
        /// subtracts this from the water height.
        /// </summary>
        public const float RestOffsetM = DraftM - 0.2f;

        /// <summary>Shallow enough to wade ashore from.</summary>
        public const float WadeDepthM = 0.6f;
        /// <summary>Max height of anything you step onto off the boat.</summary>
        public const float StepUpM = 2.5f;
        public const float FeetDepthMinM = 0.15f, FeetDepthMaxM = 1.5f;
        public const float LaunchNearM = 3f, LaunchFarM = 8f, LaunchWaterM = 1f;
        /// <summary>Past the rail there is no footing: the treads, the gunwale and the ladder head are the whole deck.</summary>
        public const float DeckMarginM = 0.15f;
        public const float DeckWalkMps = 2.5f, DeckRunMps = 4f;
        public const float HelmReachM = 0.7f;
        /// <summary>The rod is free at the bow - past here the foredeck is underfoot.</summary>
        public const float CastingDeckZ = 1.16f, CastingDeckY = 0.9f;

        /// <summary>Wheel lock-to-lock, and how fast it traverses.</summary>
        public const float WheelTurnDeg = 35f, WheelTurnDegPerS = 160f;

        /// <summary>Seat height above the boat origin - flush on the thwart, so bend shows in the deck, not in the air above it.</summary>
        public static readonly Vector3 SeatLocal = new Vector3(0f, .55f, -.9f);
        public static readonly Vector3 DeckLocal = new Vector3(0f, .85f, -2.25f);
        /// <summary>Hull buoys at the four corners of the hull.</summary>
        static readonly Vector3[] BuoyLocal =
        {
            new Vector3(-0.9f, BuoyLocalY,  1.9f), new Vector3(0.9f, BuoyLocalY,  1.9f),
            new Vector3(-0.9f, BuoyLocalY, -1.9f), new Vector3(0.9f, BuoyLocalY, -1.9f),
        };
        static readonly Vector3[] StepOffLocal =
        {
            new Vector3(2.4f, 0f, 0f), new Vector3(-2.4f, 0f, 0f),
            new Vector3(2.1f, 0f, 2.1f), new Vector3(-2.1f, 0f, 2.1f), new Vector3(2.1f, 0f, -2.1f), new Vector3(-2.1f, 0f, -2.1f),
        };

        // Deck stations along the hull and their inboard half-widths, hull-local, matching the outline
        // BoatVisual.Build extrudes, so "is this foot on the deck" agrees with what is drawn.
        static readonly float[] DeckZ = { -2.83f, -0.23f, 0.35f, 0.87f, 1.16f, 1.74f, 2.09f, 2.38f, 2.61f, 2.75f };
        static readonly float[] DeckHalfX = { 1.09f, 1.08f, 1.05f, 0.99f, 1.01f, 0.80f, 0.63f, 0.45f, 0.27f, 0.14f };
        /// <summary>The console (two tapered columns under the dash) and the outboard's clamp-and-apron block: the deck ends at them.</summary>
        static readonly Rect[] DeckBlocks =
        {
            Rect.MinMaxRect(-0.45f, -0.25f, 0.45f, 0.55f), Rect.MinMaxRect(-0.43f, 0.69f, 0.43f, 1.11f),
            Rect.MinMaxRect(-0.45f, -1.76f, 0.45f, -1.34f),
        };

        // ----------------------------------------------------------------- state

        Transform _wheelPivot;
        Quaternion _wheelRest;
        float _wheelAngle;
        Rigidbody _rb;
        PlayerAvatar _rider;
        PlayerMotor _motor;
        InteractionProbe _probe;
        float _throttle;
        float _steer;
        AudioSource _engineIdle;
        AudioSource _engineFull;
        bool _debugInput;
        bool _afloat;
        bool _walking;
        Vector3 _feet;
        float _deckVy;
        int _groundMask;

        /// <summary>The most recently spawned boat, or null.</summary>
        public static BoatController Local { get; private set; }

        /// <summary>True while a player is aboard.</summary>
        public bool Aboard { get; private set; }
        /// <summary>At the wheel rather than walking the casting deck - the one line between steering and playing the rod.</summary>
        public bool AtHelm => Aboard && !_walking;
        public Transform Seat { get; private set; }
        /// <summary>Where the hands hold the wheel; null on a hull without one.</summary>
        public Transform HelmView { get; private set; }

        public Vector3 Velocity => _rb != null ? _rb.linearVelocity : Vector3.zero;
        public float Yaw => transform.eulerAngles.y;
        /// <summary>The session's game server, or null outside a session.</summary>
        static IGameServer Server => GameSession.I != null ? GameSession.I.Server : null;

        /// <summary>Prompt for a player who is not aboard.</summary>
        public override string Prompt => InteractionProbe.Key + "board boat";

        public override void Interact(PlayerAvatar player) => Board(player);

        /// <summary>The built hull visual.</summary>
        public GameObject Hull { get; private set; }
        /// <summary>Out-rigger pole in hull space.</summary>
        public PoleBend Outrigger { get; private set; }

        /// <summary>Height the boat origin rests at over the water at this point.</summary>
        public static float RestHeightAt(Vector3 world) => WaterSurface.HeightAt(world) - RestOffsetM;

        // --------------------------------------------------------------- factory

        /// <summary>Creates a boat at the given pose on the interactable layer.</summary>
        public static BoatController Spawn(Vector3 position, Quaternion rotation)
        {
            var go = new GameObject("Boat");
            int ilayer = LayerMask.NameToLayer(Layers.Interactable);
            if (ilayer >= 0) go.layer = ilayer;
            go.transform.SetPositionAndRotation(position, rotation);
            return go.AddComponent<BoatController>();
        }

        // ------------------------------------------------------------- lifecycle

        void Awake()
        {
            // The latest Awake wins. OnDestroy only clears this if it still points at this boat.
            Local = this;
            _rb = GetComponent<Rigidbody>();
            _rb.mass = MassKg;
            _rb.linearDamping = LinearDampingPerS;
            _rb.angularDamping = AngularDampingPerS;
            _rb.interpolation = RigidbodyInterpolation.Interpolate;
            // Continuous collision detection stops a fast hull from passing through shore
            // colliders.
            _rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
            // The console and engine bias the COM aft.
            _rb.centerOfMass = new Vector3(0f, 0.1f, -0.1f);
            _groundMask = GroundMask();

            Hull = BoatVisual.Build(transform, gameObject.layer, true);
            Outrigger = PoleBend.Find(Hull.transform, "OutriggerR", "outrigger_R");

            Seat = new GameObject("Seat").transform;
            Seat.SetParent(transform, false);
            Seat.localPosition = SeatLocal;
            BuildHelm();
        }

        void BuildHelm()
        {
            // Pivot at the wheel's own centre.
            var wheel = BoatVisual.Wheel(Hull);
            // A hull without a wheel leaves HelmView null, and HandsOnWheel then hands the weapon
            // null.
            if (wheel == null) return;
            _wheelPivot = new GameObject("WheelPivot").transform;
            _wheelPivot.SetParent(transform, false);
            _wheelPivot.SetPositionAndRotation(wheel.position, wheel.rotation);
            _wheelRest = _wheelPivot.localRotation;
            // Keeping the world pose re-parents it under the pivot, so it turns about its own axis
            // without moving an inch.
            wheel.SetParent(_wheelPivot, true);
            // Where the hands grip the wheel; parented to the pivot so it turns with it.
            Vector3 reach = BoatVisual.HelmWheelLocal;
            // The rotation aligns the hull-space reach direction with the wheel's facing. HelmView
            // then sits at the wheel minus the reach, so the hands land on the rim.
            Quaternion steer = Quaternion.FromToRotation(transform.rotation * reach.normalized, wheel.forward)
                               * transform.rotation;
            HelmView = new GameObject("HelmView").transform;
            HelmView.SetParent(_wheelPivot, false);
            HelmView.SetPositionAndRotation(wheel.position - steer * reach, steer);
        }

        void OnDestroy()
        {
            // Put the rider off without a landing spot.
            if (Aboard) Release(null);
            if (Local == this) Local = null;
            // The looping engine sources live on their own objects.
            if (_engineIdle != null) Destroy(_engineIdle.gameObject);
            if (_engineFull != null) Destroy(_engineFull.gameObject);
        }

        void LateUpdate()
        {
            if (_wheelPivot != null)
            {
                // The wheel is eased toward its target at 160°/s, so from centre to the 35° lock
                // takes about 0.22 s. It is negated so that a right stick turns the wheel
                // clockwise as seen from the seat.
                _wheelAngle = Mathf.MoveTowards(_wheelAngle, -_steer * WheelTurnDeg, WheelTurnDegPerS * Time.deltaTime);
                _wheelPivot.localRotation = _wheelRest * Quaternion.Euler(0f, 0f, _wheelAngle);
            }
            // Keep the rider upright while the hull pitches and rolls.
            if (Aboard && _rider != null)
                _rider.transform.rotation = Quaternion.Euler(0f, _rider.transform.eulerAngles.y, 0f);
            // The engine sound follows the throttle alone, not the steering.
            float thrust = AtHelm ? Mathf.Abs(_throttle) : 0f;
            float speed = Mathf.Clamp01(Velocity.magnitude / MaxSpeedMps);
            // Idle fades from 0.35 to 0.105 as the throttle rises, while the full-power loop takes
            // over. Both loops only play while someone is at the helm.
            Sfx.Hold(ref _engineIdle, Sfx.EngineIdle, AtHelm, .35f * (1f - .7f * thrust), .9f + .2f * speed);
            Sfx.Hold(ref _engineFull, Sfx.EngineFull, AtHelm && thrust > .05f, .45f * thrust, .85f + .3f * speed);
        }

        /// <summary>Drives the boat without a rider's input.</summary>
        public void DebugSetInput(float throttle, float steer)
        {
            _debugInput = true;
            _throttle = Mathf.Clamp(throttle, -1f, 1f);
            _steer = Mathf.Clamp(steer, -1f, 1f);
        }

        void Update()
        {
            if (!Aboard)
            {
                // Debug input persists while nobody is aboard. Otherwise the controls are zeroed
                // so the hull coasts.
                if (!_debugInput) { _throttle = 0f; _steer = 0f; }
                return;
            }
            // If the rider object was destroyed while aboard, the seat is freed and no landing
            // spot is given.
            if (_rider == null) { Release(null); return; } // escape hatch only, never reached normally.
            KeepAtSea();
            var input = _rider.Input;

            // !_walking: THE LINE. At the wheel the stick steers; on the deck the same input zeroes here
            // and walks you instead.
            if (!_debugInput)
            {
                bool live = !_walking && input != null && input.GameplayEnabled && !Hud.IsUiOpen;
                _throttle = live ? Mathf.Clamp(input.Move.y, -1f, 1f) : 0f;
                _steer = live ? Mathf.Clamp(input.Move.x, -1f, 1f) : 0f;
            }
            // Deck walking only reads input when gameplay has focus. A null input still runs
            // gravity and landing.
            if (_walking) WalkDeck(input != null && input.GameplayEnabled && !Hud.IsUiOpen ? input : null);

            // Behind a HUD panel no prompt shows.
            if (Hud.IsUiOpen)
            {
                Hud.Interact("");
                return;
            }

            // First claim: a dead fish within reach.
            var dead = DeadFishInReach(_rider.transform.position);
            if (dead != null)
            {
                Hud.Interact($"{InteractionProbe.Key}grab   +{dead.Info.ValueCoins} fish");
                if (input != null && input.InteractPressed && !Hud.InputSuppressedThisFrame)
                {
                    dead.OnGrabRequested();
                    Server?.GrabFish(dead.FishId);
                }
                return;
            }

            bool press = input != null && input.InteractPressed && !Hud.InputSuppressedThisFrame;
            // Taking the helm is checked before going ashore, so standing by the seat always
            // offers the wheel.
            if (_walking && ByTheWheel(_feet))
            {
                Hud.Interact(InteractionProbe.Key + "take the helm");
                if (press) TakeHelm();
            }
            // Going ashore takes priority over leaving the helm.
            else if (CanDisembark(out _))
            {
                Hud.Interact(InteractionProbe.Key + "go ashore");
                if (press) Disembark();
            }
            else if (!_walking)
            {
                Hud.Interact(InteractionProbe.Key + "leave the helm");
                if (press) LeaveHelm();
            }
            else Hud.Interact("");
        }

        void LeaveHelm()
        {
            _walking = true;
            HandsOnWheel(false);
            // Walking begins at the seat point. _feet is hull-local and measured from the boat
            // origin, not the seat.
            _feet = SeatLocal;
            _deckVy = 0f;
        }

        void TakeHelm()
        {
            _walking = false;
            HandsOnWheel(true);
            // Back onto the seat.
            if (_rider != null) _rider.transform.localPosition = Vector3.zero;
        }

        /// <summary>Puts the rider's hands on the wheel, or takes them off.</summary>
        void HandsOnWheel(bool on)
        {
            var weapon = _rider != null ? _rider.GetComponent<WeaponController>() : null;
            if (weapon != null) weapon.HoldWheel(on ? HelmView : null);
        }

        /// <summary>
        /// Foot movement on the deck, hull-local, so you walk in the deck's own frame and turning what
        /// you are facing does not skid you into the bulwark. The player's own gravity and jump speed -
        /// same jump, same landing as everywhere else.
        /// </summary>
        void WalkDeck(PlayerInputReader input)
        {
            float dt = Time.deltaTime;
            var t = _rider.transform;
            var m = input != null ? input.Move : Vector2.zero;
            // Input is taken relative to the rider's facing, then moved into hull space and
            // flattened, so pitching does not add vertical speed.
            Vector3 wish = transform.InverseTransformDirection(t.right * m.x + t.forward * m.y);
            wish.y = 0f;
            if (wish.sqrMagnitude > 1f) wish.Normalize();
            float speed = input != null && input.Sprint ? DeckRunMps : DeckWalkMps;
                _feet = DeckStep(_feet, wish * (speed * dt));
            float ground = DeckHeightAt(_feet.z);
            // A 1 mm tolerance keeps float error on the deck from reading as airborne.
            bool grounded = _feet.y <= ground + 0.001f;
            // Without a PlayerMotor, a jump of 5 m/s and gravity of 20 m/s² are used.
            float jump = _motor != null ? _motor.jumpSpeed : 5f;
            float gravity = _motor != null ? _motor.gravity : 20f;
            if (grounded) _deckVy = input != null && input.JumpPressed ? jump : 0f;
            else _deckVy -= gravity * dt;
            _feet.y = Mathf.Max(ground, _feet.y + _deckVy * dt);
            // The rider is a child of Seat, so the seat offset is taken off.
            t.localPosition = _feet - SeatLocal;
        }

        /// <summary>Deck height under the feet: the main deck aft, the raised casting deck at the bow.</summary>
        public static float DeckHeightAt(float z)
            => z < CastingDeckZ ? 0.55f : CastingDeckY;

        /// <summary>Within reach of the helm seat.</summary>
        public static bool ByTheWheel(Vector3 local)
            => new Vector2(local.x - SeatLocal.x, local.z - SeatLocal.z).magnitude <= HelmReachM;

        /// <summary>
        /// Takes hull-local coordinates. Only x and z are tested.
        /// </summary>
        public static bool OnDeck(Vector3 local)
        {
            // Points within 0.15 m of the bow and stern stations, outside the tapered half-width,
            // or within 0.15 m of a console or outboard block are off the deck, so a foot never
            // overlaps the rail or the console.
            if (local.z < DeckZ[0] + DeckMarginM || local.z > DeckZ[DeckZ.Length - 1] - DeckMarginM
                || Mathf.Abs(local.x) > HalfWidthAt(local.z)) return false;
            foreach (var b in DeckBlocks)
                if (local.x > b.xMin - DeckMarginM && local.x < b.xMax + DeckMarginM && local.z > b.yMin - DeckMarginM && local.z < b.yMax + DeckMarginM) return false;
            return true;
        }

        /// <summary>Inboard half-width of the hull's outline at this point - linear between the ring sections.</summary>
        static float HalfWidthAt(float z)
        {
            // Starts at 1 so that i - 1 is always a valid station. A z past either end clamps to
            // the first or last span, and InverseLerp clamps the fraction to that span's end.
            int i = 1;
            while (i < DeckZ.Length - 1 && z > DeckZ[i]) i++;
            // The 0.15 m inset keeps feet off the rail. For z = 0, between stations -0.23 and
            // 0.35: t ≈ 0.40, so the width is 1.08 + (1.05 - 1.08) * 0.40 ≈ 1.068, and the
            // half-width is ≈ 0.918 m.
            return Mathf.Lerp(DeckHalfX[i - 1], DeckHalfX[i], Mathf.InverseLerp(DeckZ[i - 1], DeckZ[i], z)) - DeckMarginM;
        }

        /// <summary>
        /// Slides along the rail instead of freezing: when the whole step is off the deck (the
        /// diagonal in most corners), falling back to the two axes turns walking along the bow
        /// into walking against it.
        /// </summary>
        public static Vector3 DeckStep(Vector3 from, Vector3 delta)
        {
            // Tries the full diagonal first, then each axis alone, so a step into the rail keeps
            // its sliding component. When all three fail, the feet stay put.
            if (TryStep(from, delta.x, delta.z, out var to) || TryStep(from, delta.x, 0f, out to)
                || TryStep(from, 0f, delta.z, out to)) return to;
            return from;
        }

        static bool TryStep(Vector3 from, float dx, float dz, out Vector3 to)
        {
            to = from + new Vector3(dx, 0f, dz);
            float half = HalfWidthAt(to.z);
            // The step is clamped inside the outline before the check, so pressing sideways into
            // the rail pins the feet to it instead of rejecting the step.
            to.x = Mathf.Clamp(to.x, -half, half);
            return OnDeck(to);
        }

        void FixedUpdate()
        {
            Buoyancy();
            Drive();
            Righting();
        }

        void Buoyancy()
        {
            float spring = SpringNPerM;
            float maxForce = MassKg * 9.81f; // the hull's weight, never more
            _afloat = false;
            for (int i = 0; i < BuoyLocal.Length; i++)
            {
                Vector3 p = transform.TransformPoint(BuoyLocal[i]);
                float surface = WaterSurface.HeightAt(p);
                float depth = surface - p.y;
                // A buoy above the water adds nothing. _afloat stays true if any one buoy is wet,
                // and Drive needs it.
                if (depth <= 0f) continue;
                _afloat = true;
                // Soft spring + point damping = the bob. Depth is clamped so a dunked or capsized
                // buoy cannot invent an ever larger force.
                float buoy = spring * Mathf.Min(depth, 0.9f);
                // The damping is clamped to ±3433.5 N, the hull's weight, so a fast plunge cannot
                // fling the hull upward.
                float damp = Mathf.Clamp(BuoyDampingNsPerM * _rb.GetPointVelocity(p).y, -maxForce, maxForce);
                _rb.AddForceAtPosition(Vector3.up * (buoy - damp), p, ForceMode.Force);
            }
        }

        void Drive()
        {
            // Out of the water there is no thrust, steering or side grip. Buoyancy must run first
            // in the same step to set _afloat.
            if (!_afloat) return;

            // Forward direction projected flat, so a nosedip can't shove us into the lakebed.
            Vector3 fwd = transform.forward;
            fwd.y = 0f;
            // When the bow points straight up or down the projection vanishes, so world forward
            // stands in and normalising a zero vector is never needed.
            fwd = fwd.sqrMagnitude > 0.0001f ? fwd.normalized : Vector3.forward;
            Vector3 v = _rb.linearVelocity;
            Vector3 flat = new Vector3(v.x, 0f, v.z);
            float along = Vector3.Dot(flat, fwd);

            if (Mathf.Abs(_throttle) > 0.01f)
            {
                // Forward tops out at the lower of the hull's top speed and the set cap; reverse at 4.2 m/s.
                float limit = _throttle >= 0f ? Mathf.Min(MaxSpeedMps, SpeedCapMps) : -4.2f;
                // Thrust is only cut once the speed along the heading reaches the limit, not
                // applied as a brake. Damping is what slows the hull past the limit.
                bool underLimit = _throttle >= 0 ? along < limit : along > limit;
                // Reverse pushes at half thrust; the force acts at the stern.
                if (underLimit) _rb.AddForceAtPosition(fwd * (ThrustN * _throttle * (_throttle >= 0f ? 1f : 0.5f)),
                    transform.TransformPoint(new Vector3(0f, BuoyLocalY, -2.2f)), ForceMode.Force);
            }
            if (Mathf.Abs(_steer) > 0.01f)
            {
                // Steering at low speed is sludgy. Torque scaled by how fast she's actually moving.
                float authority = Mathf.Clamp(flat.magnitude / 4f, 0.35f, 1f);
                _rb.AddTorque(Vector3.up * (SteerTorqueNm * _steer * authority), ForceMode.Force);
            }

            // Lateral grip - kills slide without touching forward/adrift momentum.
            Vector3 side = Vector3.Cross(Vector3.up, fwd);
            float lateral = Vector3.Dot(flat, side);
            // This is proportional grip: 1 m/s of sideways slide gives 350 * 1.5 = 525 N back.
            // Only the component across the heading is touched.
            _rb.AddForce(side * (-lateral * MassKg * SideGripPerS), ForceMode.Force);
        }

        void Righting()
        {
            Vector3 up = transform.up;
            float tilt = Vector3.Angle(up, Vector3.up);
            // Up to 25° of tilt is left to the buoys. Past that, torque grows linearly: 47.5°
            // gives 1500 Nm, and it reaches the full 3000 Nm at 70°.
            if (tilt <= RightingAngleDeg) return;
            Vector3 axis = Vector3.Cross(up, Vector3.up);
            // When upside down the cross product vanishes, so the hull rolls about its own forward
            // axis.
            if (axis.sqrMagnitude < 1e-6f) axis = transform.forward;
            _rb.AddTorque(axis.normalized * (RightingTorqueNm * Mathf.Clamp01((tilt - RightingAngleDeg) / 45f)),
                ForceMode.Force);
        }

        // ---------------------------------------------------------- board/leave

        /// <summary>Seats the player at the helm straight away, with no easing.</summary>
        public void Board(PlayerAvatar player)
        {
            if (Aboard || player == null) return;
            _rider = player;
            _motor = player.GetComponent<PlayerMotor>();
            _probe = player.GetComponent<InteractionProbe>();

            // Character keeps its own world yaw so facing doesn't spin wildly.
            float yawWorld = player.transform.eulerAngles.y;
            // A PlayerMotor is told it is aboard. A bare CharacterController is disabled instead,
            // so it stops fighting the parenting.
            if (_motor != null) _motor.Aboard = true;
            else
            {
                var cc = player.GetComponent<CharacterController>();
                if (cc != null) cc.enabled = false;
            }
            if (_probe != null) _probe.enabled = false; // prompts are for ashore; the boat owns Interact
            // Parenting to Seat makes the rider ride the hull's motion. The world yaw is put back
            // right after, because parenting with false would adopt the hull's yaw.
            player.transform.SetParent(Seat, false);
            player.transform.localPosition = Vector3.zero;
            player.transform.rotation = Quaternion.Euler(0f, yawWorld, 0f);
            Aboard = true;
            _walking = false; // always at the helm when you board - walking is your own choice
            HandsOnWheel(true);
            _debugInput = false;
            _throttle = 0f;
            _steer = 0f;
            // Clearing the throttle on the sail request means a fresh boarding can ask at once.
            _nextSailAt = 0f;
            KeepAtSea();
            Sfx.PlayAt(Sfx.Splash, transform.position, .18f, .75f);
        }

        /// <summary>Earliest time the next SetSail request may go out.</summary>
        float _nextSailAt;

        void KeepAtSea()
        {
            var game = Server;
            // This only acts in-world while docked at a known island that is not yet at sea.
            if (game == null || !game.InWorld || game.AtSea || !game.Island.HasValue || Time.time < _nextSailAt) return;
            var isle = game.Island.Value;
            var p = _rider != null ? _rider.transform.position : transform.position;
            if (!WorldGrid.NearIsland(p.x, p.z, isle.CellX, isle.CellZ)) return;
            // Requests are limited to one every 2 s while near the island.
            _nextSailAt = Time.time + 2f; // re-asserting an unsailed boat is a no-op, so this only bounds the RPC rate against drift
            game.SetSail();
        }

        /// <summary>Nearest caught-and-dead fish within 3.5 m.</summary>
        static FishAgent DeadFishInReach(Vector3 from)
        {
            if (FishSpawner.I == null) return null;
            FishAgent best = null;
            float bestDist = 3.5f;
            foreach (var kv in FishSpawner.I.Agents)
            {
                var f = kv.Value;
                if (f == null || !f.CanGrab) continue;
                float d = Vector3.Distance(f.transform.position, from);
                if (d < bestDist) { bestDist = d; best = f; }
            }
            return best;
        }

        public static int GroundMask()
            => ~LayerMask.GetMask(Layers.Player, Layers.Lure, Layers.Remote, Layers.Water, Layers.Fish, Layers.Interactable);
        public static bool TryGroundAt(Vector3 world, int mask, out float y)
        {
            // The world's height query is used first. The raycast starts 8 m above and reaches 20
            // m, which covers 12 m below the point, and it skips triggers.
            if (World.TryGroundHeight(world, out y)) return true;
            if (Physics.Raycast(new Vector3(world.x, world.y + 8f, world.z), Vector3.down,
                out var hit, 20f, mask, QueryTriggerInteraction.Ignore)) { y = hit.point.y; return true; }
            y = 0f;
            return false;
        }

        /// <summary>Whether the water here is at least this deep; with no ground found it counts as deep.</summary>
        public static bool WaterDeeperThan(Vector3 world, float minDepth, int mask)
            => !TryGroundAt(world, mask, out float y) || WaterSurface.HeightAt(new Vector3(world.x, y, world.z)) - y >= minDepth;

        /// <summary>True only onto solid ground at roughly your own deck height, within reach - never a hop over the side into deeper water.</summary>
        public bool CanDisembark(out Vector3 stand)
        {
            stand = default;
            Vector3 fwd = transform.forward;
            fwd.y = 0f;
            var flatRot = fwd.sqrMagnitude > 0.0001f ? Quaternion.LookRotation(fwd.normalized, Vector3.up) : Quaternion.identity;
            float deepest = float.MaxValue;

            for (int i = 0; i < StepOffLocal.Length; i++)
            {
                // The offsets are rotated by yaw only, so a heeling hull does not tilt the probe
                // ring.
                Vector3 probe = transform.position + flatRot * StepOffLocal[i];
                // Ground higher than 2.5 m above the boat origin is skipped as too tall to step
                // onto.
                if (!TryGroundAt(probe, _groundMask, out float ground)
                    || ground > transform.position.y + StepUpM) continue;
                float depth = WaterSurface.HeightAt(new Vector3(probe.x, ground, probe.z)) - ground;
                // The shallowest spot within wading depth wins among the six probes around the
                // hull.
                if (depth > WadeDepthM || depth >= deepest) continue;
                deepest = depth;
                // The stand point is lifted 5 cm so the player does not spawn intersecting the
                // ground.
                stand = new Vector3(probe.x, ground + .05f, probe.z);
            }
            // MaxValue survives only if no probe qualified.
            return deepest != float.MaxValue;
        }

        /// <summary>Lift the player off the boat and onto solid ground. No-op if there's nowhere safe to stand.</summary>
        public void Disembark()
        {
            if (!Aboard || !CanDisembark(out var stand)) return;
            var pl = _rider;
            var motor = _motor;
            float yaw = pl != null ? pl.transform.eulerAngles.y : Yaw;
            // The player is released before the teleport so the seat does not snap them back.
            Release(stand); // leave the seat so the teleport's pose isn't overwritten by the seated localPosition-zero override.
            if (motor != null) motor.Teleport(stand, Quaternion.Euler(0f, yaw, 0f));
            else if (pl != null) pl.transform.SetPositionAndRotation(stand, Quaternion.Euler(0f, yaw, 0f));

            // Dock at the island just stepped onto, unless already docked there.
            var near = World.NearestIsland(stand, 65f);
            if (near == null) return;
            var home = World.Home;
            var game = Server;
            // The player docks at the island stepped onto unless already docked at that same home
            // island.
            if (game != null && (game.AtSea || home == null || home.IslandId != near.IslandId))
                game.Dock(near.IslandId);
        }

        void Release(Vector3? stand)
        {
            var pl = _rider;
            HandsOnWheel(false);
            Aboard = false;
            _walking = false;
            _debugInput = false;
            _throttle = 0f;
            _steer = 0f;
            if (pl != null)
            {
                // Detaching keeps the world pose, then the stand point replaces the position if
                // one is given.
                pl.transform.SetParent(null, true);
                if (stand.HasValue) pl.transform.position = stand.Value;
            }
            if (_motor != null) _motor.Aboard = false;
            else if (pl != null)
            {
                var cc = pl.GetComponent<CharacterController>();
                if (cc != null) cc.enabled = true;
            }
            if (_probe != null) _probe.enabled = true;
            _rider = null;
            _motor = null;
            _probe = null;
            Hud.Interact("");
        }
    }
}
