using FishOrDie.Core.Net;
using FishOrDie.Gameplay;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Layouts;
using UnityEngine.InputSystem.OnScreen;

namespace FishOrDie.UI
{
    /// <summary>
    /// The camera stick doubles as a strike button. Tap it for one shot;
    /// hold it to load. Uses PointerDown/Drag/Up only, never
    /// IPointerEnterHandler.
    /// </summary>
    public class OnScreenLookStick : OnScreenControl, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        [InputControl(layout = "Vector2")]
        [SerializeField] private string m_ControlPath = "<Mouse>/delta";
        protected override string controlPathInternal { get => m_ControlPath; set => m_ControlPath = value; }

        public UnityEngine.RectTransform knob;
        public float movementRange = 40f;       // knob travel, px
        public float deadZone = 0.12f;          // of the travel, reads as none
        public float pixelsPerSecond = 1600f;   // deflection 1 -> this

        // Finger speed -> extra rotation. Slow rests and small adjustments
        // keep the plain curved rate; only a sustained deflection past
        // accelAbove is boosted, climbing towards accelBoost over accelSeconds.
        public float curve = 2f;          // rate *= magnitude^curve beyond dead zone
        public float accelBoost = 2.5f;   // x extra rate only above accelAbove
        public float accelSeconds = 1.2f; // sustained flick -> full boost climbs in
        public float accelAbove = 0.75f;  // past 3/4 = a flick, under it = a rest

        // TAP vs HOLD on the strike button, decided by what happens first:
        // lift before the hold timer's up (or barely move) and it's a tap;
        // drag past tapSlop and it's a look; hold still and it's a load.
        public float tapSlop = 10f;
        public float holdAfter = 0.22f;
        private enum Press { None, Pending, Look, Hold }

        /// <summary>Receives the tap, and the press and release of a hold.</summary>
        public TouchActionButton action;

        /// <summary>
        /// int.MinValue marks no finger held; pointer ids from the event system are compared
        /// against it, so a real press never reads as free.
        /// </summary>
        private const int NoFinger = int.MinValue;
        private int _finger = NoFinger;
        private Press _press;
        private float _pressedAt;
        private Vector2 _deflection;               // -1..1 each axis, dead-zoned
        private Vector2 _origin;
        private RectTransform _rect;
        private bool _idle = true;

        // Held past accelAbove for accelSeconds climbs 0 -> 1; anything
        // under the line resets it, so only a deliberate flick is shaped.
        private float _accel;

        /// <summary>The shaped deflection — NOT a raw travel rate. Magnitude is
        /// already dead-zoned and curved, so consumers must not treat it as
        /// linear.</summary>
        public Vector2 Deflection => _deflection;

        /// <summary>Holding to load.</summary>
        public bool Holding => _press == Press.Hold;

        void Awake()
        {
            _rect = (RectTransform)transform;
            if (knob == null) knob = _rect;          // the stick IS the knob, unless given one
            _origin = knob.anchoredPosition;
        }

        public void OnPointerDown(PointerEventData e)
        {
            // Only the first finger drives the stick; later fingers are ignored until the owning
            // finger lifts.
            if (_finger != NoFinger) return;         // a second finger isn't mine
            _finger = e.pointerId;
            _press = Press.Pending;
            // Unscaled time, so the hold timer still runs when timeScale is zero.
            _pressedAt = Time.unscaledTime;
        }

        public void OnDrag(PointerEventData e)
        {
            if (e.pointerId != _finger) return;
            var offset = Offset(e);
            // Until the finger leaves tapSlop, small drags neither move the knob nor cancel a
            // pending tap or hold; once looking, every drag counts.
            if (_press != Press.Look && offset.magnitude < tapSlop)         // a jittery tap stays a tap
            {
                if (_press == Press.Hold) Move(Vector2.zero);               // back near centre: rest
                return;
            }
            // A Hold press stays a Hold while dragging, so loading and aiming can happen together.
            if (_press == Press.Pending) _press = Press.Look;               // moved: looking, not loading
            Move(offset);
        }

        public void OnPointerUp(PointerEventData e)
        {
            if (e.pointerId != _finger) return;
            _finger = NoFinger;
            // A press that lifts while still Pending never reached holdAfter and never moved past
            // tapSlop, so it fires one tap; a Look lift fires nothing.
            if (_press == Press.Pending && action != null) action.Tap();     // quick touch: one shot
            else if (_press == Press.Hold && action != null) action.Release();
            _press = Press.None;
            _deflection = Vector2.zero;
            // Deflection is zeroed here, and Update sends one last value before going idle.
            knob.anchoredPosition = _origin;
        }

        Vector2 Offset(PointerEventData e)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                _rect, e.position, e.pressEventCamera, out var local);
            // Measured from the rect's centre, not the pivot, so the stick reads zero at its
            // visual middle whatever the pivot.
            return local - _rect.rect.center + (knob == _rect ? knob.anchoredPosition - _origin : Vector2.zero);
        }

        void Move(Vector2 offset)
        {
            offset = Vector2.ClampMagnitude(offset, movementRange);
            knob.anchoredPosition = _origin + offset;
            // Divided after clamping, so n has magnitude at most 1.
            var n = offset / movementRange;     // the raw finger, pre dead zone and curve
            var m = n.magnitude;
            // Inside the dead zone reads as zero; beyond it the travel is
            // rescaled to 0..1 and raised to the curve.
            _deflection = m <= deadZone
                ? Vector2.zero
                : n.normalized * Mathf.Pow((m - deadZone) / (1f - deadZone), curve);
        }

        void Update()
        {
            // The hold promotion lives here rather than in the pointer handlers because a still
            // finger raises no events.
            if (_press == Press.Pending && Time.unscaledTime - _pressedAt >= holdAfter)
            {
                _press = Press.Hold;
                action?.Press();
            }

            var held = _deflection != Vector2.zero;
            // _idle lets exactly one zero frame through after release, so the control returns to
            // rest instead of holding its last delta.
            if (!held && _idle) return;                      // nothing to send once at rest
            var deflection = _deflection;
            var flicking = deflection.magnitude >= accelAbove;
            // Dropping below accelAbove resets the boost at once; holding past it climbs to 1 over
            // accelSeconds.
            _accel = flicking ? Mathf.MoveTowards(_accel, 1f, Time.unscaledDeltaTime / accelSeconds) : 0f;
            // Squared, so the boost starts gently: at _accel 0.5 with accelBoost 2.5 the rate is
            // Lerp(1, 2.5, 0.25) = 1.375 times.
            var shaped = deflection * Mathf.Lerp(1f, accelBoost, _accel * _accel);
            _idle = !held;

            // Scaled by frame time so the emitted delta behaves like mouse pixels: deflection 1 at
            // 1600 px/s over 0.016 s sends about 25.6 px.
            SendValueToControl(shaped * (pixelsPerSecond * Time.unscaledDeltaTime));
        }

        protected override void OnDisable()          // a disabled stick must not keep firing
        {
            // A hold cut short by disabling still sends Release, so the charge is never left
            // pressed.
            if (_press == Press.Hold && action != null) action.Release();
            _finger = NoFinger;
            _press = Press.None;
            _deflection = Vector2.zero;
            _accel = 0f;
            _idle = true;
            if (knob != null) knob.anchoredPosition = _origin;
            base.OnDisable();
        }
    }
}
