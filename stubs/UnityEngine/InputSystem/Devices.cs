// Stands in for the engine's input system: devices and controls whose state the host or a test writes.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>One control of a device. A written value takes effect at the start of the next frame,
    /// as device events do.</summary>
    public abstract class InputControl
    {
        internal int m_ChangedFrame = -1;

        public string name { get; internal set; }
        public InputDevice device { get; internal set; }

        /// <summary>Sets the value the device reports from the next frame on.</summary>
        public abstract void WriteValue<TValue>(TValue value) where TValue : struct;

        /// <summary>Puts the control back at rest from the next frame on.</summary>
        public abstract void WriteDefault();

        internal abstract float Magnitude { get; }
        internal abstract void Update();
    }

    public class InputControl<TValue> : InputControl where TValue : struct
    {
        TValue m_Value, m_Next;
        bool m_Pending;
        internal bool m_ResetsEachFrame;

        public TValue ReadValue() => m_Value;

        public override void WriteValue<T>(T value)
        {
            m_Next = value is TValue v ? v : (TValue)Convert.ChangeType(value, typeof(TValue));
            m_Pending = true;
        }

        public override void WriteDefault() => WriteValue(default(TValue));

        internal override float Magnitude => m_Value is Vector2 v ? v.magnitude : m_Value is float f ? Math.Abs(f) : 0f;

        internal override void Update()
        {
            TValue next = m_Pending ? m_Next : m_ResetsEachFrame ? default : m_Value;
            m_Pending = false;
            if (EqualityComparer<TValue>.Default.Equals(next, m_Value)) return;
            m_Value = next;
            m_ChangedFrame = Time.frameCount;
            device.lastUpdateTime = Time.realtimeSinceStartup;
        }
    }

    public sealed class ButtonControl : InputControl<float>
    {
        public bool isPressed => ReadValue() >= 0.5f;
        /// <summary>
        /// Any change this frame counts while the value is at or above 0.5, so a move from 0.6 to
        /// 0.8 reads as a new press; Unity needs the value to cross the press point.
        /// </summary>
        public bool wasPressedThisFrame => isPressed && m_ChangedFrame == Time.frameCount;
    }

    public sealed class Vector2Control : InputControl<Vector2> { }

    /// <summary>A device; its controls are made on first use by name (as in a binding path).</summary>
    public abstract class InputDevice
    {
        readonly Dictionary<string, InputControl> m_Controls = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);

        public double lastUpdateTime { get; internal set; }

        internal IEnumerable<InputControl> Controls => m_Controls.Values;

        internal InputControl Control(string controlName)
        {
            if (m_Controls.TryGetValue(controlName, out InputControl c)) return c;
            // Any name gives a control, made on first request, so a path naming a control the
            // device lacks still resolves, where Unity gives null. Names ending in Stick, and
            // delta, scroll and position, become vectors; all others become buttons.
            bool vector = controlName.EndsWith("Stick", StringComparison.OrdinalIgnoreCase) || controlName == "delta" || controlName == "scroll" || controlName == "position";
            c = vector ? new Vector2Control { m_ResetsEachFrame = controlName == "delta" || controlName == "scroll" } : new ButtonControl();
            c.name = controlName;
            c.device = this;
            return m_Controls[controlName] = c;
        }

        protected ButtonControl Button(string controlName) => (ButtonControl)Control(controlName);
        protected Vector2Control Vector(string controlName) => (Vector2Control)Control(controlName);
    }

    public sealed class Keyboard : InputDevice
    {
        /// <summary>A desktop player has a keyboard and a mouse from the start.</summary>
        public static Keyboard current { get; } = InputSystem.AddDevice<Keyboard>();

        public ButtonControl aKey => Button("a");
        public ButtonControl cKey => Button("c");
        public ButtonControl dKey => Button("d");
        public ButtonControl eKey => Button("e");
        public ButtonControl qKey => Button("q");
        public ButtonControl sKey => Button("s");
        public ButtonControl wKey => Button("w");
        public ButtonControl leftShiftKey => Button("leftShift");
        public ButtonControl escapeKey => Button("escape");
        public ButtonControl backquoteKey => Button("backquote");
        public ButtonControl leftArrowKey => Button("leftArrow");
        public ButtonControl rightArrowKey => Button("rightArrow");
        public ButtonControl f7Key => Button("f7");
        public ButtonControl f12Key => Button("f12");
    }

    public sealed class Mouse : InputDevice
    {
        public static Mouse current { get; } = InputSystem.AddDevice<Mouse>();

        public Vector2Control delta => Vector("delta");
        public ButtonControl leftButton => Button("leftButton");
        public ButtonControl rightButton => Button("rightButton");
        public ButtonControl middleButton => Button("middleButton");
        public Vector2Control scroll => Vector("scroll");
    }

    public sealed class Gamepad : InputDevice
    {
        public static Gamepad current { get; internal set; }

        public ButtonControl buttonSouth => Button("buttonSouth");
        public ButtonControl buttonEast => Button("buttonEast");
        public ButtonControl startButton => Button("start");

        /// <summary>Rumble is not felt.</summary>
        public void SetMotorSpeeds(float lowFrequency, float highFrequency) { }
    }
}
