using UnityEngine;
using FishOrDie.Core.Net;
using FishOrDie.Core.Sim;
using FishOrDie.Core.Sim.Launch;
using FishOrDie.Rules;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// A scripted cast without a real player: it idles, charges, flies the lure, soaks, then reels or
    /// fights it back, and reports every frame as the presence snapshot a remote player would send.
    /// </summary>
    public class CastRehearsal
    {
        public PlayerAnim Anim { get; private set; }
        public Vector3 Lure { get; private set; }
        /// <summary>Downward degrees off level. Negative aims up.</summary>
        public float AimDownDeg;
        /// <summary>
        /// While charging, the style follows the strength built so far rather than the final Power.
        /// </summary>
        public CastStyle Style => CastCharge.StyleFor(Anim == PlayerAnim.Charging ? _chargePower : Power, AimDownDeg);
        /// <summary>0..1 cast strength.</summary>
        public float Power = 0.7f;
        float _chargePower;   // strength of the hold so far
        /// <summary>Fight the fish after soaking instead of a plain reel-in.</summary>
        public bool Fight;
        public float Tension01 { get; private set; }
        public const float IdleS = 1f, SoakS = 2.5f, ReelMps = 2.5f, FightS = 5f;

        readonly Vector3 _feet, _fwd;
        Vector3 _vel;
        float _t, _fightT;

        public CastRehearsal(Vector3 feet, Vector3 forward)
        { _feet = feet; _fwd = new Vector3(forward.x, 0, forward.z).normalized; Lure = feet; }

        public void Tick(float dt, Vector3 rodTip)
        {
            _t += dt;
            switch (Anim)
            {
                case PlayerAnim.Idle:
                    Lure = rodTip;   // the lure hangs at the rod tip until the cast starts
                    if (_t >= IdleS) { Go(PlayerAnim.Charging); }
                    break;
                case PlayerAnim.Charging:
                    // Charging: the lure stays on the tip while the hold builds.
                    Lure = rodTip;
                    // Charge builds at 1 per ChargeS and stops at Power. With Power 0.7 it reaches
                    // 0.7 after 0.7 s.
                    _chargePower = Mathf.Min(Power, _t / FishingController.ChargeS);
                    // Release comes once the charge time matches Power, but never sooner than 0.15
                    // s, so a tiny Power still shows a charge.
                    if (_t >= Mathf.Max(0.15f, Power * FishingController.ChargeS))
                    {
                        CastCharge.Launch(Style, Power, out var cms, out var cpitch);
                        float p = cpitch * Mathf.Deg2Rad;
                        _vel = (_fwd * Mathf.Cos(p) + Vector3.up * Mathf.Sin(p)) * cms;
                        // Non-overhand casts start 0.3 m along the launch direction so the lure
                        // leaves the tip at once.
                        Lure = rodTip + (Style == CastStyle.Overhead ? Vector3.zero : _vel.normalized * 0.3f);
                        Go(PlayerAnim.Casting);
                    }
                    break;
                case PlayerAnim.Casting:
                    // Drag removes 10 % of velocity per second on top of gravity.
                    _vel += Physics.gravity * dt; _vel *= (1f - 0.1f * dt);
                    Lure += _vel * dt;
                    var wy = FishingLine.WaterAt(Lure.x, Lure.z);
                    if (Lure.y <= wy) { Lure = new Vector3(Lure.x, wy, Lure.z); Go(PlayerAnim.Soaking); }
                    break;
                case PlayerAnim.Soaking:
                    Lure = OnWater(Lure);
                    if (_t >= SoakS) { _fightT = 0; Go(Fight ? PlayerAnim.Fighting : PlayerAnim.Reeling); }
                    break;
                case PlayerAnim.Fighting:
                case PlayerAnim.Reeling:
                    if (Fight)
                    {
                        _fightT += dt;
                        // Over each 2 s cycle the fish pulls for the last 0.8 s, when tension
                        // gains 0.2 and the lure is drawn in at 1.5 m/s rather than 0.2.
                        bool pulling = Mathf.Repeat(_fightT, 2f) > 1.2f;
                        Anim = pulling ? PlayerAnim.Reeling : PlayerAnim.Fighting;
                        Tension01 = Mathf.Clamp01(0.45f + 0.3f * Mathf.Sin(_fightT * 3.1f) + (pulling ? 0.2f : 0f));
                        var side = Vector3.Cross(Vector3.up, _fwd) * (Mathf.Sin(_fightT * 0.9f) * 0.8f * dt);
                        Lure = OnWater(Vector3.MoveTowards(Lure, _feet, (pulling ? 1.5f : 0.2f) * dt) + side);
                    }
                    else Lure = OnWater(Vector3.MoveTowards(Lure, _feet, ReelMps * dt));
                    // A fight ends after 15 s even if the lure never gets within 2.5 m.
                    if (Flat(Lure - _feet).magnitude < 2.5f || _fightT > 15f)
                    { Tension01 = 0; Go(PlayerAnim.Idle); }
                    break;
            }
        }

        public PresenceSnapshot Snapshot() => new()
        {
            X = _feet.x, Y = _feet.y, Z = _feet.z,
            Yaw = Quaternion.LookRotation(_fwd).eulerAngles.y,
            Pitch = AimDownDeg,
            Anim = Anim, HeldItemId = Shop.StarterRodId,
            LureX = Lure.x, LureY = Lure.y, LureZ = Lure.z,
            Tension = (byte)Mathf.RoundToInt((Anim == PlayerAnim.Charging ? _chargePower
                : Anim == PlayerAnim.Casting ? Power : Tension01) * 255),
        };

        void Go(PlayerAnim a) { Anim = a; _t = 0; }
        /// <summary>
        /// The lure sits 2 cm below the water surface.
        /// </summary>
        static Vector3 OnWater(Vector3 p) => new Vector3(p.x, FishingLine.WaterAt(p.x, p.z) - 0.02f, p.z);
        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);
    }
}
