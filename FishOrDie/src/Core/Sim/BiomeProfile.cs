using FishOrDie.Rules;

namespace FishOrDie.Core.Sim
{
    /// <summary>
    /// What a biome sets for its islands: the heights of dome and knolls, surface noise and
    /// channels, where rock and sand show, the piers, the prop scatter and the landmark sites.
    /// Heights are metres above sea level, as <see cref="IslandShape.Height"/> gives them.
    /// </summary>
    public sealed class BiomeProfile
    {
        public float PeakM;
        public float KnollMinM, KnollMaxM;
        /// <summary>Second knoll's height range; a max of 0 means no second knoll.</summary>
        public float Knoll2MinM, Knoll2MaxM;
        public float NoiseAmpM;
        /// <summary>How deep channels cut; 0 means none.</summary>
        public float ChannelDepthM;
        public float RockSlopeDeg, RockHeightM, SandTopM;
        /// <summary>Straight pier modules; the pier runs PierLengthM out from the shore end.</summary>
        public int PierStraights;
        public float PierLengthM;
        /// <summary>Pier bearings used (0..5); each is also the pier's spot id in <see cref="Spots"/>.</summary>
        public int[] Piers;
        /// <summary>Scatter rules, placed in this order from one shared stream.</summary>
        public ScatterRule[] Scatter;
        /// <summary>Landmark sites; index i is the biome's landmark art i.</summary>
        public LandmarkSite[] Landmarks;

        public static BiomeProfile For(Biome biome) => biome switch
        {
            Biome.Mangrove => Mangrove,
            Biome.Highland => Highland,
            _ => Tropical,
        };

        static readonly BiomeProfile Tropical = new BiomeProfile
        {
            PeakM = 6f, KnollMinM = 3f, KnollMaxM = 6f,
            NoiseAmpM = 1f, RockSlopeDeg = 34f, RockHeightM = 16f, SandTopM = 1.4f,
            PierStraights = 3, PierLengthM = 18f, Piers = new[] { 1, 3, 5 },
            Scatter = new[]
            {
                new ScatterRule(PropKind.Palm, 0.4f, 6f, 140, 25f, 0.8f, 1.25f),
                new ScatterRule(PropKind.Pine, 1f, 12f, 80, 28f, 0.8f, 1.2f),
                new ScatterRule(PropKind.Bush, 0.3f, 10f, 180, 30f, 0.7f, 1.2f),
                new ScatterRule(PropKind.Rock, 0f, 20f, 50, 60f, 0.6f, 1.4f),
                new ScatterRule(PropKind.Cover, 0.2f, 8f, 260, 30f, 0.7f, 1.3f),
                new ScatterRule(PropKind.Shore, -0.3f, 0.5f, 40, 20f, 0.8f, 1.2f),
                new ScatterRule(PropKind.Reef, -7f, -1.5f, 80, 40f, 0.7f, 1.4f),
            },
            Landmarks = new[]
            {
                new LandmarkSite(0.6f, 3f, 7f, false),   // tiki bar
                new LandmarkSite(0.6f, 4f, 6f, false),   // beach shack
            },
        };

        static readonly BiomeProfile Mangrove = new BiomeProfile
        {
            PeakM = 3.2f, KnollMinM = 1.5f, KnollMaxM = 3f,
            NoiseAmpM = 0.6f, ChannelDepthM = 1.4f, RockSlopeDeg = 40f, RockHeightM = 12f, SandTopM = 0.8f,
            PierStraights = 4, PierLengthM = 24f, Piers = new[] { 0, 2, 4 },
            Scatter = new[]
            {
                new ScatterRule(PropKind.Fringe, -0.6f, 0.8f, 160, 25f, 0.8f, 1.3f),
                new ScatterRule(PropKind.Pine, 1f, 8f, 70, 28f, 0.8f, 1.3f),
                new ScatterRule(PropKind.Palm, 0.4f, 5f, 40, 25f, 0.8f, 1.2f),
                new ScatterRule(PropKind.Bush, 0.3f, 8f, 160, 30f, 0.7f, 1.2f),
                new ScatterRule(PropKind.Rock, 0f, 12f, 25, 60f, 0.6f, 1.2f),
                new ScatterRule(PropKind.Cover, 0.2f, 6f, 220, 30f, 0.7f, 1.3f),
                new ScatterRule(PropKind.Shore, -0.3f, 0.4f, 40, 20f, 0.8f, 1.2f),
                new ScatterRule(PropKind.Reef, -6f, -1.2f, 60, 40f, 0.7f, 1.3f),
            },
            Landmarks = new[]
            {
                new LandmarkSite(0.2f, 1.5f, 6f, false),  // stilt house
                new LandmarkSite(0.2f, 1.5f, 6f, false),  // stilt house
                new LandmarkSite(0.5f, 3f, 7f, false),    // bait and tackle store
            },
        };

        static readonly BiomeProfile Highland = new BiomeProfile
        {
            PeakM = 10f, KnollMinM = 7f, KnollMaxM = 12f, Knoll2MinM = 4f, Knoll2MaxM = 8f,
            NoiseAmpM = 1.6f, RockSlopeDeg = 28f, RockHeightM = 9f, SandTopM = 1f,
            PierStraights = 2, PierLengthM = 12f, Piers = new[] { 0, 3, 5 },
            Scatter = new[]
            {
                new ScatterRule(PropKind.Pine, 2f, 24f, 180, 30f, 0.8f, 1.3f),
                new ScatterRule(PropKind.Palm, 0.5f, 5f, 30, 25f, 0.8f, 1.2f),
                new ScatterRule(PropKind.Bush, 0.3f, 14f, 120, 32f, 0.7f, 1.2f),
                new ScatterRule(PropKind.Rock, 0f, 26f, 140, 70f, 0.6f, 1.6f),
                new ScatterRule(PropKind.Cover, 0.2f, 14f, 200, 32f, 0.7f, 1.3f),
                new ScatterRule(PropKind.Shore, -0.3f, 0.5f, 30, 20f, 0.8f, 1.2f),
                new ScatterRule(PropKind.Reef, -7f, -1.5f, 50, 45f, 0.7f, 1.4f),
            },
            Landmarks = new[]
            {
                new LandmarkSite(4f, 26f, 8f, true),     // lighthouse, on the heights
                new LandmarkSite(0.5f, 4f, 7f, false),   // bait and tackle store
            },
        };
    }

    /// <summary>One scatter pass: a prop kind, its height band in metres, how many, the
    /// steepest slope it stands on and its scale range.</summary>
    public readonly struct ScatterRule
    {
        public readonly PropKind Kind;
        public readonly float MinH, MaxH;
        public readonly int Count;
        public readonly float MaxSlopeDeg;
        public readonly float ScaleMin, ScaleMax;

        public ScatterRule(PropKind kind, float minH, float maxH, int count, float maxSlopeDeg, float scaleMin, float scaleMax)
        {
            Kind = kind; MinH = minH; MaxH = maxH; Count = count;
            MaxSlopeDeg = maxSlopeDeg; ScaleMin = scaleMin; ScaleMax = scaleMax;
        }
    }

    /// <summary>A landmark site: its height band in metres, the clearance kept around it, and
    /// whether it seeks the highest ground.</summary>
    public readonly struct LandmarkSite
    {
        public readonly float MinH, MaxH;
        public readonly float ClearM;
        public readonly bool Highest;

        public LandmarkSite(float minH, float maxH, float clearM, bool highest)
        {
            MinH = minH; MaxH = maxH; ClearM = clearM; Highest = highest;
        }
    }
}
