using UnityEngine;
using FishOrDie.Core.Net;
using FishOrDie.Rules;

namespace FishOrDie.Gameplay {
/// <summary>
/// Publishes the local angler's full presence at 10 Hz. The server is read
/// every frame rather than bound once, because the session may not exist yet
/// when this component wakes.
///
/// HeldItemId reads the player's own rod or weapon; LureX/Y/Z comes from
/// FishingController.LurePosition.
/// </summary>
public class PlayerPresence : MonoBehaviour
{
    /// <summary>
    /// Read on each access, so a session or server that appears later is picked up without
    /// rebinding.
    /// </summary>
    static IGameServer Server => GameSession.I != null ? GameSession.I.Server : null;
    public const float Hz = 10f;
    float _next;
    PlayerAvatar _avatar;
    PlayerMotor _motor;
    FishingController _fishing;
    WeaponController _weapons;

    void Awake()
    {
        _avatar = GetComponent<PlayerAvatar>();
        _motor = GetComponent<PlayerMotor>();
        _fishing = GetComponent<FishingController>();
        _weapons = GetComponent<WeaponController>();
    }
    void Update()
    {
        // When no server exists the schedule is not advanced, so the first publish happens as soon
        // as one appears.
        if (Time.time < _next || Server == null) return;
        // Scheduled from the current time, so late frames delay later publishes rather than
        // bursting to catch up.
        _next = Time.time + 1f / Hz;
        var s = Snapshot();
        Server.PublishPresence(in s);
    }

    // Aboard the boat, its seat, velocity and heading stand in for the transform.
    static BoatController Boat
    { get { var b = BoatController.Local; return b != null && b.Aboard ? b : null; } }

    public PresenceSnapshot Snapshot()
    {
        var boat = Boat;
        // Aboard, position, velocity and yaw come from the boat, and the player's own transform is
        // ignored.
        var c = boat != null ? boat.Seat.position : transform.position;
        var vel = boat != null ? boat.Velocity : _motor != null ? _motor.Velocity : Vector3.zero;
        // With no fishing controller the lure reports the player's own position.
        var lure = _fishing != null ? _fishing.LurePosition : c;
        return new() {
            X = c.x, Y = c.y, Z = c.z, Yaw = boat != null ? boat.Yaw : transform.eulerAngles.y,
            Pitch = _avatar != null && _avatar.Look != null ? _avatar.Look.Pitch : 0f,
            Vx = vel.x, Vy = vel.y, Vz = vel.z, Anim = CurrentAnim(),
            // 100 = the fishing rod, the starting tool
            HeldItemId = _weapons != null ? _weapons.CurrentItem : Shop.StarterRodId,
            LureX = lure.x, LureY = lure.y, LureZ = lure.z,
            Tension = (byte)Mathf.Clamp(Mathf.RoundToInt(TensionOrPower() * 255f), 0, 255),
            ShotSeq = _weapons != null ? _weapons.ShotSeq : (ushort)0 };
    }

    // Cast power while charging or flying, line load otherwise.
    float TensionOrPower()
    {
        if (_fishing == null) return 0f;
        return _fishing.Phase == CastPhase.Charging ? _fishing.ChargePower
             : _fishing.Phase == CastPhase.Flying   ? _fishing.LastCastPower
             : _fishing.LineLoad01;
    }
    PlayerAnim CurrentAnim()
    {
        // Order sets priority: death beats boat, boat beats firing, firing beats fishing, and
        // fishing beats walking.
        if (PlayerHealth.Local != null && !PlayerHealth.Local.Alive) return PlayerAnim.Dead;
        if (Boat != null) return PlayerAnim.Boating;
        if (_weapons != null && _weapons.FiredRecently) return PlayerAnim.Shooting;
        if (_fishing != null) switch (_fishing.Phase)
        {
            case CastPhase.Charging: return PlayerAnim.Charging;
            case CastPhase.Flying:   return PlayerAnim.Casting;
            // Reeling shows the reel whether the lure is soaking or a fish is on.
            case CastPhase.Soaking:  return _fishing.Reeling ? PlayerAnim.Reeling : PlayerAnim.Soaking;
            case CastPhase.Fighting: return _fishing.Reeling ? PlayerAnim.Reeling : PlayerAnim.Fighting;
            case CastPhase.Landing:  return PlayerAnim.Landing;
        }
        if (_motor != null)
        {
            var flat = Vector3.ProjectOnPlane(_motor.Velocity, Vector3.up);
            // 0.2 is squared, so horizontal speed must exceed about 0.45 m/s to count as moving.
            if (flat.sqrMagnitude > 0.2f) return _motor.Sprinting ? PlayerAnim.Sprint : PlayerAnim.Walk;
        }
        return PlayerAnim.Idle;
    }
}
}
