// Stands in for the engine: the immediate-mode GUI. Nothing is drawn or clicked, so every control
// gives back the value it was handed.
namespace UnityEngine
{
    public enum FontStyle { Normal, Bold }
    public enum EventType { Repaint = 7, Layout = 8 }

    public sealed class Event
    {
        /// <summary>
        /// One shared event that is never null and always reports Layout with the mouse at the
        /// origin; Unity gives null outside OnGUI.
        /// </summary>
        public static Event current { get; } = new Event();
        public Vector2 mousePosition => Vector2.zero;
        public EventType type => EventType.Layout;
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            fontStyle = other.fontStyle;
            richText = other.richText;
            wordWrap = other.wordWrap;
            normal.textColor = other.normal.textColor;
        }

        public FontStyle fontStyle { get; set; }
        public bool richText { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    public sealed class GUISkin
    {
        public GUIStyle box { get; } = new GUIStyle();
        public GUIStyle button { get; } = new GUIStyle();
        public GUIStyle label { get; } = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition) => scrollPosition;
        public static void EndScrollView() { }
        public static void Label(string text) { }
        public static void Label(string text, GUIStyle style) { }
        public static bool Button(string text) => false;
        public static bool Button(string text, GUIStyle style) => false;
        public static bool Toggle(bool value, string text) => value;
        public static float HorizontalSlider(float value, float leftValue, float rightValue) => value;
        public static string TextField(string text) => text;
    }
}
