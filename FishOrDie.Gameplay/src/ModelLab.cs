/*
 * Builds a development scene that puts catalog prefabs on a pier and lets the user orbit, pan and
 * zoom the camera around them. Selecting an entry tears down whatever is staged and sets up one of
 * several modes. A model plays back its animation clips by sampling. A fish species can be shown
 * on the pier, in a simulated fight or landed. A weapon gets a shooting range or a melee dummy. A
 * cast rehearsal drives a player figure. Update advances whichever mode is live and OnGUI draws
 * the list and the panel for that mode; both share the staged objects held in fields, and
 * ClearStage is the single teardown point every mode switch passes through.
 */
using System.Collections.Generic;
using System.Linq;
using FishOrDie.Core.Net;
using FishOrDie.Core.Sim;
using FishOrDie.Rules;
using UnityEngine;
using UnityEngine.InputSystem;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// Dev scene: walk around every model of the library against the pier, with its
    /// animations on a playable timeline, at any speed, frame by frame if you want. Fish
    /// (catalog entries matched to the rules table by key) also get their weight slider, three
    /// stages and the rig's movements. The player rehearses the cast, models with a weapon def
    /// open the range. WASD and QE move, scroll zooms, shift moves faster.
    /// </summary>
    public class ModelLab : MonoBehaviour
    {
        /// <summary>
        /// World height of the pier deck; models are lifted so their lowest renderer bound rests
        /// here.
        /// </summary>
        const float PierTop = 1.2f;
        const float PierEndZ = 3f;
        /// <summary>
        /// Spawn point for catalog models, on the deck at the origin.
        /// </summary>
        static readonly Vector3 Stage = new Vector3(0f, PierTop, 0f);

        /// <summary>
        /// Orbit camera state: the point looked at, yaw and pitch in degrees, and distance back
        /// from the focus in metres.
        /// </summary>
        Vector3 _focus = Stage + Vector3.up;
        float _yaw = 140f, _pitch = 12f, _dist = 5f;
        Camera _cam;

        /// <summary>
        /// Prefab-bearing catalog entries sorted by category then key, so OnGUI can print a
        /// category header whenever the category changes.
        /// </summary>
        List<FodCatalog.Entry> _entries = new List<FodCatalog.Entry>();
        Vector2 _listScroll;
        string _filter = "";
        FodCatalog.Entry _shown;
        GameObject _model;
        Animator _animator;
        AnimationClip _clip;
        /// <summary>
        /// Clips of the shown model's controller, sorted by name; _clipTime is unwrapped playback
        /// time that Update wraps or clamps per clip.
        /// </summary>
        AnimationClip[] _clips = new AnimationClip[0];
        float _clipTime, _speed = 1f, _slowMo = 1f;
        bool _paused;

        CastRehearsal _rehearsal;
        RemotePlayerView _angler;
        GameObject _lureDot;

        /// <summary>
        /// Set when the shown entry's key matches a species or a weapon; the right panel prefers
        /// the fish panel if both match.
        /// </summary>
        SpeciesDef? _species;
        FishStage _fishStage;
        float _weightKg;
        static readonly string[] Tempers = { "gentle", "steady", "aggressive" };
        /// <summary>
        /// Tension thresholds per temper, indexed in step with Tempers: the simulated angler reels
        /// while tension is below the chosen value and pauses above it.
        /// </summary>
        static readonly float[] ReelBelow = { 0.5f, 0.75f, 1.05f };
        int _temper = 1;
        FishRig _rig;
        FishVisual _fightFish;
        RemotePlayerView _fightAngler;
        FightSim _fight;
        readonly FishBreach _breach = new FishBreach();
        /// <summary>
        /// _restartAt below zero means no fight restart is scheduled.
        /// </summary>
        float _fightYaw, _restartAt = -1f;
        bool _autoLeap = true, _trollingRig;
        FishAgent _landed;
        RemotePlayerView _bait;

        WeaponDef? _weapon;
        RemotePlayerView _shooter;
        FishAgent _dummy;
        readonly List<GameObject> _boards = new List<GameObject>();
        static readonly float[] BoardDistances = { 10f, 25f, 50f, 100f };
        ushort _shotSeq;
        /// <summary>
        /// _strikeAt below zero means no melee hit is pending; otherwise it holds the scaled time
        /// at which the swing connects.
        /// </summary>
        float _nextAutoShot, _strikeAt = -1f;
        bool _autoFire;
        enum FishStage { Pier, Fight, Landed }
        /// <summary>
        /// Static so every staged fish or dummy takes a fresh id for the lifetime of the process.
        /// </summary>
        static ulong _nextFishId = 880000;

        void Start()
        {
            // Reuses the scene camera if one exists, otherwise creates a tagged camera with a
            // listener.
            _cam = Camera.main;
            if (_cam == null)
                _cam = new GameObject("Main Camera",
                    typeof(Camera), typeof(AudioListener)) { tag = "MainCamera" }.GetComponent<Camera>();
            _cam.nearClipPlane = 0.03f;
            // A directional light is added only when the scene has no light of any kind.
            if (FindAnyObjectByType<Light>() == null)
            {
                var sun = new GameObject("Sun").AddComponent<Light>();
                sun.type = LightType.Directional;
                sun.intensity = 1.2f;
                sun.shadows = LightShadows.Soft;
                sun.transform.rotation = Quaternion.Euler(50f, 210f, 0f);
            }
            SeaPlane.Ensure();
            // The scale reference: a pier to stand the models on.
            var pier = GameObject.CreatePrimitive(PrimitiveType.Cube);
            pier.name = "Pier";
            pier.transform.localScale = new Vector3(8f, 0.3f, 14f);
            // The 14 m deep cube centred at z = −4 spans z −11 to 3, so its far edge sits at
            // PierEndZ; its centre 0.15 m below PierTop with 0.3 m height puts the deck top
            // exactly at PierTop.
            pier.transform.position = new Vector3(0f, PierTop - 0.15f, PierEndZ - 7f);
            pier.GetComponent<Renderer>().sharedMaterial = Mats.Get("RodWood");
            // Null entries and entries without a prefab are dropped, so the list and Show never
            // instantiate nothing.
            _entries = FodArt.Catalog == null ? new List<FodCatalog.Entry>()
                : FodArt.Catalog.entries.Where(e => e != null && e.prefab != null)
                    .OrderBy(e => e.category).ThenBy(e => e.key).ToList();
            Show(FodArt.Find("player"));
        }

        /// <summary>Leaving the lab must never leave the game slowed down.</summary>
        void OnDestroy() => Time.timeScale = 1f;

        /// <summary>
        /// Destroys every staged object and nulls the references, which is what stops Update from
        /// ticking a fight or range after a mode change. StopRehearsal also resets time scale to 1,
        /// so any mode switch cancels slow motion. _fight is left set, but TickFight only runs
        /// while _fightFish exists.
        /// </summary>
        void ClearStage()
        {
            StopRehearsal();
            if (_model != null) Destroy(_model);
            if (_fightFish != null) Destroy(_fightFish.gameObject);
            if (_fightAngler != null) Destroy(_fightAngler.gameObject);
            if (_landed != null) Destroy(_landed.gameObject);
            if (_bait != null) Destroy(_bait.gameObject);
            if (_shooter != null) Destroy(_shooter.gameObject);
            if (_dummy != null) Destroy(_dummy.gameObject);
            foreach (GameObject b in _boards) if (b != null) Destroy(b);
            _boards.Clear();
            _shooter = null;
            _dummy = null;
            _strikeAt = -1f;
            _autoFire = false;
            _model = null; _fightFish = null; _fightAngler = null;
            _landed = null; _bait = null; _rig = null;
            _breach.Stop();
        }

        /// <summary>
        /// Shows one catalog entry as a static or animated model; a null entry clears the stage and
        /// leaves nothing shown.
        /// </summary>
        void Show(FodCatalog.Entry e)
        {
            ClearStage();
            _shown = e;
            _clip = null;
            _clips = new AnimationClip[0];
            _animator = null;
            // Species and weapon are looked up by the entry key; the cast to nullable makes
            // FirstOrDefault yield null when nothing matches.
            _species = e == null ? null : Species.All.Where(s => s.Key == e.key).Cast<SpeciesDef?>().FirstOrDefault();
            _weapon = e == null ? null : Weapons.All.Where(w => w.Key == e.key).Cast<WeaponDef?>().FirstOrDefault();
            if (e == null) return;
            if (_species.HasValue)
            {
                // Every call resets the weight to the species' typical value and the stage to
                // Pier, so returning to the pier discards the slider weight.
                _weightKg = _species.Value.TypKg;
                _fishStage = FishStage.Pier;
            }
            _model = Object.Instantiate(e.prefab, Stage, Quaternion.identity);
            _model.name = e.key;
            // Rigidbodies are made kinematic so physics cannot drop or push the model off the
            // stage.
            foreach (var rb in _model.GetComponentsInChildren<Rigidbody>()) rb.isKinematic = true;
            SitOnPier(_model);
            _rig = _model.GetComponentInChildren<FishRig>();
            _animator = _model.GetComponentInChildren<Animator>();
            if (_animator != null && _animator.runtimeAnimatorController != null)
            {
                // The Animator is disabled so its controller no longer drives the pose; Update
                // poses the model by sampling _clip directly at _clipTime.
                _animator.enabled = false;
                // Distinct removes clips the controller lists more than once, and "Idle" is
                // preferred as the starting clip when present.
                _clips = _animator.runtimeAnimatorController.animationClips.Distinct()
                    .OrderBy(c => c.name).ToArray();
                _clip = _clips.FirstOrDefault(c => c.name == "Idle") ?? _clips.FirstOrDefault();
                _clipTime = 0f;
            }
            Frame(_model);
        }

        /// <summary>Bottom of the visuals to the pier.</summary>
        static void SitOnPier(GameObject go)
        {
            // Unions all renderer bounds and shifts the object up or down by the gap between their
            // bottom and the deck: a bottom at y 0.9 moves it up 0.3 m. Objects without renderers
            // are left where they are.
            var rs = go.GetComponentsInChildren<Renderer>();
            if (rs.Length == 0) return;
            var b = rs[0].bounds;
            foreach (var r in rs) b.Encapsulate(r.bounds);
            go.transform.position += Vector3.up * (PierTop - b.min.y);
        }

        /// <summary>Drop this straight onto the pier at the weight on the slider.</summary>
        void StageFish(FishStage stage)
        {
            // Requires a species to be set; it is read before ClearStage, which leaves _species
            // untouched.
            SpeciesDef s = _species.Value;
            ClearStage();
            _fishStage = stage;
            // Grams are rounded from the slider weight: 2.3456 kg gives 2346 g.
            var f = new FishInfo { FishId = _nextFishId++, SpeciesId = s.Id,
                WeightG = Mathf.RoundToInt(_weightKg * 1000f), Hp = 100, MaxHp = 100,
                State = FishState.Hooked, OwnerId = 0 };
            // Pier goes back through Show, which rebuilds the model and resets weight and stage.
            if (stage == FishStage.Pier) { Show(_shown); return; }
            if (stage == FishStage.Fight)
            {
                _fightFish = FishVisual.Attach(new GameObject("FightFish"), s.Id, f.WeightG, f.Variant);
                _fightAngler = RemotePlayerView.Create(990010, "", Skins.DefaultId);
                // Each fight gets a random seed, so restarts do not replay the same fight.
                _fight = new FightSim(UnityEngine.Random.Range(int.MinValue, int.MaxValue), 12f);
                _fight.Hook(_weightKg, s.Class, FightProfile.For(s.Id));
                _fightYaw = 180f;
                _restartAt = -1f;
                // The camera is placed to look over the fight area beyond the pier end.
                _focus = new Vector3(0f, 1f, 7f);
                _dist = 14f; _yaw = 125f; _pitch = 12f;
                return;
            }
            // The landed stage puts a rod-holding figure on the pier at z −5 and flings a hooked
            // fish agent from beyond the pier end toward it.
            _bait = RemotePlayerView.Create(990011, "target", Skins.DefaultId);
            _bait.Apply(new PresenceSnapshot { X = 0f, Y = PierTop, Z = -5f,
                Anim = PlayerAnim.Idle, HeldItemId = Shop.StarterRodId });
            _landed = FishAgent.Create(f, true);
            _landed.Fling(new Vector3(0f, 0f, 7f), new Vector3(0.5f, 1.5f, 1f), 0.9f);
            _focus = new Vector3(0f, 1.7f, -1f);
            _dist = 9f; _yaw = 120f; _pitch = 25f;
        }

        /// <summary>
        /// Runs once per frame while a fight fish is staged. The simulated angler reels or holds by
        /// tension, leaps are triggered, and the fish and angler are posed from the sim's state.
        /// </summary>
        void TickFight(float dt)
        {
            // Once the fight ends, landed or lost, the first tick schedules a restart two scaled
            // seconds later and later ticks wait for it; in slow motion the wait stretches with
            // time scale.
            if (_fight.Phase != FightPhase.Hooked)
            {
                if (_restartAt < 0f) { _restartAt = Time.time + 2f; return; }
                if (Time.time > _restartAt) StageFish(FishStage.Fight);
                return;
            }
            bool ranBefore = _fight.Running;
            // With the steady temper (0.75), a tension of 0.6 reels at full pull and 0.8 stops
            // reeling.
            float pull = _fight.Tension < ReelBelow[_temper] ? 1f : 0f;
            _fight.Tick(dt, pull);
            // A leap can only start on the tick where the fish goes from not running to running,
            // and then only with the profile's leap chance and auto-leap on.
            if (_fight.Running && !ranBefore && _autoLeap &&
                UnityEngine.Random.value < _fight.Profile.LeapChance) Leap();
            _breach.Tick(dt);
            Vector3 pivot = new Vector3(0f, PierTop, 2.5f);
            // The fish mouth is placed relative to a pivot just beyond the pier end, using the
            // along and across offsets the sim reports.
            _fight.FishOffset(0f, 1f, out float along, out float across);
            Vector3 mouth = pivot + new Vector3(along, 0f, across);
            FightFishPose.Splashes(_breach, mouth);
            FightFishPose.Apply(_fightFish, mouth, pivot, _fight.Running, _fight.Spent,
                _fight.LineRateMps, _breach, ref _fightYaw, dt, _fight.Profile, _weightKg,
                _fight.Profile.RunDepthM);
            // Rod load is measured against the rating of the trolling rig or the starter rod, per
            // the toggle.
            float load = _fight.RodLoad01(FightProfile.RodRatedN(_trollingRig
                ? Shop.TrollingRigId : Shop.StarterRodId));
            _fightAngler.Apply(new PresenceSnapshot { X = pivot.x, Y = pivot.y, Z = pivot.z,
                Anim = pull > 0f ? PlayerAnim.Reeling : PlayerAnim.Fighting, HeldItemId = Shop.StarterRodId,
                LureX = mouth.x, LureY = _fightFish.transform.position.y, LureZ = mouth.z,
                Tension = (byte)Mathf.RoundToInt(Mathf.Clamp01(load) * 255f) });
        }

        /// <summary>
        /// Replaces the stage with a shooter at the pier end, plus either a melee dummy fish or
        /// four target boards downrange, and moves the camera to suit; requires a weapon to be set.
        /// </summary>
        void StageRange()
        {
            WeaponDef wp = _weapon.Value;
            ClearStage();
            Vector3 shoulder = new Vector3(0f, PierTop, 2.4f);
            _shooter = RemotePlayerView.Create(990020, "", Skins.DefaultId);
            _shotSeq = 0;
            AimShooter(PlayerAnim.Idle);
            if (wp.Melee)
            {
                // The dummy has high hit points so it can take many swings before dying.
                var dummyInfo = new FishInfo { FishId = _nextFishId++, SpeciesId = 5, WeightG = 4000,
                    Hp = 1000, MaxHp = 1000, State = FishState.Hooked, OwnerId = 0 };
                _dummy = FishAgent.Create(dummyInfo, true);
                _dummy.PlaceAt(shoulder + new Vector3(0.1f, 0.3f, -1.3f), Quaternion.Euler(0f, 90f, 0f));
                _focus = shoulder + new Vector3(0f, 0.8f, -0.8f);
                _dist = 4.5f; _yaw = 120f; _pitch = 15f;
                return;
            }
            foreach (float z in BoardDistances)
            {
                var board = GameObject.CreatePrimitive(PrimitiveType.Cube);
                board.name = $"Board {z:0} m";
                // Boards grow with distance: 10 m and 25 m stay at scale 1, 50 m doubles and 100 m
                // quadruples, and each stands that far beyond the shooter's z.
                board.transform.localScale = new Vector3(1.2f, 1.6f, 0.08f) * Mathf.Max(1f, z / 25f);
                board.transform.position = new Vector3(0f, 2.6f, shoulder.z + z);
                board.GetComponent<Renderer>().sharedMaterial = Mats.Get("Wood");
                var mark = GameObject.CreatePrimitive(PrimitiveType.Cube);
                // The child strip has its collider removed and uses a flash material as a marker
                // across the board.
                Destroy(mark.GetComponent<Collider>());
                mark.transform.SetParent(board.transform, false);
                mark.transform.localScale = new Vector3(1.02f, 0.02f, 1.1f);
                mark.GetComponent<Renderer>().sharedMaterial = Mats.Get("Flash");
                _boards.Add(board);
            }
            _focus = shoulder + new Vector3(0f, 1.4f, 8f);
            _dist = 10f; _yaw = 115f; _pitch = 8f;
        }

        /// <summary>
        /// Re-sends the shooter's pose with the current shot sequence number, which is how a new
        /// shot shows up on the view.
        /// </summary>
        void AimShooter(PlayerAnim anim)
        {
            Vector3 shoulder = new Vector3(0f, PierTop, 2.4f);
            _shooter.Apply(new PresenceSnapshot { X = shoulder.x, Y = shoulder.y, Z = shoulder.z,
                Yaw = 0f, Pitch = 0f, Anim = anim, HeldItemId = _weapon.Value.ItemId, ShotSeq = _shotSeq });
        }

        void Shoot()
        {
            WeaponDef wp = _weapon.Value;
            _shotSeq++;
            // Rate of fire sets the next automatic shot: 600 rpm gives 0.1 s between shots.
            _nextAutoShot = Time.time + 60f / wp.Rpm;
            AimShooter(PlayerAnim.Shooting);
            // A melee swing lands its hit 0.14 scaled seconds after the button, handled in
            // TickRange.
            if (wp.Melee) _strikeAt = Time.time + 0.14f;
        }

        /// <summary>
        /// Auto-fire shoots whenever its timer has passed; otherwise the shooting pose is held
        /// until rest seconds after the next allowed shot time. At 600 rpm a shot holds the pose
        /// for 0.2 s.
        /// </summary>
        void TickRange()
        {
            WeaponDef wp = _weapon.Value;
            float rest = wp.Melee ? 0.4f : 0.1f;
            if (_autoFire && Time.time >= _nextAutoShot) Shoot();
            else AimShooter(Time.time - _nextAutoShot < rest ? PlayerAnim.Shooting : PlayerAnim.Idle);
            // A pending strike hits the dummy only if it still lives, pushing it backwards and up,
            // but the thwack sound plays either way.
            if (_strikeAt > 0f && Time.time >= _strikeAt)
            {
                _strikeAt = -1f;
                if (_dummy != null && _dummy.State != FishAgentState.Dead)
                    _dummy.TakeHit(wp.Damage, _dummy.transform.position + Vector3.up * 0.1f,
                        (Vector3.back + Vector3.up * 0.5f).normalized, wp.ItemId, 6f, 1.5f);
                Sfx.PlayAt("thwack", _shooter.transform.position, 1f, 1f);
            }
        }

        void RangePanel()
        {
            WeaponDef wp = _weapon.Value;
            // The pellet count appears only for multi-pellet weapons, and spread is shown only for
            // ranged weapons.
            GUILayout.Label($"<b>{wp.Name}</b>  {wp.Damage} dmg{(wp.Pellets > 1 ? $" × {wp.Pellets}" : "")} · {wp.Rpm} {(wp.Melee ? "swings" : "rounds")}/min"
                + (wp.Melee ? "" : $" · spread ±{wp.SpreadDeg:0.#}°"), RichLabel);
            if (!wp.Melee)
            {
                AmmoDef am = Ballistics.For(wp.ItemId);
                var sb = new System.Text.StringBuilder($"{am.Name}, {am.MuzzleMps:0} m/s at the muzzle\n");
                foreach (float z in BoardDistances)
                {
                    // Drop, speed and flight time are computed at each board distance and shown in
                    // centimetres, metres per second and milliseconds.
                    Ballistics.Downrange(ref am, z, out float drop, out float mps, out float sec);
                    sb.Append($"{z,4:0} m: drop {drop * 100f,5:0} cm · {mps,4:0} m/s · {sec * 1000f,4:0} ms\n");
                }
                GUILayout.Label(sb.ToString(), RichLabel);
            }
            // Until the range is staged, the panel offers only the button that stages it.
            if (_shooter == null)
            {
                if (GUILayout.Button(wp.Melee ? "▶ swing at a fish" : "▶ to the range")) StageRange();
                return;
            }
            if (GUILayout.Button(wp.Melee ? "swing" : "fire")) Shoot();
            _autoFire = GUILayout.Toggle(_autoFire, wp.Melee ? " keep swinging" : " hold the trigger");
            if (wp.Melee && GUILayout.Button("fresh fish")) StageRange();
            GUILayout.Label($"slow motion {_slowMo:0.00}x");
            _slowMo = GUILayout.HorizontalSlider(_slowMo, 0.02f, 1f);
            // Time scale follows the slider on every GUI pass while the range is staged.
            Time.timeScale = _slowMo;
            if (GUILayout.Button("back to the model")) Show(_shown);
        }

        void Leap()
        {
            // A leap already in progress is not restarted; its height depends on the current
            // weight.
            if (!_breach.Active) _breach.Start(FishBreach.HeightFor(_weightKg));
        }

        /// <summary>
        /// Points the orbit camera at the union of all renderer bounds; objects without renderers
        /// leave the camera unchanged.
        /// </summary>
        void Frame(GameObject go)
        {
            var rs = go.GetComponentsInChildren<Renderer>();
            if (rs.Length == 0) return;
            var b = rs[0].bounds;
            foreach (var r in rs) b.Encapsulate(r.bounds);
            _focus = b.center;
            // The camera backs off 2.6 times the bounds' half-diagonal, clamped between 1.2 m and
            // 80 m. A half-diagonal of 1 m gives 2.6 m.
            _dist = Mathf.Clamp(b.extents.magnitude * 2.6f, 1.2f, 80f);
        }

        /// <summary>
        /// Clears the stage and the shown entry so no model panel or clip playback competes with
        /// the rehearsal, then builds the angler and a small lure sphere.
        /// </summary>
        void StartRehearsal()
        {
            ClearStage();
            _shown = null;
            _clip = null;
            _clips = new AnimationClip[0];
            _species = null;
            Vector3 shoulder = new Vector3(0f, PierTop, 2.4f);
            _angler = RemotePlayerView.Create(990001, "rehearsal", Skins.DefaultId);
            // The rehearsal casts from the pier end along +z, and the angler's first snapshot is
            // applied at once so the figure starts posed.
            _rehearsal = new CastRehearsal(shoulder, Vector3.forward);
            _angler.Apply(_rehearsal.Snapshot());
            _lureDot = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            _lureDot.name = "Lure";
            // The lure marker is visual only, so its collider is removed.
            Destroy(_lureDot.GetComponent<Collider>());
            _lureDot.transform.localScale = Vector3.one * 0.12f;
            _lureDot.GetComponent<Renderer>().sharedMaterial = Mats.Get("Lure");
            _focus = shoulder + new Vector3(0f, PierTop, 6f);
            _dist = 14f;
            _yaw = 120f;
            _pitch = 14f;
        }

        /// <summary>
        /// Also the first step of ClearStage, so it must tolerate having nothing to stop; it
        /// restores normal time scale and slider.
        /// </summary>
        void StopRehearsal()
        {
            if (_angler != null) Destroy(_angler.gameObject);
            if (_lureDot != null) Destroy(_lureDot);
            _angler = null;
            _rehearsal = null;
            _lureDot = null;
            Time.timeScale = 1f;
            _slowMo = 1f;
        }

        void Update()
        {
            Orbit();
            // Fight and range each tick only while their key object exists, so ClearStage stops
            // them by nulling it.
            if (_fightFish != null) TickFight(Time.deltaTime);
            if (_shooter != null) TickRange();
            if (_rehearsal != null)
            {
                // The rehearsal needs the rod tip each frame; without a rod view model it falls
                // back to 1.5 m above the angler.
                var rod = _angler.GetComponentInChildren<RodViewModel>();
                _rehearsal.Tick(Time.deltaTime, rod != null
                    ? rod.Tip.position : _angler.transform.position + Vector3.up * 1.5f);
                _angler.Apply(_rehearsal.Snapshot());
                _lureDot.transform.position = _rehearsal.Lure;
                // The lure dot is hidden while idle or soaking.
                _lureDot.SetActive(_rehearsal.Anim != PlayerAnim.Idle &&
                    _rehearsal.Anim != PlayerAnim.Soaking);
                // The early return skips clip sampling during rehearsal.
                return;
            }
            if (_clip != null && _model != null)
            {
                // Pausing freezes _clipTime, while the speed slider scales how fast it grows.
                if (!_paused) _clipTime += Time.deltaTime * _speed;
                // Looping clips wrap and one-shot clips hold their last frame: a 2 s loop at time
                // 5 s samples 1 s.
                float t = _clip.isLooping ? Mathf.Repeat(_clipTime, _clip.length)
                    : Mathf.Min(_clipTime, _clip.length);
                _clip.SampleAnimation(_animator.gameObject, t);
            }
        }

        void Orbit()
        {
            // Mouse input is ignored while the pointer is over either GUI panel, so dragging
            // sliders does not orbit the camera.
            var m = Mouse.current;
            if (m != null && !_overGui)
            {
                Vector2 d = m.delta.ReadValue();
                if (m.rightButton.isPressed)
                {
                    _yaw += d.x * 0.3f;
                    // Pitch is kept between −10° and 85° so the camera cannot flip over the top.
                    _pitch = Mathf.Clamp(_pitch - d.y * 0.3f, -10f, 85f);
                }
                if (m.middleButton.isPressed)
                    _focus += (_cam.transform.right * -d.x + _cam.transform.up * -d.y) * (_dist * 0.0015f);
                float sc = m.scroll.ReadValue().y;
                // Each scroll notch scales distance by 10%, kept between 0.4 m and 120 m.
                if (Mathf.Abs(sc) > 0.01f) _dist = Mathf.Clamp(_dist * (sc > 0 ? 0.9f : 1.1f), 0.4f, 120f);
            }
            var k = Keyboard.current;
            // Keys are ignored while a GUI control holds keyboard focus, so typing in the filter
            // does not move the camera.
            if (k != null && GUIUtility.keyboardControl == 0)
            {
                // Movement directions follow the yaw only, so W moves level with the ground
                // whatever the pitch.
                Vector3 f = Quaternion.Euler(0f, _yaw, 0f) * Vector3.forward;
                Vector3 r = Quaternion.Euler(0f, _yaw, 0f) * Vector3.right;
                Vector3 move = (k.wKey.isPressed ? f : Vector3.zero) - (k.sKey.isPressed ? f : Vector3.zero)
                    + (k.dKey.isPressed ? r : Vector3.zero) - (k.aKey.isPressed ? r : Vector3.zero)
                    + (k.eKey.isPressed ? Vector3.up : Vector3.zero) - (k.qKey.isPressed ? Vector3.up : Vector3.zero);
                // Speed is 0.8 times the distance per second, at least 2 m/s, tripled with shift;
                // unscaled delta time keeps the camera at full speed in slow motion.
                float v = Mathf.Max(2f, _dist * 0.8f) * (k.leftShiftKey.isPressed ? 3f : 1f);
                _focus += move * (v * Time.unscaledDeltaTime);
            }
            var rot = Quaternion.Euler(_pitch, _yaw, 0f);
            // The camera sits _dist behind the focus along its own view direction.
            _cam.transform.SetPositionAndRotation(_focus - rot * Vector3.forward * _dist, rot);
        }

        /// <summary>
        /// Screen rectangles of the two panels, also used to decide whether the mouse is over the
        /// GUI.
        /// </summary>
        Rect _left = new Rect(10, 10, 250, 0), _right;

        void OnGUI()
        {
            // The right panel is rebuilt every pass to track screen width and is capped at 620 px
            // tall.
            _left.height = Screen.height - 20;
            _right = new Rect(Screen.width - 290, 10, 280, Mathf.Min(Screen.height - 20, 620));
            Vector2 mp = Event.current.mousePosition;
            // _overGui is updated only on repaint events and read by Orbit in the next Update.
            if (Event.current.type == EventType.Repaint)
                _overGui = _left.Contains(mp) || _right.Contains(mp);
            GUILayout.BeginArea(_left, GUI.skin.box);
            GUILayout.Label("<b>MODEL LAB</b>  WASD move · Q/E down/up · Shift fast · right-drag orbit · middle-drag pan · scroll zoom", RichLabel);
            if (GUILayout.Button(_rehearsal == null ? "▶ Cast rehearsal (player)" : "■ Stop rehearsal"))
            {
                if (_rehearsal == null) StartRehearsal();
                else Show(FodArt.Find("player"));
            }
            _filter = GUILayout.TextField(_filter);
            _listScroll = GUILayout.BeginScrollView(_listScroll);
            string cat = null;
            foreach (var e in _entries)
            {
                // The filter is a case-insensitive substring match on the key; an empty filter
                // shows everything.
                if (_filter.Length > 0 && e.key.IndexOf(_filter, System.StringComparison.OrdinalIgnoreCase) < 0)
                    continue;
                // A header is printed only when the category changes among the visible entries,
                // which relies on the sort done in Start.
                if (e.category != cat)
                {
                    cat = e.category;
                    GUILayout.Label("<b>" + cat + "</b>", RichLabel);
                }
                // Entries whose catalog record lists clips show their clip count after an arrow.
                if (GUILayout.Button(e.key + (e.clips != null && e.clips.Length > 0 ? "  ▸" + e.clips.Length : ""), e == _shown ? Selected : GUI.skin.button))
                    Show(e);
            }
            GUILayout.EndScrollView();
            GUILayout.EndArea();

            GUILayout.BeginArea(_right, GUI.skin.box);
            // Exactly one right panel is drawn, in priority order: rehearsal, fish, weapon, plain
            // model.
            if (_rehearsal != null)
            {
                GUILayout.Label($"<b>Cast rehearsal</b>  {_rehearsal.Anim}", RichLabel);
                GUILayout.Label($"power {_rehearsal.Power:0.00}");
                _rehearsal.Power = GUILayout.HorizontalSlider(_rehearsal.Power, 0.1f, 1f);
                GUILayout.Label($"aim {_rehearsal.AimDownDeg:0}° down  →  {_rehearsal.Style} cast");
                _rehearsal.AimDownDeg = GUILayout.HorizontalSlider(_rehearsal.AimDownDeg, -20f, 70f);
                _rehearsal.Fight = GUILayout.Toggle(_rehearsal.Fight, " hook a fish (pump and reel)");
                GUILayout.Label($"slow motion {_slowMo:0.00}x");
                _slowMo = GUILayout.HorizontalSlider(_slowMo, 0.05f, 1f);
                // The rehearsal slider sets time scale on every GUI pass; StopRehearsal restores
                // it.
                Time.timeScale = _slowMo;
                GUILayout.Label($"tension {_rehearsal.Tension01:0.00}   line points {(_angler.LineVisible ? "on" : "off")}");
            }
            else if (_shown != null && _species.HasValue)
                FishPanel();
            else if (_shown != null && _weapon.HasValue)
            {
                RangePanel();
                // Clip controls appear for a weapon model only while its range is not staged.
                if (_shooter == null) ClipPanel();
            }
            else if (_shown != null)
            {
                GUILayout.Label($"<b>{_shown.key}</b>  ({_shown.category})", RichLabel);
                ClipPanel();
            }
            GUILayout.EndArea();
        }

        /// <summary>
        /// Lists the model's clips as buttons, then plays, pauses, changes speed or scrubs the
        /// selected clip.
        /// </summary>
        void ClipPanel()
        {
            if (_clips.Length == 0) GUILayout.Label("no clips (static model)");
            foreach (var c in _clips)
            {
                if (GUILayout.Button($"{c.name}  {c.length:0.00}s{(c.isLooping ? " loop" : "")}",
                    c == _clip ? Selected : GUI.skin.button))
                {
                    _clip = c;
                    // Choosing a clip restarts it from zero without changing the paused state.
                    _clipTime = 0f;
                }
            }
            if (_clip != null)
            {
                GUILayout.BeginHorizontal();
                if (GUILayout.Button(_paused ? "▶ play" : "❚❚ pause")) _paused = !_paused;
                if (GUILayout.Button("⟲ restart")) _clipTime = 0f;
                GUILayout.EndHorizontal();
                GUILayout.Label($"speed {_speed:0.00}x");
                _speed = GUILayout.HorizontalSlider(_speed, 0.05f, 2f);
                // A small floor keeps the scrub range above zero for clips of zero length.
                float len = Mathf.Max(1e-4f, _clip.length);
                float t = _clip.isLooping ? Mathf.Repeat(_clipTime, len) : Mathf.Min(_clipTime, len);
                // Frame number is time times the clip's frame rate: 0.5 s at 30 fps is frame 15.
                GUILayout.Label($"time {t:0.00} / {len:0.00}  (frame {Mathf.RoundToInt(t * _clip.frameRate)})");
                float scrub = GUILayout.HorizontalSlider(t, 0f, len);
                // Moving the scrub slider sets the time and pauses, so the chosen frame stays put;
                // changes under 1e-4 s are treated as no movement.
                if (Mathf.Abs(scrub - t) > 1e-4f) { _clipTime = scrub; _paused = true; }
            }
            if (_model != null && GUILayout.Button("frame model")) Frame(_model);
        }

        /// <summary>
        /// Draws species details, the weight slider, stage buttons and a section for the current
        /// stage, plus slow motion.
        /// </summary>
        void FishPanel()
        {
            SpeciesDef s = _species.Value;
            GUILayout.Label($"<b>{s.Name}</b>  ({_shown.key}, {s.Class}{(s.Boss ? ", boss" : "")})", RichLabel);
            GUILayout.Label($"weight {_weightKg:0.0} kg  ({s.MinKg:0.#}–{s.MaxKg:0.#})");
            float w = GUILayout.HorizontalSlider(_weightKg, s.MinKg, s.MaxKg);
            // A weight change of more than 10 g restages a hooked or landed fish, which restarts
            // the fight at the new weight; on the pier the value is only stored.
            if (Mathf.Abs(w - _weightKg) > 0.01f)
            {
                _weightKg = w;
                if (_fishStage != FishStage.Pier) StageFish(_fishStage);
            }
            GUILayout.BeginHorizontal();
            foreach (FishStage fs in System.Enum.GetValues(typeof(FishStage)))
                if (GUILayout.Button(fs == FishStage.Pier ? "on the pier" : fs == FishStage.Fight ? "hooked" : "landed",
                    fs == _fishStage ? Selected : GUI.skin.button)) StageFish(fs);
            GUILayout.EndHorizontal();
            switch (_fishStage)
            {
                case FishStage.Pier:
                    if (_rig == null) { GUILayout.Label("no rig"); break; }
                    FightProfile prof = FightProfile.For(s.Id);
                    float len = _rig.modelLength;
                    GUILayout.Label("rig motion (physical: the tail beats faster to go faster, the sweep stays)");
                    foreach (FishMotion m in System.Enum.GetValues(typeof(FishMotion)))
                    {
                        // Flop is left out of the rig motion list.
                        if (m == FishMotion.Flop) continue;
                        // Speeds come from the body length: spent, run, which also uses the fight
                        // profile, or cruise; any other motion gets zero.
                        float mps = m == FishMotion.Spent ? FishSwim.SpentMps(len)
                            : (m == FishMotion.Run ? FishSwim.RunMps(in prof, len)
                               : (m == FishMotion.Swim ? FishSwim.CruiseMps(len) : 0f));
                        // Thrash uses a head-shake rate from the typical weight rather than the
                        // slider; other motions derive tail-beat frequency from speed and length.
                        float hz = m == FishMotion.Thrash ? FishSwim.ThrashHz(s.TypKg)
                            : (m == FishMotion.Flop ? 0f : FishSwim.TailBeatHz(mps, len));
                        string txt = m == FishMotion.Thrash ? $"head shake {hz:0.0}/s"
                            : (m == FishMotion.Flop ? "" : $"{mps:0.0} m/s ({mps / len:0.0} lengths/s) · tail {hz:0.0} Hz");
                        if (GUILayout.Button($"{m}   {txt}", m == _rig.Motion ? Selected : GUI.skin.button))
                        {
                            // Clicking a motion drives the pier model's rig with that motion and
                            // its computed beat rate.
                            _rig.Motion = m;
                            _rig.BeatHz = hz;
                        }
                    }
                    GUILayout.Label($"{len:0.00} m long at {s.TypKg:0.#} kg · {prof.Style}, power {prof.Power:0.0}", RichLabel);
                    break;
                case FishStage.Fight:
                    if (_fight != null)
                    {
                        FightProfile fp = _fight.Profile;
                        float rated = FightProfile.RodRatedN(_trollingRig
                            ? Shop.TrollingRigId : Shop.StarterRodId);
                        // The status shows the first match in this order: landed, snapped,
                        // leaping, spent, running, otherwise shaking its head.
                        string ph = _fight.Phase == FightPhase.Landed ? "LANDED"
                            : (_fight.Phase == FightPhase.Lost ? "SNAPPED"
                            : (_breach.Active ? "LEAPING" : (_fight.Spent ? "spent"
                            : (_fight.Running ? "running" : "shaking its head"))));
                        GUILayout.Label($"<b>{ph}</b>\n{fp.Style}  power {fp.Power:0.0}x body weight  runs at {fp.RunSpeedMps:0.0} m/s  leaps {fp.LeapChance:P0} of runs", RichLabel);
                        // Falls back to 0.5 m when the fight fish is missing.
                        float flen = _fightFish != null ? _fightFish.LengthM : 0.5f;
                        GUILayout.Label($"{flen:0.00} m · tail {FightFishPose.BeatHz(flen, _fight.Running && !_breach.Active, _fight.Spent, in fp, _weightKg):0.0} Hz"
                            + (_fight.Running ? $" running at {FishSwim.RunMps(in fp, flen):0.0} m/s" : ""), RichLabel);
                        GUILayout.Label($"pull {_fight.LoadN:0} N of {rated:0} N rod  → bend {_fight.RodLoad01(rated):P0}\n"
                            + $"danger {_fight.Tension:0.00}  stamina {_fight.Stamina01:P0}  line out {_fight.LineOut:0.0} m  {_fight.ElapsedFightS:0}s", RichLabel);
                        GUILayout.BeginHorizontal();
                        for (int i = 0; i < Tempers.Length; i++)
                            if (GUILayout.Button(Tempers[i], i == _temper ? Selected : GUI.skin.button)) _temper = i;
                        GUILayout.EndHorizontal();
                        // The trolling toggle changes only the rod rating used for bend and for
                        // the tension sent to the angler.
                        bool troll = GUILayout.Toggle(_trollingRig, " trolling rig (heavy rod)");
                        if (troll != _trollingRig) _trollingRig = troll;
                    }
                    if (GUILayout.Button("leap now")) Leap();
                    _autoLeap = GUILayout.Toggle(_autoLeap, " leap at the start of some runs");
                    if (GUILayout.Button("restart fight")) StageFish(FishStage.Fight);
                    break;
                case FishStage.Landed:
                    GUILayout.Label(_landed != null ? $"{_landed.State}" : "gone");
                    if (GUILayout.Button("fling another")) StageFish(FishStage.Landed);
                    if (_landed != null && _landed.State != FishAgentState.Dead && GUILayout.Button("shoot it dead"))
                        _landed.Die(0, false);
                    break;
            }
            GUILayout.Label($"slow motion {_slowMo:0.00}x");
            _slowMo = GUILayout.HorizontalSlider(_slowMo, 0.05f, 1f);
            // Time scale follows this slider for every fish stage.
            Time.timeScale = _slowMo;
            if (_model != null && GUILayout.Button("frame model")) Frame(_model);
        }

        bool _overGui;
        static GUIStyle _rich, _selected;
        /// <summary>
        /// The styles are built lazily because they copy from GUI.skin, which can only be read
        /// during OnGUI; they are created once and then reused.
        /// </summary>
        static GUIStyle RichLabel => _rich ??= new GUIStyle(GUI.skin.label) { richText = true, wordWrap = true };
        static GUIStyle Selected => _selected ??= new GUIStyle(GUI.skin.button)
        {
            fontStyle = FontStyle.Bold,
            normal = { textColor = new Color(1f, 0.75f, 0.3f) }
        };
    }
}
