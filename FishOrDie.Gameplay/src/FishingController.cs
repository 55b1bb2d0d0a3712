using UnityEngine;
using FishOrDie.Core.Net;
using FishOrDie.Core.Sim;
using FishOrDie.Core.Sim.Launch;
using FishOrDie.Rules;

namespace FishOrDie.Gameplay
{
    /// <summary>Where the local cast stands, from the rod in hand to the fish on the ground.</summary>
    public enum CastPhase : byte { Idle, Charging, Flying, Soaking, Fighting, Landing }

    /// <summary>
    /// The local angler's rod: hold Attack to charge, release to cast; the lure soaks until a bite,
    /// the bite asks the server for a fish, and the fight (FightSim) is reeled with Attack held.
    /// A landed fish comes ashore, or onto the boat, as the player's own FishAgent.
    /// </summary>
    public class FishingController : MonoBehaviour
    {
        /// <summary>Seconds of holding for a full-power cast.</summary>
        public const float ChargeS = 1f;
        /// <summary>Seconds from release until the lure leaves the rod, the swing of the cast.</summary>
        public const float ReleaseDelayS = 0.15f;
        /// <summary>Seconds the landing pose holds before the rod is free again.</summary>
        public const float LandingS = 0.8f;

        public CastPhase Phase { get; private set; }
        /// <summary>Power of the charge being held, 0..1.</summary>
        public float ChargePower { get; private set; }
        /// <summary>Power of the last released cast, 0..1.</summary>
        public float LastCastPower { get; private set; }
        /// <summary>Rod load: the fight's share of the rod's rating, or the idle load of a soaking line.</summary>
        public float LineLoad01 { get; private set; }
        /// <summary>Reel turning this frame: Attack held, or the SetReeling override.</summary>
        public bool Reeling { get; private set; }
        public Vector3 LurePosition { get; private set; }
        /// <summary>False while a weapon or the wheel has the hands; WeaponController sets it.</summary>
        public bool RodEquipped { get; set; } = true;
        public RodViewModel Rod { get; private set; }
        /// <summary>The cast's simulation from the splash on; null while the line is in.</summary>
        public FightSim Fight { get; private set; }

        /// <summary>Line out from the boat on the trolling rig: it stays out while the angler takes the wheel.</summary>
        public bool Trolling => Phase >= CastPhase.Flying && Phase <= CastPhase.Fighting
            && RodItem == Shop.TrollingRigId && Boat != null;

        static IGameServer Server => GameSession.I != null ? GameSession.I.Server : null;
        static BoatController Boat
        { get { var b = BoatController.Local; return b != null && b.Aboard ? b : null; } }

        PlayerAvatar _avatar;
        PlayerInputReader _input;
        PlayerLook _look;
        ViewModelSway _sway;
        IGameServer _bound;
        LureBody _lure;
        LineRendererBridge _line;
        readonly RopeSim _rope = new RopeSim(24) { FloorAt = FishingLine.WaterAt };
        readonly CastTrail _trail = new CastTrail();
        readonly FishBreach _breach = new FishBreach();
        AudioSource _hum, _reel;
        CastStyle _style;
        bool? _reelOverride;
        bool _lureOut;
        float _chargeAt, _fireAt = -1f, _landedAt, _fishYaw, _nextPublish;
        uint _castSeq;
        Vector3 _castDir = Vector3.forward;
        HookedFish _hooked;
        FishVisual _fish;       // the hooked fish in the water
        FishAgent _corpse;      // the hooked fish once killed on the line, towed in

        void Awake()
        {
            _avatar = GetComponent<PlayerAvatar>();
            _input = GetComponent<PlayerInputReader>();
            _look = GetComponent<PlayerLook>();
            if (_avatar != null && _avatar.viewModelRoot != null)
            {
                Rod = RodViewModel.Create(_avatar.viewModelRoot);
                // The art rig holds the rod in its grip; without it the rod stays where Create put it.
                if (!Rod.GripIn(_avatar.Arms, "Hold", RemotePlayerView.RodGripBack, RodViewModel.FirstPersonLiftDeg))
                    Rod.MountIn(_avatar.Arms, "Hold");
                PlayerAvatar.ToViewModelLayer(Rod.gameObject);
            }
            _lure = LureBody.Create();
            _lure.Splashed += p => Soak(p, true);
            _lure.Snagged += p => Soak(p, false);
            _line = LineRendererBridge.Create();
            LurePosition = transform.position;
        }

