using System.Collections.Generic;
using FishOrDie.Rules;
using FishOrDie.Core.Net;
using UnityEngine;
using UnityEngine.InputSystem;

namespace FishOrDie.Gameplay
{
    /// <summary>Player weapon slots + firing logic. Slot 0 is always fishing rod; bought weapons add slots.</summary>
    [RequireComponent(typeof(PlayerAvatar))]
    public class WeaponController : MonoBehaviour
    {
        /// <summary>
        /// Seconds from swing start to the strike test, and the maximum reach of that strike in
        /// metres.
        /// </summary>
        public const float SwingStrikeS = 0.14f, SwingReachM = 2.2f;   // apex + doll reach (doll's offset subtracted)
        /// <summary>
        /// 100 is the rod item; it is also reported when the slot list is empty. The index is
        /// clamped because _slots can shrink on a gear refresh.
        /// </summary>
        public ushort CurrentItem => _slots.Count > 0 ? _slots[Mathf.Clamp(_index, 0, _slots.Count - 1)] : Shop.StarterRodId;
        /// <summary>
        /// Any non-weapon item counts as the rod, so an unknown id never reaches the firing code.
        /// </summary>
        public bool HoldingRod => CurrentItem == Shop.StarterRodId || !Weapons.IsWeapon(CurrentItem);
        /// <summary>Bumps on every gunshot that fired. Fish decisions read "somebody close, recently."</summary>
        public ushort ShotSeq { get; private set; }

        /// <summary>True for 0.25s after firing (0.7s after a swing); lets us distinguish "killed by bullet" from "drowned by the water".</summary>
        public bool FiredRecently => Time.time - _lastShotAt < (HoldingMelee ? 0.7f : 0.25f);

        /// <summary>Holding the machete.</summary>
        public bool HoldingMelee => Weapons.TryGet(CurrentItem, out var d) && d.Melee;

        /// <summary>
        /// Items 602 and 603 pick the "Long" variants of the Aim, Reload and Recoil clips.
        /// </summary>
        private string Style => CurrentItem == 602 || CurrentItem == 603 ? "Long" : "";
        public float Bloom { get; private set; }
        public int Mag { get { int m; return _mags.TryGetValue(CurrentItem, out m) ? m : 0; } }
        public bool Reloading => _reloadLeft > 0f;
        public IReadOnlyList<ushort> Slots => _slots;
        public int CurrentIndex => _slots.Count > 0 ? Mathf.Clamp(_index, 0, _slots.Count - 1) : 0;

        /// <summary>
        /// Starts with the rod so CurrentItem is valid before the first RefreshSlots.
        /// </summary>
        private readonly List<ushort> _slots = new List<ushort> { Shop.StarterRodId };
        /// <summary>
        /// Magazine counts persist per item across slot switches and gear refreshes; a weapon is
        /// filled to d.Mag only the first time it appears.
        /// </summary>
        private readonly Dictionary<ushort, int> _mags = new Dictionary<ushort, int>();
        private readonly Dictionary<ushort, GameObject> _viewModels = new Dictionary<ushort, GameObject>();
        private int _index;
        /// <summary>
        /// _lastShotAt starts well in the past so FiredRecently is false at spawn.
        /// </summary>
        private float _nextShotAt, _reloadLeft, _lastShotAt = -10f;
        private float _strikeAt = -1f;
        private bool _enabled = true;
        private int _hitMask;
        private PlayerAvatar _avatar;
        private PlayerInputReader _input;
        private PlayerLook _look;
        private FishingController _fishing;
        private IGameServer _bound;
        private Transform _wheelAnchor;   // non-null while seated at the helm
        private Transform _armsRoot;       // the FodCharacter we re-parented; back to Hands when the helm lets go
        private Transform _hands;

        private FodCharacter _arms => _avatar != null ? _avatar.Arms : null;
        private static IGameServer Server => GameSession.I != null ? GameSession.I.Server : null;


        private void Awake()
        {
            _avatar = GetComponent<PlayerAvatar>();
            _input = GetComponent<PlayerInputReader>();
            _look = GetComponent<PlayerLook>();
            _fishing = GetComponent<FishingController>();
            // Bullets pass through the player, lures and water layers; the water surface is
            // handled separately by Projectiles.
            _hitMask = ~LayerMask.GetMask("Player", "Lure", "Water");
        }

