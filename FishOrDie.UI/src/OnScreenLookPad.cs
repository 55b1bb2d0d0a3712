using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Layouts;
using UnityEngine.InputSystem.OnScreen;

namespace FishOrDie.UI
{
    /// <summary>
    /// The touch surface that turns the view. It feeds the same control a
    /// mouse drives (the mouse delta), so the look code reads one Vector2 no
    /// matter which device made it.
    ///
    /// Drags are summed per frame and sent once in Update; a frame without
    /// movement sends a single zero. One finger at a time: a second finger
    /// joining adds nothing.
    /// </summary>
    public class OnScreenLookPad : OnScreenControl, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        /// <summary>
        /// int.MinValue stands for no finger, since real pointer ids can be negative (the mouse
        /// uses -1).
        /// </summary>
        private const int NoFinger = int.MinValue;

        [InputControl(layout = "Vector2")]
        [SerializeField] private string m_ControlPath = "<Mouse>/delta";

        /// <summary>Gain applied to the drag; read per event, so a change
        /// takes effect at once.</summary>
        public float sensitivity = 1.6f;

        private Vector2 _accum;
        private int _finger = NoFinger;
        private bool _idle = true;

        protected override string controlPathInternal
        {
            get => m_ControlPath;
            set => m_ControlPath = value;
        }

        public void OnPointerDown(PointerEventData e)
        {
            // Only the first finger down is tracked; later fingers are ignored until it lifts.
            if (_finger == NoFinger) _finger = e.pointerId;
        }

        public void OnPointerUp(PointerEventData e)
        {
            if (e.pointerId == _finger) _finger = NoFinger;
        }

        public void OnDrag(PointerEventData e)
        {
            if (e.pointerId != _finger) return;
            // Scaled to a 1080-point-high screen, so a drag turns the same
            // amount whatever the resolution.
            _accum += e.delta * (sensitivity * 1080f / Mathf.Max(1, Screen.height));
        }

        private void Update()
        {
            var rest = _accum == Vector2.zero;
            // A single zero is sent after motion stops so the delta control does not keep its last
            // value; then idle frames send nothing.
            if (rest && _idle) return;
            SendValueToControl(_accum);
            _idle = rest;
            _accum = Vector2.zero;
        }

        protected override void OnDisable()
        {
            _accum = Vector2.zero;
            // Clearing the finger here stops a finger lifted while disabled from blocking later
            // drags.
            _finger = NoFinger;
            _idle = true;
            base.OnDisable();
        }
    }
}