        void Start()
        {
            _sway = GetComponentInChildren<ViewModelSway>();
            Bind(Server);
            if (GameSession.I != null) GameSession.I.ServerChanged += Bind;
        }

        void OnDestroy()
        {
            if (GameSession.I != null) GameSession.I.ServerChanged -= Bind;
            Bind(null);
            if (_fish != null) Destroy(_fish.gameObject);
            if (_lure != null) Destroy(_lure.gameObject);
            if (_line != null) Destroy(_line.gameObject);
        }

        void Bind(IGameServer s)
        {
            if (_bound != null)
            {
                _bound.FishHooked -= OnHooked;
                _bound.HookRejected -= OnRejected;
                _bound.FishDied -= OnFishDied;
            }
            _bound = s;
            if (s == null) return;
            s.FishHooked += OnHooked;
            s.HookRejected += OnRejected;
            s.FishDied += OnFishDied;
        }

        /// <summary>Clip-name suffix of a cast style; the overhead cast is the plain clip.</summary>
        public static string StyleSuffix(CastStyle style) => style == CastStyle.Overhead ? "" : style.ToString();

        public void BeginCharge()
        {
            if (Phase != CastPhase.Idle || !RodEquipped) return;
            Phase = CastPhase.Charging;
            _chargeAt = Time.time;
            ChargePower = 0f;
        }

        public void CancelCharge()
        {
            if (Phase != CastPhase.Charging) return;
            ChargePower = 0f;
            ResetLine();
        }

        public void ReleaseCast()
        {
            if (Phase != CastPhase.Charging) return;
            LastCastPower = ChargePower;
            _style = CastCharge.StyleFor(LastCastPower, AimDownDeg);
            Hud.CastPower(false, 0f);
            if (Rod != null) Rod.SetCharge(0f);
            PlayArms("Casting" + StyleSuffix(_style), "Casting");
            _castSeq++;
            Phase = CastPhase.Flying;
            _fireAt = Time.time + ReleaseDelayS;
        }

        /// <summary>Overrides the reel input; null hands it back to Attack.</summary>
        public void SetReeling(bool? on) => _reelOverride = on;

        /// <summary>Brings the soaking bite on now instead of after the drawn wait.</summary>
        public void DebugForceBite()
        {
            if (Phase == CastPhase.Soaking && Fight != null) Fight.ForceBite();
        }

        /// <summary>Ends the cast wherever it is; a fish on the line is lost for the reason given.</summary>
        public void Abort(LoseReason reason)
        {
            if (Phase == CastPhase.Idle) return;
            if (Phase == CastPhase.Fighting) Server?.LoseFish(_hooked.FishId, reason);
            EndFight();
            ResetLine();
        }

        float AimDownDeg => _look != null ? _look.Pitch : 0f;
        ushort RodItem
        {
            get
            {
                var s = Server;
                if (s != null) foreach (var g in s.Gear) if (g.ItemId == Shop.TrollingRigId) return g.ItemId;
                return Shop.StarterRodId;
            }
        }

        void Update()
        {
            float dt = Time.deltaTime;
            bool free = RodEquipped && !Hud.IsUiOpen && _input != null
                && (PlayerHealth.Local == null || PlayerHealth.Local.Alive);
            Reeling = _reelOverride ?? (free && _input.AttackHeld && !Hud.InputSuppressedThisFrame);
            if (free && _input.ReloadPressed && Phase != CastPhase.Idle) Abort(LoseReason.LineSnapped);

            switch (Phase)
            {
                case CastPhase.Idle:
                    if (free && _input.AttackPressed && !Hud.InputSuppressedThisFrame) BeginCharge();
                    break;
                case CastPhase.Charging:
                    ChargePower = Mathf.Clamp01((Time.time - _chargeAt) / ChargeS);
                    Hud.CastPower(true, ChargePower);
                    if (Rod != null) Rod.SetCharge(ChargePower);
                    PlayArms("Charging" + StyleSuffix(CastCharge.StyleFor(ChargePower, AimDownDeg)), "Charging");
                    if (free && _input.AttackReleased) ReleaseCast();
                    break;
                case CastPhase.Flying:
                    // FireDue: the swing has reached the point where the lure leaves.
                    if (_fireAt >= 0f && Time.time >= _fireAt) ReleaseFromHand();
                    break;
                case CastPhase.Soaking:
                    TickSoak(dt);
                    break;
                case CastPhase.Fighting:
                    TickFight(dt);
                    break;
                case CastPhase.Landing:
                    if (Time.time - _landedAt >= LandingS) ResetLine();
                    break;
            }

            // While fighting, TickFight puts the lure on the fish.
            if (Phase != CastPhase.Fighting)
                LurePosition = _lureOut ? _lure.transform.position : Rod != null ? Rod.Tip.position : transform.position;
            bool lineOut = Phase == CastPhase.Soaking || Phase == CastPhase.Fighting;
            Sfx.Hold(ref _reel, "reel", lineOut && Reeling, 0.4f);
            Sfx.Hold(ref _hum, "line_hum", Phase == CastPhase.Fighting && Fight.Tension > 0.7f,
                Phase == CastPhase.Fighting ? Fight.Tension * 0.5f : 0f);
        }

