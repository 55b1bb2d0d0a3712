/*
 * Maps skin item ids to three packed colours and finds them by a linear scan of one table. Its ids
 * 700–708 are the same ones Shop lists under Slot.Skin, so a skin owned or bought by id finds its
 * colours here.
 */
namespace FishOrDie.Rules
{
    /// <summary>A wearable skin: body, accent and hat colours (0xRRGGBB).</summary>
    public readonly struct SkinDef
    {
        public readonly ushort ItemId;
        public readonly uint Body;
        public readonly uint Accent;
        public readonly uint Hat;

        public SkinDef(ushort itemId, uint body, uint accent, uint hat)
        {
            ItemId = itemId;
            Body = body;
            Accent = accent;
            Hat = hat;
        }
    }

    public static class Skins
    {
        public const ushort DefaultId = 700;

        public static readonly SkinDef[] All =
        {
            new SkinDef(700, 0x5A7D9A, 0xE8D9B0, 0x8B5A2B), // Default Angler
            new SkinDef(701, 0x2F3E4E, 0xC9A66B, 0x1B1B1B), // Old Salt
            new SkinDef(702, 0xF2A7B3, 0x3FC1C9, 0xFFE066), // Tourist
            new SkinDef(703, 0xE63946, 0xFFFFFF, 0xE63946), // Lifeguard
            new SkinDef(704, 0xF4D03F, 0x2C3E50, 0xF4D03F), // Hazmat
            new SkinDef(705, 0xD4AF37, 0xFFF3B0, 0xB8860B), // Gold Fisher
            new SkinDef(706, 0x7A1E1E, 0x111111, 0xE8C547), // Buccaneer
            new SkinDef(707, 0x3B2A5C, 0x7FE0C4, 0x2A1B40), // Kraken
            new SkinDef(708, 0xD8DEE6, 0x6E7F8F, 0x2B2B2B), // Ghost Ship
        };

        public static bool TryGet(ushort itemId, out SkinDef def)
        {
            foreach (var d in All)
                if (d.ItemId == itemId) { def = d; return true; }
            // On a miss the out value falls back to the first entry, the Default Angler (700), not
            // an all-zero struct, so a caller that ignores the false result still gets real
            // colours.
            def = All[0];
            return false;
        }

        /// <summary>
        /// Same scan as TryGet, but with no fallback value.
        /// </summary>
        public static bool IsSkin(ushort itemId)
        {
            foreach (var d in All) if (d.ItemId == itemId) return true;
            return false;
        }
    }
}
