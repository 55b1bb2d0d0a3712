// Stands in for the engine's input system: action maps read from an actions file, bound to device controls.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        static readonly List<InputDevice> s_Devices = new List<InputDevice>();
        internal static readonly List<InputActionMap> s_EnabledMaps = new List<InputActionMap>();

        /// <summary>The project-wide actions (the host sets them from the project's actions file).</summary>
        public static InputActionAsset actions { get; set; }

        /// <summary>Plugs in a device; it becomes the current one of its kind.</summary>
        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var d = new T();
            s_Devices.Add(d);
            if (d is Gamepad g) Gamepad.current = g;
            return d;
        }

        /// <summary>The control a path such as "&lt;Gamepad&gt;/leftStick" names on the current devices.</summary>
        public static InputControl FindControl(string path)
        {
            // Only the Keyboard, Mouse, Pointer and Gamepad layouts resolve, each to its current
            // device; Unity searches every added device, and paths that start with a wildcard give
            // null here.
            if (string.IsNullOrEmpty(path) || path[0] != '<') return null;
            int close = path.IndexOf('>');
            int slash = path.IndexOf('/', close);
            if (close < 0 || slash < 0) return null;
            string layout = path.Substring(1, close - 1);
            InputDevice d = layout == "Keyboard" ? Keyboard.current
                : layout == "Mouse" || layout == "Pointer" ? Mouse.current
                : layout == "Gamepad" ? (InputDevice)Gamepad.current : null;
            return d?.Control(path.Substring(slash + 1));
        }

        /// <summary>Applies what the devices reported since the last frame, then moves the actions on.</summary>
        internal static void Update()
        {
            foreach (InputDevice d in s_Devices.ToArray())
                foreach (InputControl c in new List<InputControl>(d.Controls)) c.Update();
            foreach (InputActionMap m in s_EnabledMaps.ToArray())
                foreach (InputAction a in m.m_Actions) a.Update();
        }
    }

    public sealed class InputBinding
    {
        internal string m_Path, m_Override, m_Groups, m_Name;
        internal bool m_Composite, m_Part;

        internal string EffectivePath => m_Override ?? m_Path;
    }

    public sealed class InputAction
    {
        internal readonly List<InputBinding> m_Bindings = new List<InputBinding>();
        internal InputActionMap m_Map;
        object m_Value;
        bool m_Pressed;
        int m_PressFrame = -1, m_ReleaseFrame = -1;

        public string name { get; internal set; }
        public InputControl activeControl { get; private set; }
        public bool enabled => m_Map != null && m_Map.enabled;

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (!enabled || m_Value == null) return default;
            if (m_Value is TValue v) return v;
            // A vector read as a float gives its magnitude, and any other mismatched type gives
            // default; Unity throws for a type that does not match the bound control's value type.
            if (typeof(TValue) == typeof(float) && m_Value is Vector2 vec) return (TValue)(object)vec.magnitude;
            return default;
        }

        public bool IsPressed() => enabled && m_Pressed;
        public bool WasPressedThisFrame() => enabled && m_PressFrame == Time.frameCount;
        public bool WasReleasedThisFrame() => enabled && m_ReleaseFrame == Time.frameCount;

        /// <summary>Points the bindings that match <paramref name="path"/> (and <paramref name="group"/>) at <paramref name="newPath"/>.</summary>
        public void ApplyBindingOverride(string newPath, string group = null, string path = null)
        {
            foreach (InputBinding b in m_Bindings)
                if ((path == null || b.m_Path == path) && (group == null || Array.IndexOf((b.m_Groups ?? "").Split(';'), group) >= 0))
                    b.m_Override = newPath;
        }

        public void RemoveAllBindingOverrides()
        {
            foreach (InputBinding b in m_Bindings) b.m_Override = null;
        }

        /// <summary>Takes the value of the most actuated binding; a 2D vector or 1D axis composite combines its parts.</summary>
        internal void Update()
        {
            float best = -1f;
            object value = null;
            InputControl active = null;
            for (int i = 0; i < m_Bindings.Count; i++)
            {
                InputBinding b = m_Bindings[i];
                if (b.m_Part) continue;
                object v;
                InputControl source;
                if (b.m_Composite) v = Composite(b, i, out source);
                else
                {
                    source = InputSystem.FindControl(b.EffectivePath);
                    v = source is InputControl<Vector2> vc ? vc.ReadValue() : source is InputControl<float> fc ? (object)fc.ReadValue() : null;
                }
                if (v == null) continue;
                float mag = v is Vector2 vv ? vv.magnitude : Math.Abs((float)v);
                if (mag > best) { best = mag; value = v; active = mag > 0f ? source : null; }
            }
            m_Value = value;
            activeControl = active;
            // Every action resolves like a value action by the largest magnitude and counts as
            // pressed from 0.5, Unity's default press point, because action types and interactions
            // are not read.
            bool pressed = best >= 0.5f;
            if (pressed && !m_Pressed) m_PressFrame = Time.frameCount;
            if (!pressed && m_Pressed) m_ReleaseFrame = Time.frameCount;
            m_Pressed = pressed;
        }

        object Composite(InputBinding head, int index, out InputControl source)
        {
            source = null;
            float up = 0f, down = 0f, left = 0f, right = 0f, neg = 0f, pos = 0f;
            for (int j = index + 1; j < m_Bindings.Count && m_Bindings[j].m_Part; j++)
            {
                if (!(InputSystem.FindControl(m_Bindings[j].EffectivePath) is ButtonControl c)) continue;
                float v = c.ReadValue();
                if (v > 0f && source == null) source = c;
                switch (m_Bindings[j].m_Name)
                {
                    case "up": up = Math.Max(up, v); break;
                    case "down": down = Math.Max(down, v); break;
                    case "left": left = Math.Max(left, v); break;
                    case "right": right = Math.Max(right, v); break;
                    case "negative": neg = Math.Max(neg, v); break;
                    case "positive": pos = Math.Max(pos, v); break;
                }
            }
            // Every composite other than 1DAxis, button-with-modifier ones included, is read as a
            // 2D vector here; Unity evaluates each composite type by its own rule.
            if (head.m_Path == "1DAxis") return pos - neg;
            return new Vector2(right - left, up - down).normalized * Math.Min(1f, new Vector2(right - left, up - down).magnitude);
        }

        internal void Reset()
        {
            m_Value = null;
            activeControl = null;
            if (m_Pressed) m_ReleaseFrame = Time.frameCount;
            m_Pressed = false;
        }
    }

    public sealed class InputActionMap
    {
        internal readonly List<InputAction> m_Actions = new List<InputAction>();

        public string name { get; internal set; }
        public bool enabled { get; private set; }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            // Matches on the name only, ignoring case; Unity also accepts an action's id.
            foreach (InputAction a in m_Actions)
                if (string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase)) return a;
            if (throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'");
            return null;
        }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            InputSystem.s_EnabledMaps.Add(this);
        }

        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            InputSystem.s_EnabledMaps.Remove(this);
            foreach (InputAction a in m_Actions) a.Reset();
        }
    }

    public sealed class InputActionAsset : ScriptableObject
    {
        readonly List<InputActionMap> m_Maps = new List<InputActionMap>();

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (InputActionMap m in m_Maps)
                if (string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase)) return m;
            if (throwIfNotFound) throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{name}'");
            return null;
        }

        /// <summary>Reads an actions file: its maps, their actions and bindings (composites with their parts).</summary>
        public static InputActionAsset FromJson(string json)
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            JsonElement root = doc.RootElement;
            // Only names, paths, groups and composite flags are read; ids, action types,
            // interactions, processors and control schemes are ignored.
            var asset = new InputActionAsset { name = Str(root, "name") };
            foreach (JsonElement m in root.GetProperty("maps").EnumerateArray())
            {
                var map = new InputActionMap { name = Str(m, "name") };
                foreach (JsonElement a in m.GetProperty("actions").EnumerateArray())
                    map.m_Actions.Add(new InputAction { name = Str(a, "name"), m_Map = map });
                foreach (JsonElement b in m.GetProperty("bindings").EnumerateArray())
                    map.FindAction(Str(b, "action"))?.m_Bindings.Add(new InputBinding
                    {
                        m_Path = Str(b, "path"), m_Groups = Str(b, "groups"), m_Name = Str(b, "name"),
                        m_Composite = Flag(b, "isComposite"), m_Part = Flag(b, "isPartOfComposite"),
                    });
                asset.m_Maps.Add(map);
            }
            return asset;
        }

        static string Str(JsonElement e, string p) => e.TryGetProperty(p, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
        static bool Flag(JsonElement e, string p) => e.TryGetProperty(p, out JsonElement v) && v.ValueKind == JsonValueKind.True;
    }
}