        /// <summary>The lure leaves from the rod tip, or from the hand when the rod went away mid-cast.</summary>
        void ReleaseFromHand()
        {
            _fireAt = -1f;
            CastCharge.Launch(_style, LastCastPower, out float speed, out float pitchDeg);
            var fwd = Vector3.ProjectOnPlane(transform.forward, Vector3.up).normalized;
            float p = pitchDeg * Mathf.Deg2Rad;
            var from = Tip();
            _lure.Launch(from, (fwd * Mathf.Cos(p) + Vector3.up * Mathf.Sin(p)) * speed);
            _lureOut = true;
            _trail.Begin(from);
            Sfx.Play("cast", 0.8f, Mathf.Lerp(1.1f, 0.9f, LastCastPower));
        }

        /// <summary>The lure is down, on water or snagged on land: the soak and its bite clock start.</summary>
        void Soak(Vector3 at, bool wet)
        {
            if (Phase != CastPhase.Flying) return;
            var d = at - transform.position;
            d.y = 0f;
            if (d.sqrMagnitude > 1e-4f) _castDir = d.normalized;
            Fight = new FightSim(Random.Range(int.MinValue, int.MaxValue), d.magnitude);
            Phase = CastPhase.Soaking;
            if (!wet) return;
            Fx.Splash(at, 8);
            Sfx.PlayAt("splash", at, 0.5f, 1.2f);
        }

        void TickSoak(float dt)
        {
            var before = Fight.Phase;
            Fight.Tick(dt, Reeling);
            if (before == FightPhase.Approaching && Fight.Phase == FightPhase.Nibbling) Bite();
            LineLoad01 = FishingLine.IdleLoad(Fight.Tension);
            if (Rod != null) Rod.SetBend(LineLoad01, FishingLine.PullAt(_rope));
            if (!Reeling) return;
            // Reeled line pulls the lure straight in, down to the landing distance where it is in.
            if (Fight.Phase == FightPhase.Soaking && Fight.LineOut <= FightSim.LandDistance) { ResetLine(); return; }
            var to = OnBearing(Fight.LineOut);
            to.y = FishingLine.WaterAt(to.x, to.z);
            _lure.MoveTo(Vector3.MoveTowards(_lure.transform.position, to, FightSim.ReelSpeed * dt));
        }

        /// <summary>The fish takes the lure: ask the server for it, at the spot the angler stands on or right here.</summary>
        void Bite()
        {
            Sfx.PlayAt("nibble", _lure.transform.position);
            if (Rod != null) Rod.Twitch();
            var server = Server;
            if (server == null) return;
            var spot = SpotAt(transform.position);
            if (spot != null) server.HookFish(spot.spotId, _castSeq);
            else server.HookFishHere(_castSeq);
        }

        static FishingSpot SpotAt(Vector3 p)
        {
            var s = FishingSpot.Nearest(p, float.MaxValue);
            if (s == null) return null;
            var d = s.transform.position - p;
            d.y = 0f;
            return d.sqrMagnitude <= s.radius * s.radius ? s : null;
        }

        void OnHooked(HookedFish h)
        {
            if (h.CastSeq != _castSeq) return;
            // The bite already went by unanswered: the server's fish is let go.
            if (Phase != CastPhase.Soaking || (Fight.Phase != FightPhase.Nibbling && Fight.Phase != FightPhase.WaitingForHook))
            {
                Server?.LoseFish(h.FishId, LoseReason.Timeout);
                return;
            }
            _hooked = h;
            Species.TryGet(h.SpeciesId, out var def);
            Fight.Hook(h.WeightG / 1000f, def.Class, FightProfile.For(h.SpeciesId));
            _fish = FishVisual.Attach(new GameObject("HookedFish"), h.SpeciesId, h.WeightG, h.Variant);
            _fishYaw = transform.eulerAngles.y;
            _lure.Hold();
            _lureOut = false;
            Phase = CastPhase.Fighting;
            Debug.Log($"[FOD] hooked fish {h.FishId} ({def.Name}, {h.WeightG / 1000f:0.00} kg)");
            Sfx.PlayAt("bite", LurePosition);
            CameraShake.Add(0.15f);
        }

