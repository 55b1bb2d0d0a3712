using System;
using FishOrDie.Core.Net;
using FishOrDie.Core.Sim;
using FishOrDie.Core.Sim.Launch;
using FishOrDie.Net;
using FishOrDie.Rules;
using UnityEngine;
using UnityEngine.Rendering;
using Vec3 = UnityEngine.Vector3;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// Presentation for one remote player: the figure (or a primitive stand-in), the held rod or weapon,
    /// the fishing line toward the interpolated lure, the boat while riding and a name label.
    /// </summary>
    public class RemotePlayerView : MonoBehaviour
    {
        public ulong PlayerId { get; private set; }
        public string PlayerName { get; private set; } = "";
        public ushort SkinItemId { get; private set; } = Skins.DefaultId;
        public ushort HeldItemId { get; private set; } = Shop.StarterRodId;
        /// <summary>The peer's animation state — drives the figure, the walk bob, the rod and the line.</summary>
        public PlayerAnim Anim { get; private set; }
        /// <summary>Last reported line tension, 0..1.</summary>
        public float Tension { get; private set; }
        /// <summary>The lure position from the latest snapshot.</summary>
        public Vec3 LurePosition { get; private set; }
        /// <summary>Where the line was last drawn to.</summary>
        public Vec3 LineEnd => _lineEnd;
        /// <summary>How far the rod is bent right now.</summary>
        public float RodBend => _rodBend;
        /// <summary>How many shots this peer fired since it spawned.</summary>
        public int ShotsSeen { get; private set; }
        public bool LineVisible => _line != null && _line.enabled;

        /// <summary>Head tilt per degree of aim pitch.</summary>
        const float PitchBodyLean = 0.6f;
        public const float LabelCullM = 60f, RodCullM = 200f;
        public const float RodGripBack = 0.28f;

        readonly RemoteEntityInterpolator _interp = new RemoteEntityInterpolator();
        readonly RopeSim _rope = new RopeSim(24) { FloorAt = FishingLine.WaterAt };
        readonly CastTrail _trail = new CastTrail();
        Transform _body, _head, _hat, _hand, _pitchPivot;
        Renderer _bodyR, _headR, _hatR;
        FodCharacter _figure;
        RodViewModel _rod;
        GameObject _gun;
        GameObject _boat;
        ushort _gunItem;
        LineRenderer _line;
        bool _lineOut;
        CastStyle _castStyle;
        PlayerAnim _lastAnim;
        Vec3 _lureFrom, _lureTo;
        float _lureAt, _lureEvery = 0.1f;
        Vector3[] _lineBuf;
        TMPro.TextMeshPro _label;
        Vec3 _lineEnd;
        float _rodBend, _pitch;
        ushort _lastShotSeq;
        bool _shotInit;
        float _bob;

        public static bool WorldLabels = true;   // false hides every name label

        public static RemotePlayerView Create(ulong playerId, string name, ushort skin)
        {
            var go = new GameObject($"Remote_{playerId}");
            int remote = LayerMask.NameToLayer("Remote");
            var view = go.AddComponent<RemotePlayerView>();
            view.PlayerId = playerId;
            // Falls back to the object's default layer when the project defines no "Remote" layer
            // (NameToLayer returns -1).
            view.Build(remote >= 0 ? remote : go.layer);
            view.SetName(name);
            view.ApplySkin(skin);
            return view;
        }

        void Build(int layer)
        {
            gameObject.layer = layer;

            // the art prefab when it is available, primitives otherwise
            GameObject model = FodArt.Prefab("player");
            if (model != null)
                BuildFigure(model, layer);
            else
                BuildPrimitive(layer);

            var lineGo = new GameObject("Line");
            lineGo.transform.SetParent(transform, false);
            _line = lineGo.AddComponent<LineRenderer>();
            _line.sharedMaterial = Mats.Get("Line");
            _line.positionCount = 0;
            _line.startWidth = 0.008f;
            _line.endWidth = 0.03f;
            _line.useWorldSpace = true;
            _line.shadowCastingMode = ShadowCastingMode.Off;
            _line.enabled = false;

            var labelGo = new GameObject("Name");
            labelGo.transform.SetParent(transform, false);
            labelGo.transform.localPosition = new Vec3(0f, 2.15f, 0f);
            _label = labelGo.AddComponent<TMPro.TextMeshPro>();
            _label.alignment = TMPro.TextAlignmentOptions.Center;
            _label.fontSize = 3f;
            _label.color = Color.white;
            _label.outlineWidth = 0.2f;
            _label.outlineColor = new Color32(0, 0, 0, 200);
            _label.rectTransform.sizeDelta = new Vector2(6f, 1f);
        }

        /// <summary>Instantiate the shared player prefab and hang the rod in its right-hand socket, or on the prefab's root when it has none.</summary>
        void BuildFigure(GameObject prefab, int layer)
        {
            var go = Instantiate(prefab, transform, false);
            go.name = "Figure";
            WorldAssets.SetLayerRecursive(go, layer);
            _figure = go.GetComponentInChildren<FodCharacter>();

            var sockets = go.GetComponent<FodSockets>();
            _head = sockets != null ? sockets.head : null;
            _hand = sockets != null && sockets.handR != null ? sockets.handR : go.transform;

            _rod = RodViewModel.Create(_hand);
            // Slides the rod back along its own forward axis by RodGripBack so the hand holds the
            // grip rather than the butt.
            _rod.transform.localPosition -= _rod.transform.localRotation * Vec3.forward * RodGripBack;
            foreach (var t in _rod.GetComponentsInChildren<Transform>(true))
                t.gameObject.layer = layer;
        }

        /// <summary>Without the art prefab every peer is a capsule with a head and a hat.</summary>
        void BuildPrimitive(int layer)
        {
            _body = GameObject.CreatePrimitive(PrimitiveType.Capsule).transform;
            _body.name = "Body";
            _body.gameObject.layer = layer;
            _body.SetParent(transform, false);
            _body.localPosition = new Vec3(0f, 0.9f, 0f);
            _body.localScale = new Vec3(0.7f, 0.9f, 0.7f);
            _bodyR = _body.GetComponent<Renderer>();

            _head = GameObject.CreatePrimitive(PrimitiveType.Sphere).transform;
            _head.name = "Head";
            _head.gameObject.layer = layer;
            _head.SetParent(transform, false);
            _head.localPosition = new Vec3(0f, 1.62f, 0f);
            _head.localScale = Vec3.one * 0.42f;
            _headR = _head.GetComponent<Renderer>();
            // Head and hat drop their colliders; the body capsule keeps its collider.
            Destroy(_head.GetComponent<Collider>());

            _hat = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
            _hat.name = "Hat";
            _hat.gameObject.layer = layer;
            _hat.SetParent(_head, false);
            _hat.localPosition = new Vec3(0f, 0.45f, 0.1f);   // a wide flat block above the head
            _hat.localScale = new Vec3(1.3f, 0.25f, 1.5f);
            _hatR = _hat.GetComponent<Renderer>();
            Destroy(_hat.GetComponent<Collider>());

            _pitchPivot = new GameObject("PitchPivot").transform;
            _pitchPivot.SetParent(transform, false);
            _pitchPivot.localPosition = new Vec3(0f, 1.35f, 0f);
            _hand = new GameObject("Hand").transform;
            _hand.SetParent(_pitchPivot, false);
            _hand.localPosition = new Vec3(0.32f, -0.15f, 0.35f);

            _rod = RodViewModel.Create(_hand);
            foreach (var t in _rod.GetComponentsInChildren<Transform>(true))
                t.gameObject.layer = layer;
        }

        public void SetName(string name)
        {
            PlayerName = name ?? "";
            if (_label != null) _label.text = PlayerName;
        }

        /// <summary>The highlighted player's name turns amber and grows a touch.</summary>
        public void SetHighlight(bool on)
        {
            if (_label == null) return;
            _label.color = on ? new Color(1f, 0.72f, 0.2f) : Color.white;
            _label.fontSize = on ? 3.6f : 3f;
        }

        public void ApplySkin(ushort skin)
        {
            SkinItemId = skin;
            // The result is ignored, so an unknown skin id tints with the default value of the
            // skin struct.
            Skins.TryGet(skin, out var s);
            // The figure tints itself; the renderer fields below are set only by the primitive
            // build.
            if (_figure != null) { _figure.SetTint(s.Body, s.Accent, s.Hat); return; }

            // per-player materials tinted with the skin's colours
            _bodyR.sharedMaterial = Mats.Clone("FishBase", Rgb(s.Body));
            _headR.sharedMaterial = Mats.Clone("FishBase", Rgb(s.Accent));
            _hatR.sharedMaterial = Mats.Clone("FishBase", Rgb(s.Hat));
        }

        /// <summary>
        /// Reads a packed 0xRRGGBB value and ignores the top byte; e.g. 0xFF8000 gives (1, 0.502,
        /// 0).
        /// </summary>
        static Color Rgb(uint c) => new Color(((c >> 16) & 0xff) / 255f, ((c >> 8) & 0xff) / 255f, (c & 0xff) / 255f);

        public void Apply(in PresenceSnapshot p)
        {
            _interp.Push(Time.time, new Vec3(p.X, p.Y, p.Z), p.Yaw, p.Pitch, new Vec3(p.Vx, p.Vy, p.Vz));
            Anim = p.Anim;
            Tension = p.Tension / 255f;

            LurePosition = new Vec3(p.LureX, p.LureY, p.LureZ);
            // start the new interval where the lure is showing now, unless it jumped more than 15 m
            _lureFrom = _shotInit && (LurePosition - _lureTo).sqrMagnitude <= 15f * 15f ? LureShown() : LurePosition;
            // The ease duration tracks the measured gap between lure updates, clamped to 20..250
            // ms; e.g. updates 80 ms apart ease over 0.08 s, while a 1 s stall still eases over
            // only 0.25 s.
            _lureEvery = Mathf.Clamp(Time.time - _lureAt, 0.02f, 0.25f);
            _lureAt = Time.time;
            _lureTo = LurePosition;

            if (p.HeldItemId != HeldItemId)
            {
                HeldItemId = p.HeldItemId;
                RefreshHeld();
            }

            // The first snapshot only records ShotSeq, so a peer that comes into view does not
            // replay a shot it fired earlier; any later change, including a wrap of the ushort,
            // replays exactly one shot.
            if (_shotInit && p.ShotSeq != _lastShotSeq)
                Shoot(in p);
            _lastShotSeq = p.ShotSeq;
            _shotInit = true;
        }

        void RefreshHeld()
        {
            // Any held item that is not a weapon is shown as the rod.
            bool isRod = !Weapons.IsWeapon(HeldItemId);
            _rod.SetVisible(isRod);
            if (_gun != null) _gun.SetActive(false);
            if (isRod) return;
            // The weapon model is rebuilt only when the item changes, and is otherwise re-shown as
            // it is.
            if (_gun == null || _gunItem != HeldItemId)
            {
                if (_gun != null) Destroy(_gun);
                _gun = WeaponViewModel.Build(HeldItemId, _hand);
                _gunItem = HeldItemId;
                foreach (var t in _gun.GetComponentsInChildren<Transform>(true))
                    t.gameObject.layer = gameObject.layer;
            }
            _gun.SetActive(true);
        }

        Vec3 AimDirection()
        {
            float yaw = transform.eulerAngles.y;
            return Quaternion.Euler(_pitch, yaw, 0f) * Vec3.forward;
        }

        /// <summary>Replays a peer's shot when its snapshot's ShotSeq changes: a melee swing, or a muzzle flash,
        /// the projectiles and the shot sound.</summary>
        void Shoot(in PresenceSnapshot p)
        {
            ShotsSeen++;
            // Aims with the pitch carried in the shot's snapshot rather than the interpolated
            // pitch.
            _pitch = p.Pitch;
            if (Weapons.TryGet(HeldItemId, out var w) && w.Melee)
            {
                if (_figure != null) _figure.Restart("Swing", 0.05f);
                Sfx.PlayAt("swing", _hand.position, 0.5f, UnityEngine.Random.Range(0.9f, 1.1f));
                return;
            }
            Transform muzzle = null;
            if (_gun != null && _gun.activeSelf) muzzle = _gun.transform.Find("Muzzle");
            // Without an active gun that has a "Muzzle" child, shots start at the hand.
            Vec3 origin = muzzle != null ? muzzle.position : _hand.position;
            Vec3 dir = AimDirection();
            // Shots ignore remote players, lures and water.
            int mask = ~LayerMask.GetMask("Remote", "Lure", "Water");
            Fx.MuzzleFlash(origin);
            var ammo = Ballistics.For(HeldItemId);
            // Fires at least one projectile even when the weapon lists zero pellets.
            for (int i = 0; i < Mathf.Max(1, w.Pellets); i++)
            {
                Quaternion spread = Quaternion.Euler(UnityEngine.Random.Range(-w.SpreadDeg, w.SpreadDeg), UnityEngine.Random.Range(-w.SpreadDeg, w.SpreadDeg), 0f);
                Projectiles.Fire(origin, spread * dir, in ammo, origin, mask);
            }
            if (_gun != null) WeaponViewModel.Play(_gun, "Fire");
            Sfx.PlayAt(HeldItemId == 601 ? "shot_uzi" : HeldItemId == 602 ? "shot_ak" : HeldItemId == 603 ? "shot_shotgun" : "shot_pistol",
                       origin, 0.5f, UnityEngine.Random.Range(0.95f, 1.05f));
        }

        void Update()
        {
            if (_interp.Sample(Time.time, out var pos, out float yaw, out float pitch))
            {
                transform.SetPositionAndRotation(pos, Quaternion.Euler(0f, yaw, 0f));
                _pitch = pitch;
            }
            // Refreshed every frame, including frames where sampling fails, so the shared table
            // always holds this peer's latest shown position; OnDestroy removes the entry.
            RemotePlayers.Positions[PlayerId] = transform.position;

            if (_pitchPivot != null) _pitchPivot.localRotation = Quaternion.Euler(_pitch, 0f, 0f);
            if (_figure == null && _head != null)
                _head.localRotation = Quaternion.Euler(_pitch * PitchBodyLean, 0f, 0f);

            Camera cam = Camera.main;
            // With no main camera the distance is 0, so labels and rod posing stay on rather than
            // being culled.
            float distCull = cam != null ? Vec3.Distance(transform.position, cam.transform.position) : 0f;

            // riding a boat shows the boat and keeps the rod at rest; a dead angler's primitive body lies down
            bool onBoat = Anim == PlayerAnim.Boating;
            if (onBoat && _boat == null) BuildBoat();
            if (_boat != null && _boat.activeSelf != onBoat) _boat.SetActive(onBoat);

            bool dead = Anim == PlayerAnim.Dead;
            bool walking = !onBoat && (Anim == PlayerAnim.Walk || Anim == PlayerAnim.Sprint);
            if (_figure != null)
            {
                // the cast clip's style comes from charge and pitch, chosen while charging or when the cast begins
                if (Anim == PlayerAnim.Charging || Anim == PlayerAnim.Casting)
                {
                    // The style is recomputed every Windup frame and once on the first Cast frame,
                    // then kept for the rest of the cast, so pitch changes mid-cast do not switch
                    // clips.
                    if (Anim == PlayerAnim.Charging || _lastAnim != PlayerAnim.Casting)
                        _castStyle = CastCharge.StyleFor(Tension, _pitch);
                    // fall back to the plain clip when the figure has no styled variant
                    string chClip = (Anim == PlayerAnim.Charging ? "Charging" : "Casting")
                                    + FishingController.StyleSuffix(_castStyle);
                    if (!_figure.Has(chClip)) chClip = Anim == PlayerAnim.Charging ? "Charging" : "Casting";
                    _figure.Play(chClip, 0.15f);
                }
                // a melee swing was started by Shoot — playing the state here would cut it short
                else if (Anim != PlayerAnim.Shooting || !(Weapons.TryGet(HeldItemId, out var rw) && rw.Melee))
                    _figure.Play(Anim);
                _lastAnim = Anim;
            }
            else
            {
                _body.localRotation = Quaternion.Slerp(_body.localRotation,
                    dead ? Quaternion.Euler(0f, 0f, 80f)
                           : Quaternion.identity, Time.deltaTime * 6f);
                // The bob used here is the previous frame's value; it is updated just below.
                _body.localPosition = dead ? new Vec3(0f, 0.45f, 0f) : new Vec3(0f, 0.9f + _bob, 0f);
                // Sprint bobs faster than walking
                _bob = walking
                    ? Mathf.Sin(Time.time * (Anim == PlayerAnim.Sprint ? 14f : 9f)) * 0.03f
                    : Mathf.Lerp(_bob, 0f, Time.deltaTime * 8f);
            }

            if (distCull <= RodCullM)
            {
                // On a boat the rod is posed as Idle, so it stays unbent and at rest whatever the
                // reported state.
                PlayerAnim poseAnim = onBoat ? PlayerAnim.Idle : Anim;
                bool hooked = poseAnim == PlayerAnim.Reeling
                    || (poseAnim == PlayerAnim.Fighting && Tension > 0f);
                // Bend follows tension only while waiting, fighting or reeling; every other state
                // straightens the rod.
                _rodBend = (poseAnim == PlayerAnim.Soaking || poseAnim == PlayerAnim.Fighting) || hooked
                    ? Tension : 0f;
                // The pull direction comes from the rope only while the line is drawn; otherwise
                // zero is passed.
                _rod.SetBend(_rodBend, _line.enabled ? FishingLine.PullAt(_rope) : Vec3.zero);
                // the figure's animation poses the hand itself
                if (_figure == null)
                {
                    float rodPitch =
                        poseAnim == PlayerAnim.Charging ? -55f :
                        (poseAnim == PlayerAnim.Casting ? 15f :
                        ((poseAnim == PlayerAnim.Soaking || poseAnim == PlayerAnim.Fighting) ? 5f :
                        (hooked ? -20f * Tension : 0f)));
                    _rod.SetCharge(poseAnim == PlayerAnim.Charging ? 1f : 0f);
                    _hand.localRotation = Quaternion.Slerp(_hand.localRotation, Quaternion.Euler(rodPitch, 0f, 0f), Time.deltaTime * 10f);
                }

                // the line shows while a rod is cast out, waiting, reeling or fighting
                _lineOut = !onBoat && !Weapons.IsWeapon(HeldItemId) && (Anim == PlayerAnim.Casting || Anim == PlayerAnim.Soaking || Anim == PlayerAnim.Reeling || Anim == PlayerAnim.Fighting);
            }
            else
            {
                // Beyond RodCullM the line is switched off along with the rod posing.
                _lineOut = false;
            }

            if (!_lineOut && _line.enabled) _line.enabled = false;

            if (_label == null) return;
            bool showLabel = WorldLabels && distCull <= LabelCullM;
            if (_label.enabled != showLabel) _label.enabled = showLabel;
            if (showLabel && cam != null)
                _label.transform.rotation = Quaternion.LookRotation(_label.transform.position - cam.transform.position);
        }

        /// <summary>
        /// The lure as drawn now: eased from where it was showing toward the latest snapshot over one snapshot interval.
        /// </summary>
        Vec3 LureShown()
        {
            float t = Mathf.Clamp01((Time.time - _lureAt) / _lureEvery);
            return Vec3.Lerp(_lureFrom, _lureTo, t);
        }

        void DrawLine(Vec3 tip, Vec3 lure)
        {
            _lineEnd = lure;
            // The rope and cast trail restart only when the line turns on, so they keep their
            // shape while it stays visible.
            if (!_line.enabled)
            {
                _rope.Reset(FishingLine.ToS(tip), FishingLine.ToS(lure));
                _trail.Begin(lure);
            }
            _line.enabled = true;

            if (Anim == PlayerAnim.Casting)
            {
                var path = _trail.Update(tip, lure, Time.deltaTime, out int pathLen);
                FishingLine.LayAlong(_rope, path, pathLen);
            }
            else
            {
                float len = Vec3.Distance(tip, lure);
                // During Fight the ease strength is at least 1 regardless of reported tension.
                FishingLine.Ease(_rope, len, Anim == PlayerAnim.Fighting ? Mathf.Max(Tension, 1f) : Tension, Time.deltaTime);
                _rope.Step(Time.deltaTime, FishingLine.ToS(tip), FishingLine.ToS(lure), FishingLine.Gravity);
            }

            // Sized once from the rope's point count, which is fixed at 24 by its construction.
            if (_lineBuf == null)
                _lineBuf = new Vector3[_rope.Count];
            for (int i = 0; i < _rope.Count; i++)
            {
                System.Numerics.Vector3 q = _rope[i];
                _lineBuf[i] = new Vector3(q.X, q.Y, q.Z);
            }
            _line.positionCount = _lineBuf.Length;
            _line.SetPositions(_lineBuf);
        }

        void LateUpdate()
        {
            // Runs after the animator has posed the head, so the pitch lean adds to the animated
            // pose instead of being overwritten; skipped while dead.
            if (_figure != null && _head != null && Anim != PlayerAnim.Dead)
                _head.localRotation *= Quaternion.Euler(_pitch * PitchBodyLean, 0f, 0f);

            // Drawn in LateUpdate so the line starts from the rod tip after this frame's animation
            // and bend have moved it.
            if (_lineOut) DrawLine(_rod.Tip.position, LureShown());
        }

        /// <summary>The peer's boat art, built on first use and hidden until the peer rides.</summary>
        void BuildBoat()
        {
            _boat = BoatVisual.Build(transform, gameObject.layer, false);
            _boat.name = "Boat";
            // Offsets the boat by minus the seat position, so the seat ends up at the player's
            // origin.
            _boat.transform.localPosition = -BoatController.SeatLocal;   // put the seat at the player's origin
            _boat.SetActive(false);
        }

        void OnDestroy()
        {
            RemotePlayers.Positions.Remove(PlayerId);
        }
    }

    /// <summary>
    /// The game's entry point — builds the in-world presentation around the session GameSession has joined.
    /// Mode selection and connection live in <see cref="GameSession"/>.
    /// </summary>
    public class GameBootstrap : MonoBehaviour
    {
        public Camera previewCamera;

        /// <summary>How long the spawn waits for the home island before it places the player anyway and reports.</summary>
        public const float HomeReadyTimeoutS = 15f;
        public static GameBootstrap I { get; private set; }
        public GameObject LocalPlayer { get; private set; }
        IGameServer _server;

        /// <summary>
        /// The latest instance to wake replaces I.
        /// </summary>
        void Awake() { I = this; }

        System.Collections.IEnumerator Start()
        {
            var session = GameSession.Ensure();
            if (!session.InWorld)
            {
                // with no mode chosen join right away; otherwise give the session 2 s to join on its own first
                float grace = session.Mode == ServerMode.Auto ? 0f : 2f;
                float t = 0f;
                while (!session.InWorld && t < grace) { t += Time.deltaTime; yield return null; }
                if (!session.InWorld) session.JoinWorld();
                t = 0f;
                // After JoinWorld is called, setup waits at most 8 s more, then logs and continues
                // building the world either way.
                while (!session.InWorld && t < 8f) { t += Time.deltaTime; yield return null; }
                if (!session.InWorld) Debug.LogError("[FOD] could not join the world");
            }

            RemotePlayerManager.Ensure();
            FishSpawner.Ensure();
            AmbientLife.Ensure();
            var streamer = WorldStreamer.Ensure();
            // Binds to session.Server even when the join failed.
            streamer.Bind(session.Server);

            // Spawning before the home island exists would drop the player with no collider under them.
            float wait = 0f;
            while (!streamer.HomeReady && wait < HomeReadyTimeoutS) { wait += Time.deltaTime; yield return null; }
            if (!streamer.HomeReady)
                Debug.LogError($"[FOD] the home island was not ready after {HomeReadyTimeoutS:0} s — spawning anyway");

            SpawnLocalPlayer(session.Server);
            _server = session.Server;
            if (_server != null) _server.IslandChanged += OnIslandChanged;
        }

        void OnDestroy() { if (_server != null) _server.IslandChanged -= OnIslandChanged; }

        /// <summary>
        /// The server moved the player to another island (the island command, or docking): once it stands,
        /// the player goes to its spawn point, unless already on it, as after stepping ashore from the boat.
        /// </summary>
        void OnIslandChanged(IslandInfo island) => StartCoroutine(ToHome());

        System.Collections.IEnumerator ToHome()
        {
            // The streamer makes the new island Home on the same event; waiting a frame doesn't hang on their order.
            do yield return null; while (!World.Streamer.HomeReady);
            var spawn = SpawnPoint.Get(World.Home, (int)(_server.LocalPlayerId % IslandParams.SpawnCount));
            var motor = LocalPlayer.GetComponent<PlayerMotor>();
            if (spawn != null && !World.Home.Contains(motor.transform.position))
                motor.Teleport(spawn.transform.position, spawn.transform.rotation);
        }

        void SpawnLocalPlayer(IGameServer server)
        {
            // each player id maps to one of four spawn slots on the home island
            int slot = server != null ? (int)(server.LocalPlayerId % IslandParams.SpawnCount) : 0;
            var spawn = SpawnPoint.Get(World.Home, slot);
            // With no spawn point found the player is placed at a fixed position and facing.
            var at = spawn != null ? spawn.transform.position : new Vec3(12f, 3f, 30f);
            var facing = spawn != null ? spawn.transform.rotation : Quaternion.Euler(0f, 210f, 0f);

            LocalPlayer = PlayerFactory.Build(null);
            LocalPlayer.transform.SetPositionAndRotation(at, facing);
            Debug.Log($"[FOD] spawned at {(spawn != null ? spawn.name : "the fallback spot")} on {(World.Home != null ? World.Home.name : "no island")}");

            // The preview camera is switched off only once the local player exists.
            if (previewCamera != null) previewCamera.gameObject.SetActive(false);
        }
    }
}
