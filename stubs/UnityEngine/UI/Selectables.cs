// Stands in for the engine: UnityEngine.UI controls (Selectable, Button, Toggle, Slider) with their events.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Controls that a press selects, with Button, Toggle and Slider acting on click or drag and
    /// raising their UnityEvents; in this stub, unlike Unity, the transition setting is never used,
    /// so no colour or state change follows a press or selection.
    /// </summary>
    public struct Navigation
    {
        public enum Mode { None = 0, Automatic = 3 }

        public Mode mode { get; set; }
    }

    /// <summary>A control that can be interactable and selected; a press selects it.</summary>
    public class Selectable : MonoBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint }

        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public Graphic targetGraphic { get; set; }
        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };

        /// <summary>Interactable, and no canvas group above turns interaction off.</summary>
        public bool IsInteractable() => interactable && CanvasGroup.Allows(gameObject, false);

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// Any pointer button selects here, while Unity's Selectable returns at once unless the
        /// left button was pressed.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        bool m_IsOn;

        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public bool isOn { get => m_IsOn; set => Set(value, true); }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (notify) onValueChanged.Invoke(value);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable()) isOn = !isOn;
        }
    }

    /// <summary>A value between min and max, left to right; a press or drag on the slide area sets it
    /// from the pointer, and the fill and handle anchors follow it.</summary>
    public class Slider : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight }

        float m_Min, m_Max = 1f, m_Value;

        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        public float minValue { get => m_Min; set { m_Min = value; Set(m_Value, true); } }
        public float maxValue { get => m_Max; set { m_Max = value; Set(m_Value, true); } }
        public float value { get => m_Value; set => Set(value, true); }

        void Set(float input, bool notify)
        {
            input = Mathf.Clamp(input, m_Min, m_Max);
            bool changed = m_Value != input;
            m_Value = input;
            float n = m_Max > m_Min ? (m_Value - m_Min) / (m_Max - m_Min) : 0f;
            if (fillRect != null) fillRect.anchorMax = new Vector2(n, 1f);
            if (handleRect != null) { handleRect.anchorMin = new Vector2(n, 0f); handleRect.anchorMax = new Vector2(n, 1f); }
            if (changed && notify) onValueChanged.Invoke(input);
        }

        /// <summary>
        /// A press here always moves the value to the pointer; Unity's Slider keeps the grab offset
        /// when the press lands on the handle, so the handle does not jump.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            OnDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            var area = (handleRect != null ? handleRect.parent : fillRect != null ? fillRect.parent : null) as RectTransform;
            if (area == null || !isActiveAndEnabled || !IsInteractable()) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(area, eventData.position, eventData.pressEventCamera, out Vector2 local);
            Rect r = area.rect;
            if (r.width > 0f) value = Mathf.Lerp(m_Min, m_Max, (local.x - r.xMin) / r.width);
        }
    }
}