        private void Start()
        {
            Bind(Server);
            // Rebinding on ServerChanged keeps GearChanged pointing at the current server;
            // OnDestroy undoes both subscriptions.
            if (GameSession.I != null) GameSession.I.ServerChanged += Bind;
            RefreshSlots();
            Equip(0);
        }

        private void OnDestroy()
        {
            if (GameSession.I != null) GameSession.I.ServerChanged -= Bind;
            if (_bound != null) _bound.GearChanged -= OnGear;
        }

        private void Bind(IGameServer s)
        {
            // Unsubscribes from the previous server first so a rebind never leaves two OnGear
            // handlers.
            if (_bound != null) _bound.GearChanged -= OnGear;
            _bound = s;
            if (s != null) s.GearChanged += OnGear;
        }
        private void OnGear(IReadOnlyList<GearItem> gear) { RefreshSlots(); }

        /// <summary>Rebuild slot list from server Gear. The server is the shopkeeper — we just mirror what it says.</summary>
        private void RefreshSlots()
        {
            // Remembers the held item so a gear refresh keeps it equipped if still owned,
            // otherwise falls back to slot 0.
            var keep = CurrentItem;
            _slots.Clear();
            _slots.Add(Shop.StarterRodId);
            if (Server != null)
            {
                var weapons = new List<ushort>();
                foreach (var g in Server.Gear)
                    if (Weapons.IsWeapon(g.ItemId)) weapons.Add(g.ItemId);
                // Sorting by item id keeps number-key slots stable whatever order the server lists
                // gear in.
                weapons.Sort();   // stable order
                foreach (var wid in weapons)
                {
                    _slots.Add(wid);
                    if (!_mags.ContainsKey(wid) && Weapons.TryGet(wid, out var d)) _mags[wid] = d.Mag;
                }
            }
            // Only the index is restored; the view model and HUD are not refreshed here.
            int ki = _slots.IndexOf(keep);
            _index = ki >= 0 ? ki : 0;
        }

        /// <summary>Sit at the helm: hands on the wheel, every rod and gun away. <paramref name="anchor"/> null = let go.
        /// Done here, not in Helm.Use, because this script already owns both hands and listens to Server.GearChanged —
        /// anywhere else and the two would fight over the arms.</summary>
        public bool AtWheel => _wheelAnchor != null;
        public void HoldWheel(Transform anchor)
        {
            // Repeated calls with the same anchor, including null while not seated, do nothing.
            if (_wheelAnchor == anchor) return;
            _wheelAnchor = anchor;

            // The arms root is found once and cached: the ancestor of the arms that sits directly
            // under the hands transform.
            if (_armsRoot == null && _arms != null && _avatar != null && _avatar.viewModelRoot != null)
            {
                // viewModelRoot's parent already *is* the arms driver
                _hands = _avatar.viewModelRoot.parent;
                _armsRoot = _arms.transform;
                while (_armsRoot.parent != null && _armsRoot.parent != _hands) _armsRoot = _armsRoot.parent;
            }
            // layer-targeted reparent (Hands→Wheel) — the whole arms root, so the pose is hers. Layer is kept.
            if (anchor == null)
            {
                // Restores the arms under the hands with local pose kept, then re-equips only if
                // the controller is enabled.
                if (_armsRoot != null) _armsRoot.SetParent(_hands, false);
                if (_enabled) Equip(_index);      // put the gun back in her hand
                return;
            }
            if (_armsRoot != null) _armsRoot.SetParent(anchor, false);
            // Helm pose, played while seated.
            if (_arms != null) _arms.Play("Helm", 0.15f);
            // An unfinished reload is dropped at the wheel; its magazine is not refilled.
            _reloadLeft = 0f;
            SetActiveViewModel(null);
            if (_fishing != null)
            {
                // a half-cast at the wheel would orphan the Lure; a fight can't outlive the handoff either
                if (_fishing.Phase == CastPhase.Charging) _fishing.CancelCharge();
                else if (_fishing.Phase != CastPhase.Idle && !_fishing.Trolling) _fishing.Abort(LoseReason.Cancelled);
                _fishing.RodEquipped = false;
                if (_fishing.Rod != null) _fishing.Rod.SetVisible(false);
            }
            // An empty string clears the ammo readout.
            Hud.Ammo("");
        }

