// Stands in for the engine: canvases, canvas groups, sprites and fonts (values only; nothing is drawn).
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }

        /// <summary>The outermost canvas above (or at) this one.</summary>
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c) root = c;
                return root;
            }
        }
    }

    /// <summary>Fades and gates a subtree: Selectables below a non-interactable group are not
    /// interactable, and a group that doesn't block raycasts lets pointer hits through.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;

        /// <summary>False if an enabled group on the object or above it turns the flag off.</summary>
        internal static bool Allows(GameObject go, bool raycast)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.enabled && !(raycast ? g.blocksRaycasts : g.interactable))
                    return false;
            return true;
        }
    }

    public enum SpriteMeshType { FullRect, Tight }

    /// <summary>A part of a texture to draw; nothing is drawn, so it keeps only its name.</summary>
    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f,
            uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default)
            => new Sprite();
    }

    /// <summary>A font file. None ships, so one is never loaded.</summary>
    public sealed class Font : Object { }
}
