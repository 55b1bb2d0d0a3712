using System;
using FishOrDie.Rules;

namespace FishOrDie.Core.Sim
{
    /// <summary>
    /// One island from one readable 32-bit world number. Each world has one
    /// biome; the biome sets the shape, palette and weather, the seed scatters
    /// the fine detail.
    /// <para>
    /// Every offset that a tutorial marker points at is derived from the
    /// same seed as the heightfield, so the pad, the hut, the pier tips, the
    /// spawn cove and the island itself can not disagree about where they are.
    /// </para>
    /// </summary>
    public readonly struct IslandParams
    {
        /// <summary>
        /// Kept so that PierLocal can rebuild each pier tip through OnIsland, which needs the seed
        /// for the coast offset.
        /// </summary>
        public readonly uint Seed;

        /// <summary>Noise field offset, so the surface detail differs per world.</summary>
        public readonly int NoiseSeed;

        /// <summary>Apex height in metres.</summary>
        public readonly float PeakM;

        public readonly float KnollX, KnollZ;
        public readonly float KnollHeightM;
        public readonly float KnollSigmaM;

        public readonly float PadCenterX, PadCenterZ;
        public readonly float PadHalfW, PadHalfD;
        public readonly float PadYawDeg;
        public readonly float PadHeightM;

        /// <summary>Yaw of the hut in degrees; the same as the pad's.</summary>
        public readonly float HutYawDeg;

        /// <summary>Midpoint of the spawn cove.</summary>
        public readonly float SpawnCenterX, SpawnCenterZ;

        /// <summary>Distance from the world origin to each pier's outer tip.</summary>
        public readonly float PierRadiusM;

        /// <summary>
        /// Bearing of each pier in degrees: six spokes 60° apart, each
        /// jittered by up to 18°.
        /// </summary>
        public readonly float Pier0Deg, Pier1Deg, Pier2Deg,
                              Pier3Deg, Pier4Deg, Pier5Deg;

        /// <summary>Salt for the per-cell scatter and colour noise.</summary>
        public readonly int ScatterSeed;

        /// <summary>Hue wander of the foliage, spring to autumn.</summary>
        public readonly float LeafHue;

        /// <summary>
        /// The biome. Defaults to Tropical only so <see cref="Home"/> is a
        /// known island; a generated world always passes its own.
        /// </summary>
        public readonly Biome Biome;

        /// <summary>Second knoll; a height of zero means the world has none.</summary>
        public readonly float Knoll2X, Knoll2Z;
        public readonly float Knoll2HeightM;
        public readonly float Knoll2SigmaM;

        /// <summary>Salt for the channel noise of biomes that cut channels.</summary>
        public readonly int ChannelSeed;

        /// <summary>
        /// The six pier fields and the PierAngleDeg switch both assume this count; change all three
        /// together.
        /// </summary>
        public const int PierCount = 6;
        public const float PierModuleM = 6f;
        public const int SpawnCount = 4;
        public BiomeProfile Profile => BiomeProfile.For(Biome);
        public IslandParams(uint seed, int noiseSeed, float peakM,
            float knollX, float knollZ, float knollHeightM, float knollSigmaM,
            float padCenterX, float padCenterZ, float padHalfW, float padHalfD,
            float padYawDeg, float padHeightM, float hutYawDeg,
            float spawnCenterX, float spawnCenterZ, float pierRadiusM,
            float pier0Deg, float pier1Deg, float pier2Deg, float pier3Deg,
            float pier4Deg, float pier5Deg, int scatterSeed, float leafHue,
            Biome biome = Biome.Tropical,
            float knoll2X = 0f, float knoll2Z = 0f, float knoll2HeightM = 0f,
            float knoll2SigmaM = 1f, int channelSeed = 0)
        {
            Seed = seed; NoiseSeed = noiseSeed; PeakM = peakM;
            KnollX = knollX; KnollZ = knollZ;
            KnollHeightM = knollHeightM; KnollSigmaM = knollSigmaM;
            PadCenterX = padCenterX; PadCenterZ = padCenterZ;
            PadHalfW = padHalfW; PadHalfD = padHalfD;
            PadYawDeg = padYawDeg; PadHeightM = padHeightM;
            HutYawDeg = hutYawDeg;
            SpawnCenterX = spawnCenterX; SpawnCenterZ = spawnCenterZ;
            PierRadiusM = pierRadiusM;
            Pier0Deg = pier0Deg; Pier1Deg = pier1Deg; Pier2Deg = pier2Deg;
            Pier3Deg = pier3Deg; Pier4Deg = pier4Deg; Pier5Deg = pier5Deg;
            ScatterSeed = scatterSeed; LeafHue = leafHue; Biome = biome;
            Knoll2X = knoll2X; Knoll2Z = knoll2Z;
            Knoll2HeightM = knoll2HeightM; Knoll2SigmaM = knoll2SigmaM;
            ChannelSeed = channelSeed;
        }

        /// <summary>The island of world zero.</summary>
        public static readonly IslandParams Home = FromSeed(0u);
        // ----- the one seeded stream -----------------------------------
        // splitmix64, so every read of the seed gives the same stream.

        static ulong Next(ref ulong state)
        {
            // These are the splitmix64 constants. Changing any of them changes every world,
            // including Home.
            state += 0x9E3779B97F4A7C15UL;
            ulong z = state;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            return z ^ (z >> 31);
        }

        // The top 53 bits as a double in [0, 1).
        static float Unit(ref ulong state) =>
            (float)((Next(ref state) >> 11) * (1.0 / (1UL << 53)));

        static float Range(ref ulong state, float lo, float hi) =>
            lo + (hi - lo) * Unit(ref state);

        /// <summary>
        /// Builds the island of one world. Every value is drawn from one
        /// splitmix64 stream in a fixed order, so a world number always
        /// rebuilds the same island.
        /// </summary>
        public static IslandParams FromSeed(uint seed)
        {
            // The stream is read strictly in source order. Inserting, removing or reordering any
            // draw below moves every later value and reshapes every existing world.
            ulong s = seed;

            // The biome comes from the seed and not from the stream, so it costs no draw.
            Biome biome = Biomes.For(seed);
            BiomeProfile bp = BiomeProfile.For(biome);

            // The pad sits on the bearing, the first knoll opposite it and
            // the spawn cove off to one side.
            float bearing = Range(ref s, 0f, 360f);
            float padR = Range(ref s, 14f, 24f);
            float spawnR = Range(ref s, 29f, 31f);
            float knollR = Range(ref s, 24f, 30f);

            // The first knoll's height range comes from the biome. The draw happens for every
            // biome, so the stream position stays the same here.
            float knollHeight = Range(ref s, bp.KnollMinM, bp.KnollMaxM);
            float knollSigma = Range(ref s, 6f, 10f);

            float pierRadius = Range(ref s, 38.5f, 39.5f);

            float p0 = Range(ref s, -18f, 18f);
            float p1 = 60f + Range(ref s, -18f, 18f);
            float p2 = 120f + Range(ref s, -18f, 18f);
            float p3 = 180f + Range(ref s, -18f, 18f);
            float p4 = 240f + Range(ref s, -18f, 18f);
            float p5 = 300f + Range(ref s, -18f, 18f);

            // Independent fields: the surface noise, the per-cell scatter,
            // and the canopy hue.
            int noiseSeed = (int)(Next(ref s) & 0x7FFFFFFF);
            int scatterSeed = (int)(Next(ref s) & 0x7FFFFFFF);
            float leafHue = Unit(ref s);

            float knoll2Bearing = bearing + Range(ref s, 95f, 130f);
            float knoll2R = Range(ref s, 12f, 18f);
            // This draw only happens when the biome has a second knoll. From here on, biomes with
            // and without one read different positions, which stays repeatable because the biome
            // is fixed by the seed.
            float knoll2H = bp.Knoll2MaxM > 0f
                ? Range(ref s, bp.Knoll2MinM, bp.Knoll2MaxM) : 0f;
            float knoll2Sigma = Range(ref s, 7f, 10f);
            int channelSeed = (int)(Next(ref s) & 0x7FFFFFFF);

            // Biomes with a second knoll get a wider main knoll.
            if (bp.Knoll2MaxM > 0f)
                knollSigma = Range(ref s, 8f, 11f);

            // The spawn claims a 35-70° arc to one side of the pad's bearing.
            float gapHalf = Range(ref s, 35f, 70f);
            // The Unit draw picks the side, and a coin flip under 0.5 puts the spawn on the
            // negative side.
            float spawnBearing = bearing + (Unit(ref s) < 0.5f ? -gapHalf : gapHalf);
            float yawJitter = Range(ref s, -20f, 20f);

            // OnIsland stretches each radius by the coast offset at that bearing, so these points
            // follow the seed's shoreline rather than a circle.
            OnIsland(seed, padR, bearing, out float padWX, out float padWZ);
            OnIsland(seed, spawnR, spawnBearing, out float spawnWX, out float spawnWZ);
            OnIsland(seed, knollR, bearing + 180f, out float knollWX, out float knollWZ);
            OnIsland(seed, knoll2R, knoll2Bearing, out float knoll2WX, out float knoll2WZ);

            // The pad is levelled to the dome's height at its radius.
            float d = padR / IslandShape.ShoreRadiusM;
            if (d > 1f) d = 1f;
            float padHeight = bp.PeakM * (1f - d * d) * (1f - d * d);
            // Turning the compass bearing into a yaw, with ±20° of jitter, keeps the pad facing
            // roughly along its bearing. Wrap360 keeps the result in [0, 360).
            float padYaw = Wrap360(90f - bearing + yawJitter);
            return new IslandParams(
                seed: seed,
                noiseSeed: noiseSeed,
                peakM: bp.PeakM,
                knollX: knollWX,
                knollZ: knollWZ,
                knollHeightM: knollHeight,
                knollSigmaM: knollSigma,
                padCenterX: padWX,
                padCenterZ: padWZ,
                padHalfW: 7f,
                padHalfD: 6f,
                padYawDeg: padYaw,
                padHeightM: padHeight,
                hutYawDeg: padYaw,
                spawnCenterX: spawnWX,
                spawnCenterZ: spawnWZ,
                pierRadiusM: pierRadius,
                pier0Deg: p0, pier1Deg: p1, pier2Deg: p2,
                pier3Deg: p3, pier4Deg: p4, pier5Deg: p5,
                scatterSeed: scatterSeed,
                leafHue: leafHue,
                biome: biome,
                knoll2X: knoll2WX,
                knoll2Z: knoll2WZ,
                knoll2HeightM: knoll2H,
                knoll2SigmaM: knoll2Sigma,
                channelSeed: channelSeed);
        }

        /// <summary>Pier bearing by index, so generation can loop.</summary>
        public float PierAngleDeg(int i) => i switch
        {
            0 => Pier0Deg,
            1 => Pier1Deg,
            2 => Pier2Deg,
            3 => Pier3Deg,
            4 => Pier4Deg,
            _ => Pier5Deg,
        };

        /// <summary>A pier tip in the coordinates the unit was built in.</summary>
        public void PierLocal(int i, out float x, out float z) =>
            OnIsland(Seed, PierRadiusM, PierAngleDeg(i), out x, out z);

        /// <summary>
        /// Bearing → world, with the radius stretched by the coast's offset
        /// at that bearing, so it follows the shoreline.
        /// </summary>
        public static void OnIsland(uint seed, float r, float deg,
            out float x, out float z)
        {
            Polar(r, deg, out x, out z);
            float radius = IslandShape.ShoreRadiusM;
            // Example: with a coast offset of +2 m, the scale is 42 / 40 = 1.05, so a 39 m pier
            // radius lands at 40.95 m.
            float above = radius + WaterDepth.CoastOffsetM(seed, x, z);
            float scale = above / radius;
            x *= scale;
            z *= scale;
        }

        /// <summary>
        /// Position of spawn slot i: the slots stand side by side across the
        /// line from the origin to the spawn centre, the outer ones a little
        /// further out.
        /// </summary>
        public void SpawnLocal(int slot, out float x, out float z)
        {
            // An out-of-range slot is clamped to the nearest end instead of throwing.
            if (slot < 0) slot = 0;
            if (slot >= SpawnCount) slot = SpawnCount - 1;
            float len = (float)Math.Sqrt(
                SpawnCenterX * SpawnCenterX + SpawnCenterZ * SpawnCenterZ);
            float tx, tz;
            // A spawn centre at the origin has no direction, so the axis falls back to +z.
            if (len > 1e-4f) { tx = SpawnCenterX / len; tz = SpawnCenterZ / len; }
            else { tx = 0f; tz = 1f; }
            float sx = tz, sz = -tx;  // across the axis out from the origin
            const float SideStep = 3.0f;  // m between neighbouring slots
            // For slots 0..3 this gives −4.5, −1.5, 1.5 and 4.5 m across the axis.
            float acrossM = -1.5f * SideStep + SideStep * slot;
            // For slots 0..3 this gives 0.9, 0.3, 0.3 and 0.9 m outward, so the outer pair sits
            // further forward.
            float forwardM = Math.Abs(slot - (SpawnCount - 1) / 2f) * 0.6f;

            x = SpawnCenterX + sx * acrossM + tx * forwardM;
            z = SpawnCenterZ + sz * acrossM + tz * forwardM;
        }

        /// <summary>The hut's spot: the pad centre at the pad's height.</summary>
        public void HutLocal(out float x, out float y, out float z)
        {
            x = PadCenterX;
            y = PadHeightM;
            z = PadCenterZ;
        }

        /// <summary>Stable bearing→point for ring landmarks (not cove-rotated with PadYaw).</summary>
        static void Polar(float r, float deg, out float x, out float z)
        {
            double rad = deg * (Math.PI / 180.0);
            x = (float)(r * Math.Cos(rad));
            z = (float)(r * Math.Sin(rad));
        }

        static float Wrap360(float deg)
        {
            // Floor-based wrapping also handles negatives. For example, −30 becomes 330 and 725
            // becomes 5.
            deg = (float)(deg - 360.0 * Math.Floor(deg / 360.0));
            return deg < 0f ? deg + 360f : deg;
        }

    }
}
