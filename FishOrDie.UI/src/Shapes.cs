using System.Collections.Generic;
using UnityEngine;

namespace FishOrDie.UI
{
    /// <summary>
    /// Procedural sprites for the new look: a rounded rectangle with
    /// antialiased edges, so one texture serves every card radius and stays
    /// crisp at any size. 9-sliced around the exact corner.
    /// </summary>
    public static class Shapes
    {
        static readonly Dictionary<(int, int), Sprite> _cache = new Dictionary<(int, int), Sprite>();
        const int K = 4; // render scale per unit, for crisp corners on retina

        public static Sprite Fill(float radius) => Get(radius, 0f);
        public static Sprite Ring(float radius, float width) => Get(radius, width);

        static Sprite Get(float radius, float width)
        {
            // Radius and width are keyed in texture pixels at K per unit, so radii within a
            // quarter unit share one sprite; a radius rounds up to at least 1 pixel.
            int r = Mathf.Max(1, Mathf.RoundToInt(radius * K));
            int w = Mathf.RoundToInt(width * K);
            // A cached sprite whose texture Unity has destroyed compares equal to null and is
            // rebuilt.
            if (_cache.TryGetValue((r, w), out var cached) && cached != null) return cached;

            int pad = 2;
            // Two pixels of padding on each side keep the antialiased edge inside the texture;
            // radius 8 gives r=32 and a 68-pixel square.
            int size = 2 * r + 2 * pad;
            var tex = new Texture2D(size, size, TextureFormat.RGBA32, false)
            {
                wrapMode = TextureWrapMode.Clamp, filterMode = FilterMode.Bilinear, name = $"rrect_{r}_{w}"
            };
            var px = new Color32[size * size];
            float c = size * 0.5f;
            for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
            {
                // Signed distance to the inset rounded rect.
                float dx = Mathf.Abs(x + 0.5f - c) - (c - r);
                float dy = Mathf.Abs(y + 0.5f - c) - (c - r);
                // Negative inside, positive outside; alpha ramps over one pixel centred on the
                // edge.
                float outside = new Vector2(Mathf.Max(dx, 0), Mathf.Max(dy, 0)).magnitude + Mathf.Min(Mathf.Max(dx, dy), 0) - r;
                float a = Mathf.Clamp01(0.5f - outside);
                // For a ring, also fade out pixels more than w inside the edge, leaving a band of
                // width w.
                if (w > 0) a *= Mathf.Clamp01(0.5f + outside + w);
                px[y * size + x] = new Color32(255, 255, 255, (byte)Mathf.RoundToInt(a * 255));
            }
            tex.SetPixels32(px);
            // Makes the texture no longer readable, freeing the CPU copy.
            tex.Apply(false, true);

            int inner = r + pad;
            // Pixels per unit of K*100 cancels the render scale, so the sprite keeps the requested
            // radius in UI units; the border at r+pad makes the centre stretch while corners stay
            // exact.
            var sprite = Sprite.Create(tex, new Rect(0, 0, size, size), new Vector2(.5f, .5f), K * 100f, 0,
                SpriteMeshType.FullRect, new Vector4(inner, inner, inner, inner));
            sprite.name = tex.name;
            _cache[(r, w)] = sprite;
            return sprite;
        }

        static readonly Dictionary<string, Sprite> _icons = new Dictionary<string, Sprite>();
        /// <summary>Flat white PNG from Resources/UI/Icons, tinted by the Image.</summary>
        public static Sprite Icon(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Missing icons are never cached, so each request for one reloads and warns again.
            if (_icons.TryGetValue(name, out var s) && s != null) return s;
            var tex = Resources.Load<Texture2D>("UI/Icons/" + name);
            if (tex == null) { Debug.LogWarning($"[UI] icon '{name}' is not in Resources/UI/Icons"); return null; }
            s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f), 100f);
            s.name = name;
            _icons[name] = s;
            return s;
        }
    }
}
