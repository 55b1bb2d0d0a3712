using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace FishOrDie.Gameplay
{
    /// <summary>Columns of Controls.Names.</summary>
    public enum ControlScheme { KeyboardMouse, Gamepad, Touch }

    /// <summary>Rows of Controls.Names.</summary>
    public enum Control { Interact }

    // Control scheme and the names of the controls per scheme.
    public static class Controls
    {
        // Which device the player is using right now — read fresh every call, so the prompts
        // and visuals switch the moment the player picks up a different one.
        public static ControlScheme Scheme
        {
            get
            {
                // Touch is checked first and Windows Store builds second, so neither falls through
                // to the last-used-device comparison below.
                if (TouchInput.Active) return ControlScheme.Touch;
                if (IsXbox) return ControlScheme.Gamepad;
                var pad = Gamepad.current;
                if (pad == null) return ControlScheme.KeyboardMouse;
                // A missing keyboard or mouse counts as time 0, so any pad input at all wins over
                // it.
                double kb = Keyboard.current?.lastUpdateTime ?? 0;
                double ms = Mouse.current?.lastUpdateTime ?? 0;
                // Ties go to keyboard and mouse; the pad has to be strictly more recent.
                return pad.lastUpdateTime > Math.Max(kb, ms) ? ControlScheme.Gamepad : ControlScheme.KeyboardMouse;
            }
        }

        // Windows Store builds count as Xbox and always show gamepad prompts.
        public static bool IsXbox => Application.platform == RuntimePlatform.WSAPlayerX64 ||
            Application.platform == RuntimePlatform.WSAPlayerX86 ||
            Application.platform == RuntimePlatform.WSAPlayerARM;

        /// <summary>
        /// Rows follow the Control enum order and columns the ControlScheme order; both must stay
        /// in step with the Names table.
        /// </summary>
        public static string Name(Control c) => Names[(int)c, (int)Scheme];

        // "E" on the keyboard, "A" on the gamepad, nothing on touch.
        public static string Prompt(Control c, string what)
        {
            var s = Scheme;
            // Touch shows the action alone because its name column describes a gesture rather than
            // a key.
            return s == ControlScheme.Touch ? what : $"[{Names[(int)c, (int)s]}]  {what}";
        }

        public static string Hold(Control c) =>
            Scheme == ControlScheme.Touch ? Name(c) : $"hold {Name(c)}";

        /// <summary>
        /// One row per Control, three columns: keyboard/mouse, gamepad, touch. A row added out of
        /// order shifts every later prompt.
        /// </summary>
        static readonly string[,] Names =
        {
            { "E",     "A",    "" },
            { "click", "RT",   "tap" },
            { "Space", "X",    "tap the move stick" },
            { "Shift", "LS",   "push the stick to the rim" },
            { "scroll","Y",    "tap a slot" },
            { "R",     "RB",   "✕" },
            { "Esc",   "Menu", "pause" },
            { "Esc",   "B",    "back" },
        };
    }

    // The player's settings. Persistent and device-wide — one player per game install.
    public static class GameSettings
    {
        const string LeftKey = "fod.lefthanded";
        const string InvertKey = "fod.invertlook";
        const string HapticsKey = "fod.haptics";

        /// <summary>
        /// Loaded lazily on first access, so no setting reads PlayerPrefs before the first getter
        /// or setter runs.
        /// </summary>
        static bool _loaded, _left, _invert;

        // Left-handed mode. Off by default.
        public static bool LeftHanded
        {
            get { Load(); return _left; }
            // Load runs before the write so Save doesn't overwrite the other two stored values
            // with their unread defaults.
            set { Load(); _left = value; Save(); }
        }
        // Moving the mouse up looks down, and vice versa.
        public static bool InvertLook
        {
            get { Load(); return _invert; }
            set { Load(); _invert = value; Save(); }
        }
        // On by default.
        static bool _haptics = true;
        public static bool Haptics
        {
            get { Load(); return _haptics; }
            set { Load(); _haptics = value; Save(); }
        }

        /// <summary>
        /// Haptics defaults to 1 when the key is absent, the other two to 0.
        /// </summary>
        static void Load()
        {
            if (_loaded) return;
            _loaded = true;
            _left = PlayerPrefs.GetInt(LeftKey, 0) == 1;
            _invert = PlayerPrefs.GetInt(InvertKey, 0) == 1;
            _haptics = PlayerPrefs.GetInt(HapticsKey, 1) == 1;
        }

        static void Save()
        {
            PlayerPrefs.SetInt(LeftKey, _left ? 1 : 0);
            PlayerPrefs.SetInt(InvertKey, _invert ? 1 : 0);
            PlayerPrefs.SetInt(HapticsKey, _haptics ? 1 : 0);
            // Every setter writes all three keys and flushes to disk, so toggling one setting
            // costs a full save.
            PlayerPrefs.Save();
        }

        // A gamepad's rumble only — keyboard and touch have no equivalent. Quantised so the
        // per-frame callers don't keep resending the same speed to the pad.
        static float _rumbleLow, _rumbleHigh;

        public static void Rumble(float low, float high)
        {
            // With haptics off, the zero request still goes through the cache, so a pad already
            // rumbling is stopped.
            if (!Haptics) low = high = 0f;
            // Steps of 0.02: a request of 0.337 becomes 0.34, so 0.335 and 0.344 land on the same
            // speed and send nothing new.
            low = Mathf.Round(Mathf.Clamp01(low) * 50f) / 50f;
            high = Mathf.Round(Mathf.Clamp01(high) * 50f) / 50f;
            // The cache only reflects what was last sent; a pad swapped in keeps its own speed
            // until the next change.
            if (low == _rumbleLow && high == _rumbleHigh) return;
            _rumbleLow = low;
            _rumbleHigh = high;
            Gamepad.current?.SetMotorSpeeds(low, high);
        }

        public static void Buzz()
        {
        }
    }
}
