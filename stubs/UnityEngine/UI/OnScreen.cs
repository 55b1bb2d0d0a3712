// Stands in for the engine: on-screen controls that feed a device control, as a real device would.
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.Layouts;

namespace UnityEngine.InputSystem.OnScreen
{
    /// <summary>A widget that writes its value into the device control its path names (for example
    /// "&lt;Gamepad&gt;/leftStick"), so actions bound to that control see it; with no gamepad plugged
    /// in it adds one, as the engine adds an on-screen device. Disabling it puts the control back to rest.</summary>
    public abstract class OnScreenControl : MonoBehaviour
    {
        InputControl m_Control;

        public string controlPath { get => controlPathInternal; set => controlPathInternal = value; }
        protected abstract string controlPathInternal { get; set; }

        protected void SendValueToControl<TValue>(TValue value) where TValue : struct
        {
            m_Control = InputSystem.FindControl(controlPath);
            if (m_Control == null && controlPath.StartsWith("<Gamepad>"))
            {
                InputSystem.AddDevice<Gamepad>();
                m_Control = InputSystem.FindControl(controlPath);
            }
            m_Control?.WriteValue(value);
        }

        protected virtual void OnDisable()
        {
            m_Control?.WriteDefault();
            m_Control = null;
        }
    }

    public class OnScreenButton : OnScreenControl, IPointerDownHandler, IPointerUpHandler
    {
        [InputControl(layout = "Button")]
        string m_ControlPath;

        protected override string controlPathInternal { get => m_ControlPath; set => m_ControlPath = value; }

        public void OnPointerDown(PointerEventData eventData) => SendValueToControl(1f);
        public void OnPointerUp(PointerEventData eventData) => SendValueToControl(0f);
    }

    /// <summary>A knob dragged within movementRange of where the press began; it sends the offset over
    /// the range (a Vector2 up to length 1) and springs back on release.</summary>
    public class OnScreenStick : OnScreenControl, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        public enum Behaviour { RelativePositionWithStaticOrigin }

        [InputControl(layout = "Vector2")]
        string m_ControlPath;
        Vector2 m_Rest, m_Origin;

        protected override string controlPathInternal { get => m_ControlPath; set => m_ControlPath = value; }
        public float movementRange { get; set; } = 50f;
        public Behaviour behaviour { get; set; }

        RectTransform Knob => (RectTransform)transform;

        public void OnPointerDown(PointerEventData eventData)
        {
            m_Rest = Knob.anchoredPosition;
            m_Origin = Local(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 offset = Vector2.ClampMagnitude(Local(eventData) - m_Origin, movementRange);
            Knob.anchoredPosition = m_Rest + offset;
            SendValueToControl(offset / movementRange);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Knob.anchoredPosition = m_Rest;
            SendValueToControl(Vector2.zero);
        }

        Vector2 Local(PointerEventData e)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)Knob.parent, e.position, e.pressEventCamera, out Vector2 local);
            return local;
        }
    }
}