        void OnRejected(uint castSeq, string reason)
        {
            if (castSeq != _castSeq || Phase != CastPhase.Soaking) return;
            Fight.HookFailed();
            Hud.Prompt(reason);
        }

        /// <summary>A fish killed on the line stops fighting and is towed in as a corpse.</summary>
        void OnFishDied(ulong fishId, ulong killer, long value)
        {
            if (Phase != CastPhase.Fighting || fishId != _hooked.FishId || _corpse != null) return;
            Fight.Kill();
            var info = InfoOf(_hooked);
            info.State = FishState.Dead;
            info.ValueCoins = value;
            _corpse = FishSpawner.Ensure().SpawnCorpseOnLine(info, LurePosition);
            if (_fish != null) Destroy(_fish.gameObject);
        }

        void TickFight(float dt)
        {
            bool ran = Fight.Running;
            Fight.Tick(dt, Reeling);
            if (Fight.Running && !ran && !_breach.Active && Random.value < Fight.Profile.LeapChance)
                _breach.Start(FishBreach.HeightFor(Fight.WeightKg));
            _breach.Tick(dt);

            var at = OnBearing(Fight.LineOut);
            if (_corpse != null)
            {
                at.y = FishingLine.WaterAt(at.x, at.z) - 0.1f;
                _corpse.TowTo(at, transform.position - at);
            }
            else if (_fish != null)
            {
                FightFishPose.Splashes(_breach, at);
                FightFishPose.Apply(_fish, at, transform.position, Fight.Running, Fight.Spent, Fight.LineRateMps,
                    _breach, ref _fishYaw, dt, Fight.Profile, Fight.WeightKg, Fight.Profile.RunDepthM);
                at = _fish.transform.position;
            }
            LurePosition = at;
            PublishHooked(at);

            LineLoad01 = Fight.RodLoad01(FightProfile.RodRatedN(RodItem));
            if (Rod != null) Rod.SetBend(LineLoad01, FishingLine.PullAt(_rope));
            if (_sway != null) _sway.Strain = LineLoad01;
            GameSettings.Rumble(Fight.Tension * 0.4f, Fight.Tension > 1f ? 0.6f : 0f);
            Hud.Tension(true, Fight.Tension, Fight.Stamina01);

            switch (Fight.Phase)
            {
                case FightPhase.Landed: Land(at); break;
                case FightPhase.Lost: Lose(LoseReason.LineSnapped, "the line snapped"); break;
                // No reel within the hookset window: the fish spat the hook and the lure soaks again.
                case FightPhase.Soaking: Lose(LoseReason.HookPulled, "the hook pulled free"); break;
            }
        }

        /// <summary>The hooked fish's pose for everyone else, at the presence rate.</summary>
        void PublishHooked(Vector3 at)
        {
            var server = Server;
            if (server == null || _corpse != null || Time.time < _nextPublish) return;
            _nextPublish = Time.time + 1f / PlayerPresence.Hz;
            var s = new FishSnapshot { FishId = _hooked.FishId, X = at.x, Y = at.y, Z = at.z, Yaw = _fishYaw,
                Anim = Fight.Spent ? FishAnim.Spent : Fight.Running ? FishAnim.Run : FishAnim.Thrash };
            server.PublishFish(in s);
        }

        void Land(Vector3 from)
        {
            var fwd = from - transform.position;
            fwd.y = 0f;
            var to = transform.position + fwd.normalized * 1.5f + Vector3.up * 0.3f;
            // Lifted out of the water to the angler's footing first, so a pier or a hull isn't in the way.
            from.y = Mathf.Max(from.y, to.y);
            if (_corpse != null) _corpse.EndTow(to);
            else FishSpawner.Ensure().SpawnLanded(InfoOf(_hooked), from, to, Boat);
            Server?.LandFish(_hooked.FishId, Mathf.RoundToInt(Fight.ElapsedFightS * 1000f));
            Debug.Log($"[FOD] landed fish {_hooked.FishId} after {Fight.ElapsedFightS:0.0} s");
            Sfx.Play("land", 0.9f, 1f);
            EndFight();
            Phase = CastPhase.Landing;
            _landedAt = Time.time;
        }

