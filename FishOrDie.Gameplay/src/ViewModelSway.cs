using UnityEngine;

namespace FishOrDie.Gameplay {
/// <summary>
/// VIEWMODEL LIFE. Attached to the PlayerCamera by SceneDirector (the same pattern
/// as Crosshair, recoil-proof: nothing in this class names or writes toward a shoulder AIM pose).
/// It OBSERVES the
/// motor and the hands and leans/translates the camera, so the world holds still while the
/// angler moves, breathes, plants, lands and snaps.
///
/// Everything here reads existing public surface (PlayerMotor.Velocity/Grounded/Sprinting/
/// InWater, the input's look delta, the held weapon) — no gameplay coupling, no new actor
/// property.
/// </summary>
public class ViewModelSway : MonoBehaviour
{
    // Observed actors, set by Bind.
    PlayerMotor _motor;
    PlayerInputReader _input;
    WeaponController _weapons;
    Transform _eye;

    // Bob clock and smoothed blend weights.
    float _phase, _moving, _sprint, _air, _landDip, _breath;
    /// <summary>0..1 strain: adds a tremor to the viewmodel. Caller-set, not a
    /// gameplay-event subscription — the weapons never learn this class exists.</summary>
    public float Strain;

    Vector3 _eyeBase;
    Vector2 _lookLag;

    /// <summary>Binds the observed actors once the player's motor and hands are wired.</summary>
    public void Bind(PlayerMotor motor, PlayerInputReader input, WeaponController weapons, Transform eye)
    {
        _motor = motor; _input = input; _weapons = weapons; _eye = eye;
        _eyeBase = eye != null ? eye.localPosition : Vector3.zero;
    }

    /// <summary>The bob's stride model: the phase
    /// advances with distance walked, a step per stride.</summary>
    public const float WalkStrideM = 1.7f, SprintStrideM = 2.3f;

    void LateUpdate()
    {
        if (_motor == null) return;
        // Zero delta time returns before any weight or phase changes, so the pose holds while
        // paused.
        float dt = Time.deltaTime; if (dt <= 0f) return; // a paused frame moves nothing
        Vector3 v = _motor.Velocity;
        float speed = new Vector2(v.x, v.z).magnitude;
        bool ground = _motor.Grounded && !_motor.Frozen;
        bool sprint = _motor.Sprinting && ground;

        // The walk weight reaches 1 at walkSpeed and is clamped there, so sprinting widens the bob
        // only through _sprint.
        _moving = Mathf.MoveTowards(_moving, ground && speed > 0.4f ? Mathf.Clamp01(speed / _motor.walkSpeed) : 0f, dt * 4f);
        _sprint = Mathf.MoveTowards(_sprint, sprint && speed > 0.4f ? 1f : 0f, dt * 5f);
        // Swimming counts as not airborne, so water never shows the jump lift.
        _air = Mathf.MoveTowards(_air, ground || _motor.InWater ? 0f : 1f, dt * 6f);
        // Landing dip grows with fall speed: -5 m/s gives 5/8 + 0.3 = 0.925, clamped to 1.
        if (ground && !_wasGrounded) _landDip = Mathf.Clamp01(-v.y / 8f + 0.3f); _wasGrounded = ground;
        _landDip = Mathf.MoveTowards(_landDip, 0f, dt * 3f);

        float stride = Mathf.Lerp(WalkStrideM, SprintStrideM, _sprint);
        // Pi per stride means one half sine period, one foot plant, each stride of distance.
        if (ground) _phase += speed * dt / stride * Mathf.PI;
        float s = Mathf.Sin(_phase), drop = 1f - Mathf.Abs(s); // foot plant: trough at each step

        float bobX = Mathf.Lerp(0.012f, 0.030f, _sprint) * _moving, bobY = Mathf.Lerp(0.010f, 0.024f, _sprint) * _moving;
        float roll = Mathf.Lerp(1.2f, 3.2f, _sprint) * _moving * s;
        Vector2 look = _input != null ? _input.Look : Vector2.zero;
        // Look delta is scaled and capped at 4 degrees, then eased with a frame-rate-independent
        // factor of 1 - e^(-10 dt).
        _lookLag = Vector2.Lerp(_lookLag, Vector2.ClampMagnitude(look * 0.08f, 4f), 1f - Mathf.Exp(-10f * dt));
        _breath += dt;
        // Breath fades out as the moving weight rises, so it shows only when standing still.
        float idleY = (1f - _moving) * Mathf.Sin(_breath * 1.6f) * 0.003f; // idle breath — the weapon LIVES

        // A weapon in hand (not rod or melee) is lowered and tilted further while sprinting.
        bool hands = _weapons != null && !_weapons.HoldingRod && !_weapons.HoldingMelee;
        Vector3 lagP = hands ? new Vector3(-0.04f, -0.06f, -0.03f) : new Vector3(0f, -0.03f, 0f);
        Vector3 lagR = hands ? new Vector3(12f, -22f, 14f) : new Vector3(6f, 0f, 0f);
        // The sprint pose is blended by _sprint, so it eases in and out rather than snapping.
        Vector3 pos = new Vector3(s * bobX, -drop * bobY + idleY - 0.030f * _landDip + 0.02f * _air, 0f) + lagP * _sprint;
        Vector3 rot = new Vector3(_lookLag.y + 2f * _landDip, -_lookLag.x, roll) + lagR * _sprint;

        // Perlin strain on the held weapon — a tremor, not a snap.
        Transform vm = transform;
        if (Strain > 0f)
        {
            float t = Time.time * 30f;
            var tr = new Vector3(Mathf.PerlinNoise(t, 1.7f) - 0.5f, Mathf.PerlinNoise(4.2f, t) - 0.5f, 0f) * (0.012f * Strain);
            // Rotation tremor reuses the position noise swapped across axes, scaled by 150 to turn
            // metres into degrees.
            pos += tr; rot += new Vector3(tr.y, tr.x, 0f) * 150f;
        }

        vm.localPosition = pos;
        vm.localRotation = Quaternion.Euler(rot);
        // The eye moves relative to its position at Bind, so a later rebind re-captures the base.
        if (_eye != null) _eye.localPosition = _eyeBase + new Vector3(s * bobX * 0.35f, -drop * bobY * 1.4f - 0.04f * _landDip, 0f); // the HEAD follows the feet, soft
    }
    /// <summary>
    /// Starting true prevents a landing dip on the first frame.
    /// </summary>
    bool _wasGrounded = true;
}
}