        public void SetEnabled(bool on)
        {
            _enabled = on;
            // Disabling only hides view models; slot and magazine state are kept for re-enable.
            if (!on) { SetActiveViewModel(null); return; }
            Equip(_index);
        }

        public void Equip(int slot)
        {
            if (_slots.Count == 0) return;
            // Wraps in both directions, e.g. slot -1 with 3 slots gives 2, so previous from slot 0
            // reaches the last slot.
            _index = ((slot % _slots.Count) + _slots.Count) % _slots.Count;
            // Switching weapons cancels any reload in progress without refilling.
            _reloadLeft = 0;
            bool rod = HoldingRod;
            if (_fishing != null)
            {
                // a charged cast isn't bound to the rod — the Lure flies itself, and FireDue's ReleaseFromHand handles
                // a rod that's gone away mid-cast. Only *holding* the charge is cancelled, since that one is mid-hand.
                if (!rod && _fishing.Phase == CastPhase.Charging) _fishing.CancelCharge();
                _fishing.RodEquipped = rod;
                if (_fishing.Rod != null) _fishing.Rod.SetVisible(rod);
            }
            SetActiveViewModel(rod ? (ushort?)null : CurrentItem);
            // A pending melee strike is cancelled on switch so it can't land with another item.
            _strikeAt = -1f;
            if (_arms != null) _arms.Play(rod ? "Hold" : (HoldingMelee ? "Bat" : "Aim" + Style), 0.15f);
            Hud.Weapon(rod ? "Rod" : Weapons.TryGet(CurrentItem, out var d) ? d.Name : "?");
            UpdateAmmoHud();
        }

        /// <summary>Show only the equipped weapon; skinned FPS rig in hand.</summary>
        private void SetActiveViewModel(ushort? item)
        {
            // Every cached view model is hidden first, so at most one is ever active.
            foreach (var kv in _viewModels) kv.Value.SetActive(false);
            if (item == null || _avatar.viewModelRoot == null) return;
            if (!_viewModels.TryGetValue(item.Value, out var go))
            {
                // View models are built lazily and cached per item for the controller's lifetime.
                go = WeaponViewModel.Build(item.Value, _avatar.viewModelRoot);
                _viewModels[item.Value] = go;
                // the arms own the grip transform now — re-settled from GripInHand each frame, unaffected by the
                // root's Swing/Recoil (which stay on the proc branch precisely so this doesn't fight them)
                if (_arms != null) _arms.GripInHand(go.transform);
                PlayerAvatar.ToViewModelLayer(go);
            }
            go.SetActive(true);
        }

        private Transform Muzzle()
        {
            if (_viewModels.TryGetValue(CurrentItem, out var go))
            {
                var m = go.transform.Find("Muzzle");
                if (m != null) return m;
            }
            // Without a Muzzle child, shots and casings start from the camera, or this transform
            // if there is no camera.
            return _avatar.cam != null ? _avatar.cam.transform : transform;
        }

        private void Update()
        {
            // Nothing here runs while disabled, seated at the wheel, or without input.
            if (!_enabled || AtWheel || _input == null) return;

            // Hud.IsUiOpen is the same gate FishingController reads — without it the scroll wheel and the 1–7
            // keys switched guns the whole time the board was up. Firing and reloading check it further down.
            if (!Hud.IsUiOpen)
            {
                if (_input.NextPressed) Equip(_index + 1);
                else if (_input.PreviousPressed) Equip(_index - 1);
                int k = _input.SlotPressed();
                // Slot keys are 1-based; keys beyond the owned slots are ignored.
                if (k > 0 && k - 1 < _slots.Count) Equip(k - 1);
            }

            // Bloom decays by 2.5 per second, so full bloom (1) clears in 0.4 s.
            Bloom = Mathf.MoveTowards(Bloom, 0f, Time.deltaTime * 2.5f);

            if (HoldingRod) return;
            if (!Weapons.TryGet(CurrentItem, out var def)) return;

            if (def.Melee)
            {
                // The strike resolves on the first frame at or after its time, even while the UI
                // is open.
                if (_strikeAt > 0 && Time.time >= _strikeAt) { _strikeAt = -1f; Strike(def); }
                if (!Hud.IsUiOpen && _input.AttackPressed && !Hud.InputSuppressedThisFrame && Time.time >= _nextShotAt) Swing(def);
                return;
            }

            // reloading
            if (_reloadLeft > 0)
            {
                // The reload timer only counts down while this weapon is held; Equip resets it
                // anyway.
                _reloadLeft -= Time.deltaTime;
                if (_reloadLeft <= 0)
                {
                    // A finished reload fills the magazine to full regardless of what was left.
                    _mags[CurrentItem] = def.Mag;
                    UpdateAmmoHud();
                    if (_arms != null) _arms.Play("Aim" + Style, 0.15f);   // bolt cycles back to battery comes AFTER her hands reseat the mag, not during
                }
                return;
            }
            if (Hud.IsUiOpen) return;   // slot switching above stays live
            if (_input.ReloadPressed && Mag < def.Mag) { StartReload(def); return; }

            bool wants = def.Auto ? _input.AttackHeld : _input.AttackPressed;
            if (wants && !Hud.InputSuppressedThisFrame && Time.time >= _nextShotAt)
            {
                // Pulling the trigger on an empty magazine starts a reload instead of firing.
                if (Mag <= 0) { StartReload(def); return; }   // auto-reload on empty
                Fire(def);
            }
        }

