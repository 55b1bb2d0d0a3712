using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.OnScreen;

namespace FishOrDie.UI
{
    /// <summary>
    /// Sits over the whole play field beneath the HUD and forwards a quick tap as a jump. Anywhere on the
    /// field is a jump press; the HUD's own buttons sit on top and keep their clicks.
    ///
    /// Stays out of the way of deliberate play. A tap is short (maxSeconds) and still (slop): a drag or a
    /// longer press is not a jump. The synthesised press clears on the next frame.
    /// </summary>
    public class TapToJump : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public OnScreenButton jump;

        /// <summary>Longest press, in seconds, that still counts as a tap.</summary>
        public float maxSeconds = 0.25f;

        /// <summary>Most the pointer may move, in points, for it to count as a tap rather than a drag.</summary>
        public float slop = 12f;

        float _downAt;
        Vector2 _downPos;

        public void OnPointerDown(PointerEventData e)
        {
            // Unscaled time, so the tap window works while the game is paused or slowed.
            _downAt = Time.unscaledTime;
            _downPos = e.position;
        }

        public void OnPointerUp(PointerEventData e)
        {
            // Rejects taps that are too long or too far: a 0.3 s press, or a 13-point move, does
            // nothing.
            if (jump == null || Time.unscaledTime - _downAt > maxSeconds || (e.position - _downPos).magnitude > slop)
            {
                return;
            }

            // Run as a coroutine so the release can wait a frame; the input system sees a pressed
            // frame.
            StartCoroutine(Press());
        }

        // Presses the jump button, then releases it on the next frame, so the press is held for one frame.
        System.Collections.IEnumerator Press()
        {
            jump.OnPointerDown(Synthetic);
            // Waiting one frame lets the input system read the button as down before it is
            // released.
            yield return null;
            jump.OnPointerUp(Synthetic);
        }

        // A bare event data drives the button.
        static readonly PointerEventData Synthetic = new PointerEventData(null);
    }
}
