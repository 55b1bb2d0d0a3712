using System;
using FishOrDie.Core.Sim;

namespace FishOrDie.Rules
{
    /// <summary>
    /// Water depth around the islands: the coast's wander per seed, the seabed's fall with
    /// distance from an island's centre, and the depth bands that decide how you fish.
    /// </summary>
    public static class WaterDepth
    {
        /// <summary>The seed of the island on a cell, or null where none is known.</summary>
        public delegate uint? IslandSeed(int cx, int cz);

        /// <summary>Shallow runs to this depth, Mid to <see cref="MidMaxM"/>, Deep beyond.</summary>
        public const float ShallowMaxM = 5f;
        public const float MidMaxM = 20f;
        /// <summary>Depth of the open sea, far from any island.</summary>
        public const float OpenSeaM = 200f;
        /// <summary>Metres over which the seabed falls toward the open sea; the island terrain uses the same 1800.</summary>
        public const float FalloffM = 1800f;

        /// <summary>Land at zero depth or less, then Shallow, Mid and Deep.</summary>
        public static DepthBand Band(float depthM) =>
            depthM <= 0f ? DepthBand.Land
            : depthM < ShallowMaxM ? DepthBand.Shallow
            : depthM < MidMaxM ? DepthBand.Mid
            : DepthBand.Deep;

        /// <summary>
        /// Depth at world (x, z), from the nearest cell's island. With a lookup the coast follows
        /// that island's seed and a cell with no island is open sea; without one (null) every cell
        /// is taken to hold an island with a round coast.
        /// </summary>
        public static float At(float x, float z, IslandSeed seen)
        {
            int cx = (int)Math.Round(x / WorldGrid.CellM), cz = (int)Math.Round(z / WorldGrid.CellM);
            WorldGrid.Origin(cx, cz, out float ox, out float oz);
            float lx = x - ox, lz = z - oz;
            float r = (float)Math.Sqrt(lx * lx + lz * lz);
            if (seen != null)
            {
                uint? seed = seen(cx, cz);
                if (seed == null) return OpenSeaM;
                r = ProfileRadius(seed.Value, lx, lz, r);
            }
            return AtRadius(r, FalloffM);
        }

        /// <summary>
        /// Depth at profile radius r: none ashore, easing down to the seabed at
        /// <see cref="IslandShape.SeabedRadiusM"/>, then falling toward <see cref="OpenSeaM"/>
        /// with a scale of k metres.
        /// </summary>
        public static float AtRadius(float r, float k)
        {
            const float bed = -IslandShape.SeabedM;
            if (r <= IslandShape.SeabedRadiusM)
                return bed * IslandShape.SmoothStep(IslandShape.ShoreRadiusM, IslandShape.SeabedRadiusM, r);
            return bed + (OpenSeaM - bed) * (1f - (float)Math.Exp(-(r - IslandShape.SeabedRadiusM) / k));
        }

        /// <summary>
        /// The radius in the island's round profile of a point at world radius r: the coast
        /// offset on its bearing is taken out, so the profile's shore lies on the seed's coast.
        /// </summary>
        public static float ProfileRadius(uint seed, float x, float z, float r) =>
            r * IslandShape.ShoreRadiusM / (IslandShape.ShoreRadiusM + CoastOffsetM(seed, x, z));

        /// <summary>
        /// How far the coast lies outside <see cref="IslandShape.ShoreRadiusM"/> on the bearing of
        /// (x, z): three seeded waves around the island, within about ±5.5 m.
        /// </summary>
        public static float CoastOffsetM(uint seed, float x, float z)
        {
            double a = Math.Atan2(z, x), off = 0;
            uint h = seed * 2654435761u;
            for (int n = 2; n <= 4; n++)
            {
                h = (h ^ (h >> 15)) * 2246822519u + 1u;
                off += 5.0 / n * Math.Sin(n * a + h * (2 * Math.PI / 4294967296.0));
            }
            return (float)off;
        }
    }
}
