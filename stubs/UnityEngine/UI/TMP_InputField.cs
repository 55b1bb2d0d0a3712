// Stands in for the engine: TMPro's text input field (text, focus, validation and events).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A one-line text field. Selecting it (unless told not to) or clicking it focuses it; keys reach it
    /// through Type while it is focused; Enter or losing the selection ends the edit.</summary>
    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, IntegerNumber }

        string m_Text = "";

        public UnityEvent<string> onValueChanged { get; set; } = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit { get; set; } = new UnityEvent<string>();
        public UnityEvent<string> onSubmit { get; set; } = new UnityEvent<string>();
        public UnityEvent<string> onSelect { get; set; } = new UnityEvent<string>();
        public UnityEvent<string> onDeselect { get; set; } = new UnityEvent<string>();

        public RectTransform textViewport { get; set; }
        public TMP_Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public TMP_FontAsset fontAsset { get; set; }
        public float pointSize { get; set; }
        public Color caretColor { get; set; }
        public bool customCaretColor { get; set; }
        public Color selectionColor { get; set; }

        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public bool readOnly { get; set; }
        public bool shouldActivateOnSelect { get; set; } = true;
        public bool isFocused { get; private set; }

        /// <summary>Setting the text shows it and sends onValueChanged when it differs.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (value == m_Text) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = value;
                if (placeholder != null) placeholder.enabled = value.Length == 0;
                onValueChanged.Invoke(value);
            }
        }

        public void ActivateInputField() => isFocused = isActiveAndEnabled;

        /// <summary>Ends the edit: the field loses focus and sends onEndEdit.</summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }

        public void OnPointerClick(PointerEventData eventData) => ActivateInputField();

        public override void OnSelect(BaseEventData eventData)
        {
            onSelect.Invoke(m_Text);
            if (shouldActivateOnSelect) ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            onDeselect.Invoke(m_Text);
        }

        /// <summary>Keyboard input to the focused field: each character is added if the content type
        /// and limit allow it, '\b' erases one, and '\n' submits (ends the edit, then sends onSubmit).</summary>
        public void Type(string keys)
        {
            foreach (char c in keys)
            {
                if (!isFocused || readOnly) return;
                if (c == '\n')
                {
                    DeactivateInputField();
                    onSubmit.Invoke(m_Text);
                }
                else if (c == '\b') { if (m_Text.Length > 0) text = m_Text.Substring(0, m_Text.Length - 1); }
                else if (Allows(c)) text = m_Text + c;
            }
        }

        bool Allows(char c)
        {
            if (characterLimit > 0 && m_Text.Length >= characterLimit) return false;
            if (contentType == ContentType.IntegerNumber) return char.IsDigit(c) || (c == '-' && m_Text.Length == 0);
            return !char.IsControl(c);
        }
    }
}
