using System;
using FishOrDie.Core.Sim;
using FishOrDie.Rules;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// Props for an island's scatter pass, per biome.
    ///
    /// Each biome has its own pools per prop kind plus landmark, yard, beach, pier-head
    /// and offshore lists, and a colour grading for sand, grass and rock.
    public static class IslandArt
    {
        /// <summary>
        /// The ScatterAvailable check uses Palms[0] as the probe, so the first entry matters.
        /// </summary>
        public static readonly string[] Palms   = { "coconut_palm_tall", "coconut_palm_stubby", "coconut_palm_double", "royal_palm", "sabal_palmetto", "palm_sapling" };
        public static readonly string[] Scrub   = { "coastal_scrub", "saw_palmetto", "sea_grape_tree", "gumbo_limbo", "sea_grape_shrub" };
        public static readonly string[] Plants  = { "agave", "bougainvillea", "fern", "hibiscus", "prickly_pear", "sea_oats" };
        public static readonly string[] Rocks   = { "boulder_large", "boulder_medium", "rock_cluster" };

        // ---- biome -----------------------------------------------------------------------

        /// The default tropical keys.
        private static readonly BiomeArt Tropical = new BiomeArt
        {
            // Index = PropKind ordinal: TREE=Pine 0, PALM=Palm 1, PLANT=Bush 2, ROCK=Rock 3,
            // GRASS=Cover 4, REED=Fringe 5, WASH=Shore 6, CORAL=Reef 7.
            Pools = new[]
            {
                /* TREE  */ Scrub,
                /* PALM  */ Palms,
                /* PLANT */ Plants,
                /* ROCK  */ Rocks,
                /* GRASS */ new[] { "sea_oats", "fern", "saw_palmetto" },
                /* REED  */ Array.Empty<string>(),
                /* WASH  */ new[] { "driftwood_branch", "driftwood_log", "conch_shell", "starfish", "seaweed_clump" },
                /* CORAL */ new[] { "brain_coral", "staghorn_coral", "sea_fan", "rock_cluster" },
            },
            Landmarks = new[] { "tiki_bar", "beach_shack" },
            Yard      = new[] { "crab_trap", "lobster_trap", "net_pile", "oars_pair", "rain_barrel", "fuel_drum_rusty", "crate_stack" },
            Beach     = new[] { "beach_chair", "beach_umbrella", "beach_chair", "campfire_ring", "surfboard_in_sand", "tiki_torch", "tiki_torch", "rowboat_overturned", "signpost_blank", "lifeguard_tower" },
            PierHead  = new[] { "rod_rack_3", "bait_bucket", "cooler", "life_ring", "tackle_box", "fish_cleaning_station" },
            Offshore  = new[] { "buoy_can_green", "buoy_nun_red", "mooring_ball" },
            Sand  = Color.white,
            Grass = Color.white,
            Rock  = Color.white,
        };

        /// Mangrove keys: stilt houses, crab and lobster gear, wrecked boats, no
        /// coconut palms.
        private static readonly BiomeArt Mangrove = new BiomeArt
        {
            Pools = new[]
            {
                /* TREE  */ new[] { "banyan", "live_oak", "sea_grape_tree" },
                /* PALM  */ new[] { "sabal_palmetto", "palm_sapling" },
                /* PLANT */ new[] { "fern", "saw_palmetto", "sea_grape_shrub", "coastal_scrub" },
                /* ROCK  */ new[] { "rock_cluster", "boulder_medium" },
                /* GRASS */ new[] { "fern", "sea_oats" },
                /* REED  */ new[] { "red_mangrove" },
                /* WASH  */ new[] { "seaweed_clump", "driftwood_branch", "driftwood_log", "conch_shell" },
                /* CORAL */ new[] { "seaweed_clump", "sea_fan", "staghorn_coral" },
            },
            Landmarks = new[] { "stilt_house", "stilt_house", "bait_tackle_store" },
            Yard = new[] { "crab_trap", "crab_trap", "lobster_trap", "net_pile", "rain_barrel", "jerry_can", "oars_pair" },
            Beach = new[] { "rowboat_wreck", "campfire_ring", "hammock_posts", "outhouse", "signpost_blank", "rowboat_overturned" },
            PierHead = new[] { "crab_trap", "bait_bucket", "net_pile", "cooler", "mooring_post_rope" },
            Offshore = new[] { "channel_marker_piling", "channel_marker_piling", "lobster_pot_float", "lobster_pot_float" },
            Sand  = new Color(0.80f, 0.74f, 0.62f),
            Grass = new Color(0.72f, 0.86f, 0.62f),
            Rock  = new Color(0.85f, 0.82f, 0.75f),
        };

        /// The high island: pines and oaks, rock piles, a lighthouse.
        private static readonly BiomeArt Highland = new BiomeArt
        {
            Pools = new[]
            {
                /* TREE  */ new[] { "australian_pine", "live_oak", "gumbo_limbo" },
                /* PALM  */ new[] { "sabal_palmetto", "royal_palm" },
                /* PLANT */ new[] { "agave", "prickly_pear", "coastal_scrub", "saw_palmetto" },
                /* ROCK  */ new[] { "boulder_large", "boulder_medium", "rock_cluster", "jetty_rock_pile" },
                /* GRASS */ new[] { "sea_oats", "agave", "prickly_pear" },
                /* REED  */ Array.Empty<string>(),
                /* WASH  */ new[] { "driftwood_log", "driftwood_branch", "starfish" },
                /* CORAL */ new[] { "brain_coral", "sea_fan", "rock_cluster", "boulder_medium" },
            },
            Landmarks = new[] { "lighthouse", "bait_tackle_store" },
            Yard      = new[] { "crate_stack", "fuel_drum_rusty", "rain_barrel", "lobster_trap", "net_pile", "oars_pair" },
            Beach     = new[] { "campfire_ring", "rowboat_overturned", "signpost_blank", "picnic_table", "anchor_chain" },
            PierHead  = new[] { "rod_rack_3", "tackle_box", "crate_stack", "life_ring", "boat_davit" },
            Offshore  = new[] { "buoy_can_green", "buoy_nun_red", "wreck_mast" },
            Sand  = new Color(0.95f, 0.93f, 0.88f),
            Grass = new Color(0.86f, 0.88f, 0.62f),
            Rock  = new Color(0.82f, 0.84f, 0.9f),
        };

        /// <summary>
        /// Any biome not listed, including new ones, gets the tropical set.
        /// </summary>
        public static BiomeArt For(Biome b) => b switch
        {
            Biome.Highland => Highland,
            Biome.Mangrove => Mangrove,
            _              => Tropical,
        };

        // ---- scatter ---------------------------------------------------------------------

        /// True once the trees have a textured mesh to be drawn with.
        public static bool ScatterAvailable =>
            FodArt.Find(Palms[0])?.scatterMesh != null;

        /// Prop names for one kind, shuffled by the seed and capped per kind:
        /// plants take 4, trees and palms take 3, everything else takes its whole pool.
        public static string[] Pick(Biome biome, PropKind kind, int seed)
        {
            var pool = Pool(biome, kind);
            // Take counts: PLANT 4, TREE and PALM 3, the rest their whole pool. An empty pool,
            // such as REED outside mangrove, returns an empty array.
            int cap = kind == PropKind.Bush ? 4
                    : kind == PropKind.Pine || kind == PropKind.Palm ? 3
                    : pool.Length;
            // Partial Fisher-Yates over a local copy.
            var arr = (string[])pool.Clone();
            // The same seed and kind always give the same order, and mixing in the kind gives each
            // kind a different order for one seed. System.Random's sequence is tied to the
            // runtime, so changing the runtime could change the picks.
            var rng = new System.Random(seed ^ ((int)kind + 1) * 7919);
            // This is a full shuffle of the copy, so the shared static pools are never reordered.
            for (int i = arr.Length - 1; i > 0; i--)
            {
                int j = rng.Next(i + 1);
                (arr[i], arr[j]) = (arr[j], arr[i]);
            }
            // The Min guards pools shorter than the cap.
            var take = new string[Mathf.Min(cap, arr.Length)];
            Array.Copy(arr, take, take.Length);
            return take;
        }

        /// Whether a kind's batches should get a per-instance sway vector.
        public static bool Sways(PropKind k)
        {
            return k == PropKind.Pine || k == PropKind.Palm || k == PropKind.Bush
                || k == PropKind.Cover || k == PropKind.Fringe;
        }

        /// The biome's pool for one prop kind.
        public static string[] Pool(Biome biome, PropKind kind) => For(biome).Pools[(int)kind];

        // ---- landmarks -------------------------------------------------------------------

        /// Walkable pier: straight segments along local +Z from z=+1, capped with the
        /// bench end. Returns null if either model is missing.
        public static GameObject BuildPier(int straights)
        {
            var straight = FodArt.Prefab("pier_straight");
            var bench = FodArt.Prefab("pier_end_T_bench");
            // All or nothing: with either model missing, no partial pier is built.
            if (straight == null || bench == null) return null;
            var root = new GameObject("Pier");
            for (int i = 0; i < straights; i++)
            {
                var seg = UnityEngine.Object.Instantiate(straight, root.transform, false);
                // Straights sit 6 m apart, starting at z = 1, so with 3 of them they are at z = 1,
                // 7 and 13.
                seg.transform.localPosition = new Vector3(0f, -PierDrop, 1f + 6f * i);
            }
            var head = UnityEngine.Object.Instantiate(bench, root.transform, false);
            // The end cap follows the last straight.
            head.transform.localPosition = new Vector3(0f, -PierDrop, 5.5f + 6f * (straights - 1));
            return root;
        }

        /// How far the pier's segments sit below its root.
        public const float PierDrop = 0.65f;
        public const float PierDeckM = 0.55f;

        /// Top face of the hut model's floor.
        public const float HutFloorM = 0.2f;

        public sealed class BiomeArt
        {
            public string[][] Pools;
            public string[] Landmarks;
            public string[] Yard;
            public string[] Beach;
            public string[] PierHead;
            public string[] Offshore;
            public Color Sand;
            public Color Grass;
            public Color Rock;
        }
    }
}
