// Stands in for the engine: the TMPro text components, font assets and settings (values only; no glyphs are laid out).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.TextCore.LowLevel;
using UnityEngine.UI;

namespace UnityEngine.TextCore.LowLevel
{
    public enum GlyphRenderMode { SDFAA }
}

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft, TopRight, Left, Center, Right, BottomLeft, BottomRight, MidlineLeft, MidlineRight
    }

    [System.Flags]
    public enum FontStyles { Normal = 0, Bold = 1, UpperCase = 16 }

    public enum TextWrappingModes { NoWrap, Normal }

    public enum TextOverflowModes { Overflow, Ellipsis, Truncate }

    public enum AtlasPopulationMode { Dynamic = 1 }

    public class TMP_FontAsset : Object
    {
        public List<TMP_FontAsset> fallbackFontAssetTable { get; set; } = new List<TMP_FontAsset>();

        /// <summary>A dynamic font asset over a font file; none without one.</summary>
        public static TMP_FontAsset CreateFontAsset(Font font, int samplingPointSize, int atlasPadding, GlyphRenderMode renderMode,
            int atlasWidth, int atlasHeight, AtlasPopulationMode atlasPopulationMode = AtlasPopulationMode.Dynamic)
            => font == null ? null : new TMP_FontAsset { name = font.name };
    }

    public static class TMP_Settings
    {
        static TMP_FontAsset s_Default;

        /// <summary>The built-in font every text falls back to.</summary>
        public static TMP_FontAsset defaultFontAsset => s_Default != null ? s_Default : s_Default = new TMP_FontAsset { name = "Default SDF" };
    }

    /// <summary>A text block: its string and how it would be set.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public TMP_FontAsset font { get; set; } = TMP_Settings.defaultFontAsset;
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
        public TextOverflowModes overflowMode { get; set; }
        public float characterSpacing { get; set; }
        public float lineSpacing { get; set; }
        public bool richText { get; set; } = true;
        public float outlineWidth { get; set; }
        public Color32 outlineColor { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>Text in the world, not on a canvas.</summary>
    public class TextMeshPro : TMP_Text { }
}
