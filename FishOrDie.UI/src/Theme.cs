/*
 * Holds the game's drawing constants: light and dark colour sets, surface tints, radii, border
 * widths, motion durations and letter-tracking. It also supplies two easing curves built on a
 * cubic Bézier timing solver and a font loader. The loader creates each font asset on first use
 * and caches it by file name.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.TextCore.LowLevel;

namespace FishOrDie.UI
{
    /// <summary>
    /// Every design token the game draws with: colours, radii, borders, motion, letter-tracking and type.
    /// </summary>
    public static class Theme
    {
        /// <summary>
        /// Unpacks a 0xRRGGBB value: bits 16–23 become red, 8–15 green and 0–7 blue, each divided
        /// by 255. Alpha is passed in separately, and any top byte is ignored. Hex(0x102030) gives
        /// red 16/255, green 32/255, blue 48/255.
        /// </summary>
        internal static Color Hex(uint rgb, float a = 1f)
        {
            return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, a);
        }

        /// <summary>Light set, the default.</summary>
        public static readonly Color Ink = Hex(0x16262A);
        public static readonly Color Ink2 = Hex(0x54655F);
        public static readonly Color Paper = Hex(0xFBF1DA);
        public static readonly Color Water = Hex(0x0098B3);
        public static readonly Color Buoy = Hex(0xF0501E);
        public static readonly Color Rope = Hex(0xDDA02A);

        /// <summary>Dark set.</summary>
        public static readonly Color InkD = Hex(0xEDE6D2);
        /// <summary>
        /// The dark set mirrors the light names with a D suffix.
        /// </summary>
        public static readonly Color Ink2D = Hex(0xA9B6AC);
        public static readonly Color PaperD = Hex(0x0D1E20);
        public static readonly Color WaterD = Hex(0x35D6EF);
        public static readonly Color BuoyD = Hex(0xFF7A4A);
        public static readonly Color RopeD = Hex(0xF0C158);

        // Surfaces and overlays.
        public static readonly Color SurfaceCard = Color.white;
        public static readonly Color SurfaceSunk = Hex(0xF3E6C9, 1f);
        /// <summary>
        /// Reuses Ink's colour at reduced alpha, so lines and overlays tint rather than cover what
        /// is beneath.
        /// </summary>
        public static readonly Color Hairline = Hex(0x16262A, 0.14f);
        public static readonly Color Scrim = Hex(0x16262A, 0.55f);
        public static readonly Color HudPlate = Hex(0x0D1E20, 0.82f);
        public static readonly Color FloatShadow = Hex(0x16262A, 0.18f);
        /// <summary>Name-tag hat dot for a skin without a hat colour (0xRRGGBB, rope).</summary>
        public const uint HatDefault = 0xDDA02A;

        public const float RadiusXs = 4f;
        public const float RadiusS = 8f;
        public const float RadiusM = 12f;
        public const float RadiusL = 20f;

        public const float Border = 2f;
        public const float BorderHeavy = 3f;

        // Motion durations, in seconds.
        public const float DurFast = 0.12f;
        /// <summary>
        /// The toast fade and the toggle knob slide both run over this duration.
        /// </summary>
        public const float DurBase = 0.2f;
        public const float DurSlow = 0.36f;

        public static float EaseOut(float t)
        {
            // Control points (0.2, 0.8) and (0.3, 1) make the curve rise fast and then flatten.
            return Bezier(t, 0.2f, 0.8f, 0.3f, 1f);
        }

        public static float EaseSnap(float t)
        {
            // A y control point of 1.56 lets the output pass 1 before settling back, which gives
            // the toggle knob its slight overshoot.
            return Bezier(t, 0.34f, 1.56f, 0.64f, 1f);
        }

        /// <summary>
        /// Treats t as the curve's x. Newton's method, starting at u = t, finds the parameter u
        /// where x(u) = t in at most six steps, and the result is y(u).
        /// </summary>
        static float Bezier(float t, float x1, float y1, float x2, float y2)
        {
            // Clamping maps input past the ends to the endpoints. ToastView's ratio passes 1 after
            // 0.2 s, and this clamp holds it at 1.
            t = Mathf.Clamp01(t);
            var u = t;
            for (var i = 0; i < 6; i++)
            {
                var f = Cubic(u, x1, x2) - t;
                // The derivative of x(u). When it is near zero, a Newton step would blow up, so
                // the loop stops with the current u.
                var d = 3f * (1f - u) * (1f - u) * x1 + 6f * (1f - u) * u * (x2 - x1) + 3f * u * u * (1f - x2);
                if (Mathf.Abs(d) < 1e-5f)
                {
                    break;
                }

                // u is clamped so a wild step cannot leave the curve's 0–1 range.
                u = Mathf.Clamp01(u - f / d);
            }

            return Cubic(u, y1, y2);
        }

        static float Cubic(float t, float p1, float p2)
        {
            // Bernstein form with the start fixed at 0 and the end at 1, so Cubic(0) = 0 and
            // Cubic(1) = 1 for any control points.
            return 3f * (1f - t) * (1f - t) * t * p1 + 3f * (1f - t) * t * t * p2 + t * t * t;
        }

        // Letter-tracking for wide caps, display type and mono numerals.
        public const float TrackingWide = 8f;
        public const float TrackingDisplay = -1f;
        public const float TrackingMono = 2f;

        /// <summary>Display type, Anton. Fonts are loaded from Resources at first use.</summary>
        public static TMP_FontAsset Display => Load("Anton");

        public static TMP_FontAsset Body => Load("WorkSans-Regular");
        public static TMP_FontAsset BodyStrong => Load("WorkSans-SemiBold");
        public static TMP_FontAsset Mono => Load("JetBrainsMono-Bold");

        /// <summary>
        /// Keyed by file name, so each font asset is created at most once while its cached asset
        /// survives.
        /// </summary>
        static readonly Dictionary<string, TMP_FontAsset> _fonts = new Dictionary<string, TMP_FontAsset>();

        static TMP_FontAsset Load(string file)
        {
            // The asset != null test uses Unity's null check, so a destroyed asset is created
            // again rather than returned.
            if (_fonts.TryGetValue(file, out var asset) && asset != null)
            {
                return asset;
            }

            var font = Resources.Load<Font>("UI/Fonts/" + file);
            TMP_FontAsset created = null;
            if (font != null)
            {
                // Big glyphs keep the SDF crisp at every size they are drawn. The default font asset is
                // the fallback, so glyphs the source font did not cover still draw.
                created = TMP_FontAsset.CreateFontAsset(
                    font, 90, 9, GlyphRenderMode.SDFAA, 1024, 1024, AtlasPopulationMode.Dynamic);
                if (created != null)
                {
                    created.name = file + " SDF";
                    var fallback = TMP_Settings.defaultFontAsset;
                    if (fallback != null)
                    {
                        created.fallbackFontAssetTable = new List<TMP_FontAsset> { fallback };
                    }
                }
            }

            // A missing font file or a failed creation falls back to the default font asset, which
            // is cached under this name.
            if (created == null)
            {
                created = TMP_Settings.defaultFontAsset;
            }

            _fonts[file] = created;
            return created;
        }
    }
}
