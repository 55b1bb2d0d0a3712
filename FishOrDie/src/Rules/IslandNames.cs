namespace FishOrDie.Rules
{
    /// <summary>Seed-deterministic island biome; seed 0 is always Tropical.</summary>
    public static class Biomes
    {
        public const int Count = 3;

        public static Biome For(uint seed)
        {
            // Special-cased because 0 times any multiplier stays 0 through the hash.
            if (seed == 0u) return Biome.Tropical;
            // Multiplicative hash with xor-shift mixing; uint arithmetic wraps silently, which the
            // mixing relies on.
            uint h = seed * 2654435761u;
            h = (h ^ (h >> 15)) * 2246822519u;
            // Casts the 0..2 result straight to Biome, so it depends on the enum values 0, 1 and 2
            // covering the biomes.
            return (Biome)(byte)((h ^ (h >> 13)) % (uint)Count);
        }

        public static string Name(Biome b)
        {
            switch (b)
            {
                // A bare "Mangrove" reads like a biome, not a distinct place.
                case Biome.Mangrove: return "Mangrove Cay";
                case Biome.Highland: return "Highland";
                // Anything that isn't Mangrove or Highland, including an out-of-range value, reads
                // as Tropical.
                default: return "Tropical";
            }
        }
    }

    /// <summary>Deterministic island names from the seed — every viewer
    /// of a world sees the same names with no protocol.</summary>
    public static class IslandNames
    {
        /// <summary>
        /// Appending or reordering entries renames every existing island, because the index is
        /// taken modulo the length.
        /// </summary>
        public static readonly string[] Adjectives = {
            "Soggy", "Bargain", "Salty", "Rusty", "Lonely", "Crooked", "Sleepy", "Bitter",
            "Gilded", "Foggy", "Hollow", "Idle", "Mossy", "Brisk", "Faded", "Quiet",
            "Windy", "Amber", "Sunken", "Restless", "Humble", "Blunt", "Copper", "Drowsy",
            "Frayed", "Glum", "Hazy", "Jagged", "Kindly", "Lucky", "Muddy", "Nimble",
            "Odd", "Patient", "Ragged", "Sullen", "Tidy", "Unruly", "Velvet", "Wary",
        };

        public static readonly string[] Nouns = {
            "Cay", "Atoll", "Isle", "Reef", "Key", "Rock", "Sands", "Shoal",
            "Spit", "Bank", "Holm", "Skerry", "Bar", "Head", "Point", "Hook",
            "Ness", "Strand", "Bight", "Perch",
        };

        /// <summary>splitmix64 on the seed — well spread across both pools,
        /// still a pure function of the uint.</summary>
        private static ulong Mix(ulong z)
        {
            z += 11400714819323198485UL;
            z = (z ^ (z >> 30)) * 13787848793156543929UL;
            z = (z ^ (z >> 27)) * 10723151780598845931UL;
            return z ^ (z >> 31);
        }

        /// <summary>Identity is unchanged — two seeds can share a NAME and
        /// stay two different islands.</summary>
        public static string For(uint seed)
        {
            // The uint product wraps before widening to ulong.
            ulong h = Mix(seed * 2654435769u + 2246822507u); // pre-mix the uint
            // Low bits choose the adjective, bits from 20 up choose the noun, so the two picks are
            // not the same bits.
            int a = (int)(h % (ulong)Adjectives.Length);
            int n = (int)((h >> 20) % (ulong)Nouns.Length);
            return Adjectives[a] + " " + Nouns[n];
        }
    }
}