        private static string ReloadSfx(ushort item)
        {
            switch (item)
            {
                case 603: return "reload_shotgun";
                case 602: return "reload_rifle";
                case 601: return "reload_smg";
                default:  return "reload_pistol";
            }
        }

        private void StartReload(in WeaponDef def)
        {
            _reloadLeft = def.ReloadS;
            if (_viewModels.TryGetValue(CurrentItem, out var go))
                WeaponViewModel.Play(go, "Reload");
            if (_arms != null) _arms.Restart("Reload" + Style, 0.05f);
            Sfx.Play(ReloadSfx(CurrentItem), 0.8f, 1f);
            Hud.Ammo("reloading…");
        }

        /// <summary>Manual reload bind ("reload" in controls.json). Starts the standard reload pose/timer; false if un-reloadable.</summary>
        public bool Reload()
        {
            // Refused for the rod, during a reload, for unknown items, or when the magazine is
            // already full.
            if (HoldingRod || _reloadLeft > 0f || !Weapons.TryGet(CurrentItem, out var def) || Mag >= def.Mag) return false;
            StartReload(def);
            return true;
        }

        /// <summary>One discrete fire from the input/Commands layer (Primary/Secondary). False when holding the rod, empty or reloading.</summary>
        public bool FireOnce()
        {
            if (HoldingRod || !Weapons.TryGet(CurrentItem, out var def)) return false;
            if (def.Melee)
            {
                Swing(def);   // cadence is enforced at the call site (_nextShotAt), same as the gun path
                return true;
            }
            // Unlike Update, this path does not check _nextShotAt.
            if (Mag <= 0 || _reloadLeft > 0f) return false;
            Fire(def);
            return true;
        }

        private void Swing(in WeaponDef def)
        {
            // Rpm sets cadence: at 600 rpm the next shot is allowed 0.1 s later.
            _nextShotAt = Time.time + 60f / def.Rpm;
            _lastShotAt = Time.time;               // "flee then die" counts as violence
            _strikeAt = Time.time + SwingStrikeS;  // the blade arrives at the apex
            ShotSeq++;                             // fish can smell it
            if (_arms != null) _arms.Restart("Swing", 0.05f);
            Sfx.Play("swing", 0.6f, Random.Range(0.9f, 1.1f));
        }

