using System;
using FishOrDie.Gameplay;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FishOrDie.UI
{
    /// <summary>
    /// On-screen push-to-talk: the mic is open while one finger holds the
    /// button. A second finger is ignored; lifting the holding finger, or
    /// disabling the button, closes the mic.
    /// </summary>
    public class PushToTalkButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        const int NoFinger = int.MinValue;

        public StencilButton fx;
        public Color idleFill;
        public Color heldFill;

        public static bool Held { get; private set; }

        /// <summary>Raised when the mic opens (true) or closes (false).</summary>
        public static event Action<bool> Changed;

        private int _finger = NoFinger;

        public void OnPointerDown(PointerEventData e)
        {
            // Only the first finger opens the mic; the rest are ignored until it lifts.
            if (_finger != NoFinger) return;
            _finger = e.pointerId;
            Set(true);
        }

        public void OnPointerUp(PointerEventData e)
        {
            if (e.pointerId != _finger) return;
            _finger = NoFinger;
            Set(false);
        }

        // The mic must not stick open past a disabled button.
        void OnDisable()
        {
            // Only a button that is holding the mic closes it, so disabling an idle one raises no
            // event.
            if (_finger != NoFinger) { _finger = NoFinger; Set(false); }
        }

        void Set(bool on)
        {
            // Held is static and shared, so a repeated state raises no duplicate Changed event.
            if (Held == on) return;
            Held = on;
            if (fx != null) fx.FillColor = on ? heldFill : idleFill;
            Changed?.Invoke(on);
        }
    }
}
