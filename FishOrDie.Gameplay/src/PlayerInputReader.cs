using UnityEngine;
using UnityEngine.InputSystem;

namespace FishOrDie.Gameplay
{
    // One reader fed two ways. A desk and a gamepad read the real devices; touch writes the same
    // fields through Puppet. Everything downstream — motor, TPS orbit, rod dragging —
    // reads those fields and never asks which side they came from, so the body stays one body
    // whichever hand holds it.
    public class PlayerInputReader : MonoBehaviour
    {
        [SerializeField] InputActionAsset actionsAsset;

        InputActionMap _player;
        InputAction _move, _look, _jump, _sprint, _attack, _interact, _pause;
        InputAction _next, _previous, _reload, _crouch;
        InputAction[] _slots = new InputAction[4];

        // Set once the touch overrides are applied in ApplyTouchBindings; they come off in OnDestroy.
        bool _touchBound;
        public bool GameplayEnabled { get; private set; } = true;

        // Set by the touch controls; null on desk and pad.
        public static InputPuppet Puppet;

        // A gamepad's look arrives as a deflection, not a delta: it is turned into pixels per
        // second and scaled by its own magnitude, so small deflections aim finely.
        public const float StickLookPxPerS = 1600f;

        // On touch, pushing the stick past this deflection runs.
        public const float AutoRun = 0.9f;

        // The asset for this rig, set before the player is built.
        public void SetActionsAsset(InputActionAsset asset) => actionsAsset = asset;

        void Awake()
        {
            // The asset handed in by SetActionsAsset wins; otherwise the project-wide actions are
            // used.
            var actions = actionsAsset != null ? actionsAsset : InputSystem.actions;
            if (actions == null) { Debug.LogError("[FOD] no input actions asset"); return; }
            // Passing true makes a missing required map or action throw here, while the optional
            // ones come back null.
            _player = actions.FindActionMap("Player", true);
            _move = _player.FindAction("Move", true); _look = _player.FindAction("Look", true);
            _jump = _player.FindAction("Jump", true); _sprint = _player.FindAction("Sprint", true);
            _attack = _player.FindAction("Attack", true); _interact = _player.FindAction("Interact", true);
            _crouch = _player.FindAction("Crouch", false);
            _next = _player.FindAction("Next", false); _previous = _player.FindAction("Previous", false);
            _pause = _player.FindAction("Pause", false); _reload = _player.FindAction("Reload", false);
            for (int i = 0; i < 4; i++) _slots[i] = _player.FindAction("Slot" + (i + 1), false);
            _player.Enable();
            // The UI map is enabled too, so menus respond even while gameplay input is turned off.
            actions.FindActionMap("UI", false)?.Enable();
            if (TouchInput.Active) ApplyTouchBindings();
        }

        // Touch has no mouse to move the aim with and no pad attached, so the screen stands in for
        // one: finger delta into Look, a tap into Attack. The motor and the rod already read these
        // two fields, so nothing downstream knows a touchscreen exists.
        void ApplyTouchBindings()
        {
            _touchBound = true;
            // Pointer delta covers a finger drag, which never reaches Mouse delta.
            _look?.ApplyBindingOverride("<Pointer>/delta", null, "<Mouse>/delta");
            // An empty group means the override matches the binding with no group.
            _attack?.ApplyBindingOverride("", null, "<Touchscreen>/primaryTouch/tap");
        }

        // Our own overrides mean we take them off, so they don't outlive this reader on the
        // shared asset.
        void OnDestroy()
        {
            if (!_touchBound) return;
            // This removes every override on these two actions, including any made elsewhere on
            // the shared asset.
            _look?.RemoveAllBindingOverrides();
            _attack?.RemoveAllBindingOverrides();
            _touchBound = false;
        }

        public void SetGameplayEnabled(bool on)
        {
            GameplayEnabled = on;
            if (_player == null) return;
            // Disabling the map stops every gameplay action, but the Puppet properties and
            // PausePressed don't read it.
            if (on) _player.Enable(); else _player.Disable();
        }

        // Null-safe: the optional actions may be missing from the asset.
        static bool Pressed(InputAction a) => a != null && a.WasPressedThisFrame();
        static bool Held(InputAction a) => a != null && a.IsPressed();
        static bool Released(InputAction a) => a != null && a.WasReleasedThisFrame();

        public Vector2 Move
        {
            // When a Puppet is set, the device actions are never consulted, even if a pad is also
            // plugged in.
            get { if (Puppet != null) return Puppet.Move; return _move != null ? _move.ReadValue<Vector2>() : Vector2.zero; }
        }

        public Vector2 Look
        {
            get
            {
                if (Puppet != null) return Puppet.Look;
                if (_look == null) return Vector2.zero;
                var v = _look.ReadValue<Vector2>();
                // Only the pad's stick is a direction. The mouse is already a delta and is left
                // as it is; so is Pointer — touch's finger delta lands there, not on <Mouse>.
                if (_look.activeControl?.device is Gamepad)
                {
                    float m = v.magnitude;
                    // The stick value is scaled by its own length, so a half deflection turns at a
                    // quarter speed: at 60fps, 0.5 gives 0.5 x 0.5 x 1600 / 60, about 6.7px.
                    v = m > 0.0001f ? v * (m * StickLookPxPerS * Time.deltaTime) : Vector2.zero;
                }
                return v;
            }
        }

        public bool JumpPressed => Puppet != null ? Puppet.Jump.Pressed : Pressed(_jump);
        public bool JumpHeld => Puppet != null ? Puppet.Jump.Held : Held(_jump);

        // A touch has no shift key, so pushing past where the stick slowed you says run as well.
        public bool Sprint => Puppet != null ? Puppet.Sprint
            : Held(_sprint) || (_touchBound && Move.sqrMagnitude > AutoRun * AutoRun);
        public bool AttackPressed => Puppet != null ? Puppet.Attack.Pressed : Pressed(_attack);
        public bool AttackHeld => Puppet != null ? Puppet.Attack.Held : Held(_attack);
        public bool AttackReleased => Puppet != null ? Puppet.Attack.Released : Released(_attack);
        public bool InteractPressed => Puppet != null ? Puppet.Interact.Pressed : Pressed(_interact);
        /// <summary>
        /// Crouch and Previous have no touch equivalent, so they always read false while a Puppet
        /// is set.
        /// </summary>
        public bool CrouchHeld => Puppet == null && Held(_crouch);
        public bool ReloadPressed => Puppet != null ? Puppet.Reload.Pressed : Pressed(_reload);
        public bool NextPressed => Puppet != null ? Puppet.Next.Pressed : Pressed(_next);
        public bool PreviousPressed => Puppet == null && Pressed(_previous);

        // Esc on the keyboard or Start on a pad.
        public bool PausePressed =>
            Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame ||
            Gamepad.current != null && Gamepad.current.startButton.wasPressedThisFrame;
        public int SlotPressed()
        {
            // Touch picks slots by tapping, so key slots always read as none while a Puppet is
            // set.
            if (Puppet != null) return 0;
            // Returns 1 to 4 for the first pressed slot, or 0 when none is pressed.
            for (int i = 0; i < 4; i++) if (Pressed(_slots[i])) return i + 1;
            return 0;
        }
    }
}