        private void Strike(in WeaponDef def)
        {
            var cam = _avatar.cam != null ? _avatar.cam.transform : transform;
            // nearest fish centre inside a fat cone — a slap, not a raycast
            FishAgent best = null; Vector3 at = default; float bestA = float.MaxValue;
            // The probe sphere sits 1.21 m ahead with a 1.32 m radius, reaching about 2.53 m; the
            // distance check below trims it to SwingReachM.
            foreach (var h in Physics.OverlapSphere(cam.position + cam.forward * (SwingReachM * 0.55f),
                                                    SwingReachM * 0.6f, ~LayerMask.GetMask("Player", "Lure", "Water"),
                                                    QueryTriggerInteraction.Ignore))
            {
                var fa = h.GetComponentInParent<FishAgent>();
                if (fa == null || fa.State == FishAgentState.Dead) continue;
                // closest point, not centre: sphere centre sits behind the body and gives +62deg at dead-centre hits
                var tgt = h.ClosestPoint(cam.position);
                var to = tgt - cam.position;
                // A dot below 0.4 rejects targets more than about 66 degrees off the view
                // direction.
                if (to.magnitude > SwingReachM || Vector3.Dot(to.normalized, cam.forward) < 0.4f) continue;
                // Lower wins: one metre of distance weighs as much as five degrees of angle.
                float score = Vector3.Angle(cam.forward, to) + to.magnitude * 5f;
                if (score < bestA) { bestA = score; best = fa; at = tgt; }
            }
            if (best == null) return;
            // worldUp bias: what got hit rises
            var kd = (Vector3.ProjectOnPlane(cam.forward, Vector3.up).normalized + Vector3.up * 0.5f).normalized;
            best.TakeHit(def.Damage, at, kd, CurrentItem, 6f, 1.5f);
            Sfx.PlayAt("thwack", at, 1f, Random.Range(0.9f, 1.05f));
            CameraShake.Add(0.12f);   // fist landed, not swung
        }

        private void Fire(in WeaponDef def)
        {
            // The magazine is spent before anything else; callers guarantee Mag is above zero.
            _mags[CurrentItem] = Mag - 1;
            _nextShotAt = Time.time + 60f / def.Rpm;
            _lastShotAt = Time.time;
            ShotSeq++;
            if (_viewModels.TryGetValue(CurrentItem, out var go))
                WeaponViewModel.Play(go, "Fire");            // one-off action clip on its own layer
            var cam = _avatar.cam != null ? _avatar.cam.transform : transform;
            var muzzle = Muzzle();
            Fx.MuzzleFlash(muzzle.position);

            var ammo = Ballistics.For(CurrentItem);
            // Item and damage are copied so the hit callback uses the firing weapon even if the
            // player switches before impact.
            ushort item = CurrentItem;
            int dmg = def.Damage;
            // Full bloom doubles spread, e.g. 2 degrees becomes 4.
            float spread = def.SpreadDeg * (1f + Bloom);
            for (int i = 0; i < def.Pellets; i++)
            {
                // Each pellet gets independent yaw and pitch within ±spread, giving a square
                // rather than round pattern.
                var dir = Quaternion.AngleAxis(Random.Range(-spread, spread), cam.right)
                          * Quaternion.AngleAxis(Random.Range(-spread, spread), cam.up) * cam.forward;
                // origin adds hitMask; fish hits route to FishAgent
                Projectiles.Fire(cam.position, dir, in ammo, muzzle.position, _hitMask, (hit, vel) =>
                {
                    var fa = hit.collider.GetComponentInParent<FishAgent>();
                    if (fa != null) fa.TakeHit(dmg, hit.point, vel.normalized, item, 1.2f, 0f);
                });
            }
            // Only automatic weapons bloom; about six quick shots reach the cap of 1.
            if (def.Auto) Bloom = Mathf.Min(1f, Bloom + 0.18f);   // spray-and-pray bloom

            // ejected casing: world-space
            var casingAt = muzzle.position - muzzle.forward * 0.12f + cam.right * 0.03f;
            var col = _avatar.GetComponent<CharacterController>();
            // Item 603 ejects the larger red shell.
            Projectiles.EjectCasing(casingAt, cam.right, cam.up, col != null ? col.velocity : Vector3.zero, CurrentItem == 603);

            // Recoil — the hand comes back toward the ribs.
            if (_arms != null) _arms.Restart("Recoil" + Style, 0.05f);
            if (_look != null) _look.Recoil(def.RecoilDeg);

            CameraShake.Add(0.08f);   // each shot, not every frame a machine gun is held
            Sfx.Play(CurrentItem == 601 ? "shot_uzi" : CurrentItem == 602 ? "shot_ak" : CurrentItem == 603 ? "shot_shotgun" : "shot_pistol", 0.7f, Random.Range(0.95f, 1.05f));
            UpdateAmmoHud();
        }

        private void UpdateAmmoHud()
        {
            if (HoldingRod || HoldingMelee) { Hud.Ammo(""); return; }   // a blade has no round count
            if (Weapons.TryGet(CurrentItem, out var d))
                Hud.Ammo($"{Mag} / {d.Mag}");
        }
    }
}
