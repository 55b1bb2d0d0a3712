using UnityEngine;
namespace FishOrDie.Gameplay {
/// <summary>
/// Controller (not rigidbody). Walk/sprint in look-yaw direction; gravity +
/// jump; a water column overriding motion once depth passes swimDepth; footfall thumps
/// scaled by the material under the feet (the interim audio palette). Disable the
/// CharacterController to teleport (used by rod/tripod seats).
/// </summary>
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(PlayerInputReader))]
public class PlayerMotor : MonoBehaviour
{
    public Vector3 Velocity => _horizontal + Vector3.up * _vertical;
    public bool Frozen { get; set; }

    /// <summary>Aboard: no gravity, footsteps or controller; the transform is driven from outside.</summary>
    public bool Aboard
    {
        get => _aboard;
        set
        {
            if (_aboard == value) return;
            _aboard = value;
            // Any mode change zeroes motion and the stride counter, so no momentum or half-step
            // carries across a mount or dismount.
            _horizontal = Vector3.zero; _vertical = 0f; _stepAcc = 0f;
            // Mounting wipes in-flight state: the old values are not this spot's water.
            if (value) { Grounded = InWater = Sprinting = false; }
            // Dismounting re-enables the controller; mounting disables it so the outside driver
            // can move the transform freely.
            if (_cc != null) _cc.enabled = !value;
        }
    }
    public float walkSpeed = 4f, sprintSpeed = 6.5f, acceleration = 30f;
    public float gravity = 20f, jumpSpeed = 5f;
    public float swimRise = 1.5f;   // max vertical swim speed
    public float swimDepth = 0.3f;  // onset depth — the shipped interim value
    public bool Grounded { get; private set; }
    public bool InWater { get; private set; }
    public bool Sprinting { get; private set; }

    CharacterController _cc;
    PlayerInputReader _input;
    Vector3 _horizontal;
    float _vertical;
    float _stepAcc;
    int _stepSeed;
    bool _aboard;

    void Awake() { _cc = GetComponent<CharacterController>(); _input = GetComponent<PlayerInputReader>(); }

    void Update()
    {
        if (_aboard) return; // boat drives the transform; motor stays out of its way
        float dt = Time.deltaTime;
        // Frozen zeroes the move input but gravity, water and the controller still run, so a
        // frozen player still falls and floats.
        var move = Frozen ? Vector2.zero : _input.Move;
        var wish = transform.right * move.x + transform.forward * move.y;
        // Only vectors longer than 1 are normalised, so diagonal input is not faster while analog
        // magnitudes below 1 keep partial speed.
        if (wish.sqrMagnitude > 1f) wish.Normalize();
        // Sprint needs forward input above 0.1; strafing or backing up with sprint held stays at
        // walk speed.
        Sprinting = !Frozen && _input.Sprint && move.y > 0.1f;
        float target = Sprinting ? sprintSpeed : walkSpeed;
        _horizontal = Vector3.MoveTowards(_horizontal, wish * target, acceleration * dt);

        Grounded = _cc.isGrounded;
        float depth = WaterSurface.DepthAt(transform.position);
        bool wasInWater = InWater;
        InWater = depth > swimDepth;
        // The splash fires only on the entering frame and only when falling faster than 2 m/s; at
        // -8 m/s the volume is 1.3.
        if (InWater && !wasInWater && _vertical < -2f)
            Sfx.PlayAt("fall_in", transform.position, Mathf.Clamp01(-_vertical / 8f) + 0.3f, 1f);

        if (InWater)
        {
            // SWIMMING: submerged → rise toward the surface; jump (held) treads above it.
            float want = Mathf.Clamp(depth - swimDepth, 0f, 1f) * swimRise * 2f;
            _vertical = Mathf.MoveTowards(_vertical, want, 12f * dt);
            // Held jump overrides the eased rise outright, at 2.25 m/s with swimRise 1.5.
            if (!Frozen && _input.JumpHeld) _vertical = swimRise * 1.5f;
            // Applied per frame, so the drag's strength depends on frame rate.
            _horizontal *= 0.98f; // a drag, not a wall
        }
        else if (Grounded)
        {
            // A small constant downward push keeps isGrounded true on the next Move; zero would
            // let the controller lose ground contact.
            _vertical = -1f;
            if (!Frozen && _input.JumpPressed) _vertical = jumpSpeed;
        }
        else _vertical -= gravity * dt;

        _cc.Move((_horizontal + Vector3.up * _vertical) * dt);
        Footsteps(dt);
    }

    void Footsteps(float dt)
    {
        float speed = new Vector2(_horizontal.x, _horizontal.z).magnitude;
        // Too slow or airborne resets the accumulator, so the first step after landing needs a
        // full stride.
        if (speed < 0.6f || (!Grounded && !InWater)) { _stepAcc = 0f; return; }
        _stepAcc += speed * dt;
        float stride = InWater ? 2.4f : (Sprinting ? 2.3f : 1.7f);
        if (_stepAcc < stride) return;
        _stepAcc = 0f; _stepSeed++;
        // The offset cycles 0,2,4,1,3 times 0.04, giving pitches 0.92 to 1.08 that repeat every
        // five steps.
        float pitch = 0.92f + (_stepSeed * 7 % 5) * 0.04f; // the human tell: never identical twice
        if (InWater) { Sfx.PlayAt("splash", transform.position, 0.12f, pitch + 0.3f); return; }
        Sfx.PlayAt(StepSfx(), transform.position, Sprinting ? 0.35f : 0.25f, pitch);
    }

    // The palette in miniature: terrain, planks (decks) or sand (the rim delta).
    string StepSfx()
    {
        // The ray starts 0.3 m up so a foot slightly sunk into the ground still hits it; a miss of
        // 1.5 m falls back to sand.
        if (!Physics.Raycast(transform.position + Vector3.up * 0.3f, Vector3.down,
                out var h, 1.5f, ~0, QueryTriggerInteraction.Ignore))
            return "step_sand";
        if (h.collider is TerrainCollider)
            return h.point.y - WaterSurface.HeightAt(h.point) > 2.5f ? "step_grass" : "step_sand";
        return "step_wood";
    }

    /// <summary>Mount/dismount a seat: disables the controller so the teleport sticks
    /// (a live CharacterController fights the move).</summary>
    public void Teleport(Vector3 position, Quaternion rotation)
    {
        _cc.enabled = false;
        transform.SetPositionAndRotation(position, rotation);
        // Pushes the new transform into physics before the controller re-enables, so it does not
        // move from the stale position.
        Physics.SyncTransforms();
        // The controller stays off while aboard, matching the Aboard setter.
        _cc.enabled = !_aboard;
        _horizontal = Vector3.zero; _vertical = 0f;
    }
}
}
