/*
 * Runs a free-flying camera that replaces the local player's view. The static Toggle does nothing
 * without a local player. On its first use it creates one hidden-between-uses camera object with
 * this component attached, and it keeps that object and the yaw and pitch in static fields.
 * Turning it on places the camera behind and above the player, turns off the player camera,
 * gameplay input and the frozen motor and look. Turning it off reverses each of those steps. The
 * component's Update moves and turns the camera only while its object is active.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// Free-fly spectator: detaches from the player and flies a floating camera.
    /// WASD move, Q/E down/up, RMB look, shift speeds up; toggling again restores the player camera and input.
    /// </summary>
    public class SpectatorCamera : MonoBehaviour
    {
        public static bool Active { get; private set; }
        private static GameObject _camGo;
        private static float _yaw, _pitch;

        public static void Toggle()
        {
            var local = PlayerAvatar.Local;
            if (local == null) return;
            Active = !Active;
            if (Active)
            {
                if (_camGo == null)
                {
                    _camGo = new GameObject("SpectatorCamera");
                    var c = _camGo.AddComponent<Camera>();
                    c.fieldOfView = 70f;
                    c.nearClipPlane = 0.05f;
                    c.farClipPlane = 2000f;
                    _camGo.AddComponent<SpectatorCamera>();
                }
                // Starts 2 units up and 4 units behind the player's facing, keeping the player
                // camera's rotation.
                _camGo.transform.SetPositionAndRotation(
                    local.cam.transform.position + Vector3.up * 2f - local.transform.forward * 4f,
                    local.cam.transform.rotation);
                // Yaw and pitch are seeded from the new rotation so the first mouse drag continues
                // from it instead of jumping.
                _yaw = _camGo.transform.eulerAngles.y; _pitch = _camGo.transform.eulerAngles.x;
                _camGo.SetActive(true);
                local.cam.enabled = false;
                local.Input.SetGameplayEnabled(false);
                if (local.Motor != null) local.Motor.Frozen = true;
                if (local.Look != null) local.Look.Frozen = true;
            }
            else
            {
                if (_camGo != null) _camGo.SetActive(false);
                local.cam.enabled = true;
                local.Input.SetGameplayEnabled(true);
                if (local.Motor != null) local.Motor.Frozen = false;
                if (local.Look != null) local.Look.Frozen = false;
            }
        }

        private void Update()
        {
            var kb = Keyboard.current; var mouse = Mouse.current;
            if (kb == null) return;
            // Unscaled time moves the camera 8 units a second, or 25 with Shift held, even when
            // timeScale is zero.
            float speed = kb.leftShiftKey.isPressed ? 25f : 8f;
            var move = Vector3.zero;
            if (kb.wKey.isPressed) move += transform.forward;
            if (kb.sKey.isPressed) move -= transform.forward;
            if (kb.dKey.isPressed) move += transform.right;
            if (kb.aKey.isPressed) move -= transform.right;
            if (kb.eKey.isPressed) move += Vector3.up;
            if (kb.qKey.isPressed) move -= Vector3.up;
            transform.position += move * speed * Time.unscaledDeltaTime;
            if (mouse != null && mouse.rightButton.isPressed)
            {
                // Mouse delta is scaled by 0.12 into degrees. Pitch is clamped to ±89 so the view
                // never flips over straight up or down.
                var d = mouse.delta.ReadValue() * 0.12f;
                _yaw += d.x; _pitch = Mathf.Clamp(_pitch - d.y, -89f, 89f);
                transform.rotation = Quaternion.Euler(_pitch, _yaw, 0f);
            }
        }
    }
}
