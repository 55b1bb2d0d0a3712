using UnityEngine;
namespace FishOrDie.Gameplay {
/// <summary>
/// Mouse look for first-person AND a tripod's seat: rotates the holder's yaw and tilts
/// the eye by pitch, clamped. Sensitivity scales in one place so the settings UI
/// can change it — no other system reads Input.GetAxis for camera.
/// </summary>
[RequireComponent(typeof(PlayerInputReader))]
public class PlayerLook : MonoBehaviour
{
    public Transform eye;
    public float sensitivity = 0.11f; // deg per Input-System delta unit; UI slider overrides
    public float pitchLimit = 85f;

    PlayerInputReader _input;
    float _pitch;
    float _recoil;       // decaying kick that fired shots add — the camera never stays bent

    public float Yaw => transform.eulerAngles.y;
    public float Pitch => _pitch;
    public bool Frozen { get; set; } // tripod seat, menus

    /// <summary>Decaying kick that shots add: applied on top of _pitch for display only, so a
    /// bounced camera never stores a lie.</summary>
    public const float RecoilRecoverDegPerS = 12f;

    void Awake()
    {
        _input = GetComponent<PlayerInputReader>();
        // A value saved by SetSensitivity overrides the inspector default; the inspector value
        // applies only when no saved key exists.
        sensitivity = PlayerPrefs.GetFloat("fod.sensitivity", sensitivity);
    }

    void Update()
    {
        // Recover the kick: shoot every frame and the camera must not climb forever.
        if (_recoil > 0f) _recoil = Mathf.MoveTowards(_recoil, 0f, RecoilRecoverDegPerS * Time.deltaTime);

        // Frozen skips input but still reapplies the eye, so the decaying kick keeps showing while
        // seated or in menus.
        if (Frozen || !_input.GameplayEnabled) { ApplyEye(); return; } // recoil still decays
        Vector2 look = _input.Look * sensitivity;
        transform.Rotate(0f, look.x, 0f);
        // Invert follows the setting in both modes — tripod and aboard share this aim, so an
        // early return here would make the setting read differently on and off the seat.
        _pitch = Mathf.Clamp(_pitch - (GameSettings.InvertLook ? -look.y : look.y), -pitchLimit, pitchLimit);
        ApplyEye();
    }

    void ApplyEye()
    {
        // Recoil subtracts from pitch only here, and the sum is clamped again, so a kick at the
        // limit never bends the eye past pitchLimit.
        if (eye != null) eye.localRotation = Quaternion.Euler(Mathf.Clamp(_pitch - _recoil, -pitchLimit, pitchLimit), 0f, 0f);
    }

    /// <summary>Set yaw+pitch to aim at a world point (cast snap, tripod seat entry). The kick
    /// and any in-flight decay reset: a fresh aim is not under recoil.</summary>
    public void AimAt(Vector3 worldPoint)
    {
        var origin = eye != null ? eye.position : transform.position;
        var d = worldPoint - origin;
        var flat = new Vector3(d.x, 0f, d.z);
        // A point straight above or below leaves yaw unchanged, because LookRotation of a
        // near-zero vector has no heading.
        if (flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat.normalized, Vector3.up);
        // Negative because Euler x rotates downward for positive angles; a target 1 m up and 1 m
        // away gives -45 degrees, a look up.
        _pitch = Mathf.Clamp(-Mathf.Atan2(d.y, flat.magnitude) * Mathf.Rad2Deg, -pitchLimit, pitchLimit);
        _recoil = 0f;
        ApplyEye();
    }

    /// <summary>Add a pitch-up kick (degrees); decays at RecoilRecoverDegPerS.</summary>
    public void Recoil(float degrees) => _recoil += degrees;

    /// <summary>
    /// Persists immediately, so the next Awake picks up the new value.
    /// </summary>
    public void SetSensitivity(float value) { sensitivity = value; PlayerPrefs.SetFloat("fod.sensitivity", value); }
}
}