        void Lose(LoseReason reason, string prompt)
        {
            Server?.LoseFish(_hooked.FishId, reason);
            Debug.Log($"[FOD] lost fish {_hooked.FishId}: {reason}");
            Hud.Prompt(prompt);
            var at = LurePosition;
            EndFight();
            if (reason == LoseReason.LineSnapped) { Sfx.Play("snap", 0.9f, 1f); ResetLine(); return; }
            _lure.Place(at);
            _lureOut = true;
            Phase = CastPhase.Soaking;
        }

        FishInfo InfoOf(in HookedFish h) => new FishInfo
        {
            FishId = h.FishId, OwnerId = Server != null ? Server.LocalPlayerId : 0, SpeciesId = h.SpeciesId,
            Variant = h.Variant, WeightG = h.WeightG, Hp = h.Hp, MaxHp = h.MaxHp, State = FishState.Hooked,
        };

        /// <summary>Drops everything the hooked fish brought: its body, the tow, the strain.</summary>
        void EndFight()
        {
            if (_fish != null) Destroy(_fish.gameObject);
            if (_corpse != null && _corpse.Towed) _corpse.EndTow(_corpse.transform.position);
            _fish = null;
            _corpse = null;
            _breach.Stop();
            if (_sway != null) _sway.Strain = 0f;
            GameSettings.Rumble(0f, 0f);
            Hud.Tension(false, 0f, 0f);
        }

        /// <summary>Line in, lure in hand, rod at rest.</summary>
        void ResetLine()
        {
            Phase = CastPhase.Idle;
            Fight = null;
            _fireAt = -1f;
            _lureOut = false;
            _lure.Hold();
            LineLoad01 = 0f;
            Hud.CastPower(false, 0f);
            if (Rod != null) { Rod.SetCharge(0f); Rod.SetBend(0f); }
            PlayArms("Hold", "Hold");
        }

        /// <summary>A point on the cast bearing, <paramref name="range"/> out from the angler (FightSim's frame).</summary>
        Vector3 OnBearing(float range)
        {
            float x = _castDir.x * range, z = _castDir.z * range;
            if (Phase == CastPhase.Fighting) Fight.FishOffset(_castDir.x, _castDir.z, out x, out z);
            return new Vector3(transform.position.x + x, transform.position.y, transform.position.z + z);
        }

        /// <summary>Where the line leaves: the rod tip in hand, the outrigger while trolling at the wheel, else the eye.</summary>
        Vector3 Tip()
        {
            if (Rod != null && Rod.gameObject.activeInHierarchy) return Rod.Tip.position;
            var boat = Boat;
            if (Trolling && boat.Outrigger != null) return boat.Outrigger.Tip.position;
            var eye = _avatar != null && _avatar.eye != null ? _avatar.eye : transform;
            return eye.position + eye.forward * 0.5f;
        }

        void PlayArms(string clip, string plain)
        {
            var arms = _avatar != null ? _avatar.Arms : null;
            if (arms != null && RodEquipped) arms.Play(arms.Has(clip) ? clip : plain, 0.15f);
        }

        void LateUpdate()
        {
            bool drawn = _lureOut || Phase == CastPhase.Fighting;
            _line.Show(drawn);
            if (!drawn) return;
            var tip = Tip();
            if (Phase == CastPhase.Flying)
            {
                var path = _trail.Update(tip, LurePosition, Time.deltaTime, out int n);
                FishingLine.LayAlong(_rope, path, n);
            }
            else
            {
                float tension = Phase == CastPhase.Fighting ? Mathf.Max(Fight.Tension, 1f) : Fight.Tension;
                FishingLine.Ease(_rope, Vector3.Distance(tip, LurePosition), tension, Time.deltaTime);
                _rope.Step(Time.deltaTime, FishingLine.ToS(tip), FishingLine.ToS(LurePosition), FishingLine.Gravity);
            }
            _line.Hum = Phase == CastPhase.Fighting ? Mathf.Clamp01(Fight.Tension - 0.7f) * 0.05f : 0f;
            _line.Apply(_rope);
            var boat = Boat;
            if (Trolling && boat.Outrigger != null)
                boat.Outrigger.SetLoad(LineLoad01, FishingLine.PullAt(_rope), Time.deltaTime);
        }
    }
}
