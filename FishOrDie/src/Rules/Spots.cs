using System;

namespace FishOrDie.Rules
{
    /// <summary>
    /// Spot species tables: six spots, each a weighted species pool with
    /// junk present everywhere. Bigger fish turn up further out.
    /// </summary>
    public static class Spots
    {
        // id = index into Table.
        public const int Count = 6;

        public readonly struct Entry
        {
            public readonly ushort SpeciesId;
            public readonly int Weight;
            public Entry(ushort speciesId, int weight) { SpeciesId = speciesId; Weight = weight; }
        }

        // Nibblers common, bruisers steadier, tanks and bosses rare; junk in every spot.
        public static readonly Entry[][] Table = {
            new[] { new Entry(1,40), new Entry(2,25), new Entry(3,20), new Entry(4,8), new Entry(5,5), new Entry(25,2) },
            new[] { new Entry(2,30), new Entry(3,25), new Entry(5,20), new Entry(4,12), new Entry(6,5), new Entry(25,8) },
            new[] { new Entry(1,45), new Entry(2,30), new Entry(5,15), new Entry(20,5), new Entry(25,5) },
            new[] { new Entry(5,25), new Entry(4,20), new Entry(6,20), new Entry(8,15), new Entry(3,10), new Entry(9,5), new Entry(25,5) },
            new[] { new Entry(6,20), new Entry(4,15), new Entry(9,15), new Entry(10,15), new Entry(11,15), new Entry(12,15), new Entry(25,5) },
            new[] { new Entry(11,25), new Entry(12,25), new Entry(10,10), new Entry(14,15), new Entry(15,15), new Entry(7,3), new Entry(13,2), new Entry(25,5) },
        };

        /// <summary>
        /// Unsigned, so any value from 0 to 5 is valid.
        /// </summary>
        public static bool Exists(ushort spot) => spot < Count;

        /// <summary>Per-spot weighted species roll.
        /// u01 is supplied by the caller; junk stays in the tables as data.</summary>
        public static ushort Roll(ushort spot, double u01)
        {
            // Unlike Catch.Roll, a bad spot throws here even though no method or band is involved.
            if (!Exists(spot)) throw new ArgumentOutOfRangeException(nameof(spot));
            var entries = Table[spot];
            int total = 0;
            foreach (var e in entries) total += e.Weight;

            // Same clamp as Catch.Roll: r stays below the total, so the loop normally returns
            // before the fallback.
            double roll = Math.Min(Math.Max(u01, 0.0), 0.999999) * total; // clamp off both ends
            int acc = 0;
            for (int i = 0; i < entries.Length; i++)
            {
                acc += entries[i].Weight;
                if (roll < acc) return entries[i].SpeciesId;
            }
            // Reached only if all weights are zero or negative, or u01 is NaN.
            return entries[entries.Length - 1].SpeciesId;
        }
    }
}
