// Stands in for the engine: UI rectangles (anchors, pivot, rect maths) with no layout pass.
namespace UnityEngine
{
    /// <summary>A Transform placed by anchors in its parent's rect. The local position follows the
    /// anchored position; the root canvas spans the screen.</summary>
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(.5f, .5f), m_AnchorMax = new Vector2(.5f, .5f);
        Vector2 m_Pivot = new Vector2(.5f, .5f), m_Anchored, m_SizeDelta = new Vector2(100f, 100f);

        RectTransform() { }

        public Vector2 anchorMin { get => m_AnchorMin; set { m_AnchorMin = value; Place(); } }
        public Vector2 anchorMax { get => m_AnchorMax; set { m_AnchorMax = value; Place(); } }
        public Vector2 pivot { get => m_Pivot; set { m_Pivot = value; Place(); } }
        public Vector2 anchoredPosition { get => m_Anchored; set { m_Anchored = value; Place(); } }
        public Vector2 sizeDelta { get => m_SizeDelta; set { m_SizeDelta = value; Place(); } }

        /// <summary>Lower-left corner relative to the lower-left anchor.</summary>
        public Vector2 offsetMin
        {
            get => m_Anchored - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                Vector2 d = value - offsetMin;
                m_SizeDelta -= d;
                m_Anchored += Vector2.Scale(d, Vector2.one - m_Pivot);
                Place();
            }
        }

        /// <summary>Upper-right corner relative to the upper-right anchor.</summary>
        public Vector2 offsetMax
        {
            get => m_Anchored + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                Vector2 d = value - offsetMax;
                m_SizeDelta += d;
                m_Anchored += Vector2.Scale(d, m_Pivot);
                Place();
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = parent is RectTransform p ? Vector2.Scale(p.rect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta
                    : GetComponent<Canvas>() is Canvas c && c.renderMode != RenderMode.WorldSpace ? new Vector2(Screen.width, Screen.height)
                    : m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Moves the local position to the anchored position in the parent's rect.</summary>
        void Place()
        {
            if (!(parent is RectTransform p)) return;
            Rect r = p.rect;
            Vector2 at = r.min + Vector2.Scale(r.size, m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot)) + m_Anchored;
            localPosition = new Vector3(at.x, at.y, localPosition.z);
        }

        /// <summary>Places this rect and its ancestors, for rects whose parent changed size since; a
        /// screen canvas sits on the middle of the screen.</summary>
        internal void Sync()
        {
            if (parent is RectTransform p) { p.Sync(); Place(); }
            else if (GetComponent<Canvas>() is Canvas c && c.renderMode != RenderMode.WorldSpace)
                position = new Vector3(Screen.width * .5f, Screen.height * .5f, 0f);
        }

        /// <summary>Corners in world space, clockwise from bottom-left.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Sync();
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>A screen point in the rect's local space. Only overlay canvases are pressed, and
        /// their world space is screen space, so the camera is not needed.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            rect.Sync();
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    public class RectOffset
    {
        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left; this.right = right; this.top = top; this.bottom = bottom;
        }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }

    public enum TextAnchor
    {
        UpperLeft, UpperRight = 2,
        MiddleLeft, MiddleCenter, MiddleRight
    }
}
