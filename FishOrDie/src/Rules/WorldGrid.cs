using System;
using System.Globalization;

namespace FishOrDie.Rules
{
    /// <summary>
    /// The world's grid of island cells: cell keys, cell origins, and seeds from typed text.
    /// </summary>
    public static class WorldGrid
    {
        /// <summary>Distance between neighbouring cell origins in metres.</summary>
        public const float CellM = 2000f;
        /// <summary>How far from a cell's origin still counts as near its island.</summary>
        public const float NearIslandM = 250f;

        /// <summary>One key per cell: x in the high 32 bits, z in the low 32.</summary>
        public static ulong PackCell(int cx, int cz) => (ulong)(uint)cx << 32 | (uint)cz;

        /// <summary>World position of a cell's origin, where its island's centre sits.</summary>
        public static void Origin(int cx, int cz, out float ox, out float oz)
        {
            ox = cx * CellM;
            oz = cz * CellM;
        }

        /// <summary>Within <see cref="NearIslandM"/> (xz) of the cell's origin, inclusive.</summary>
        public static bool NearIsland(float x, float z, int cellX, int cellZ)
        {
            Origin(cellX, cellZ, out float ox, out float oz);
            float dx = x - ox, dz = z - oz;
            return dx * dx + dz * dz <= NearIslandM * NearIslandM;
        }

        /// <summary>
        /// The decimal text of N gives N; an island name (see <see cref="IslandNames.For"/>, any
        /// case) gives the first seed with that name; any other text is hashed (FNV-1a).
        /// </summary>
        public static uint SeedFromText(string text)
        {
            if (uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out uint n)) return n;
            string[] w = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 2
                && Array.Exists(IslandNames.Adjectives, a => a.Equals(w[0], StringComparison.OrdinalIgnoreCase))
                && Array.Exists(IslandNames.Nouns, a => a.Equals(w[1], StringComparison.OrdinalIgnoreCase)))
            {
                string name = w[0] + " " + w[1];
                for (uint s = 0; s < 1u << 24; s++)
                    if (IslandNames.For(s).Equals(name, StringComparison.OrdinalIgnoreCase)) return s;
            }
            uint h = 2166136261u;
            foreach (char c in text) { h ^= c; h *= 16777619u; }
            return h;
        }
    }
}
