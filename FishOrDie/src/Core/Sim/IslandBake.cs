using System;
using System.Collections.Generic;

namespace FishOrDie.Core.Sim
{
    /// <summary>
    /// The island's baked grids: the height field and the four-layer terrain splat, plus the
    /// optional prop and landmark placements. Pure: no engine types, deterministic in
    /// (params, resolution); the grids are plain arrays.
    /// </summary>
    public sealed class IslandBake
    {
        public IslandParams Params;
        public int HeightRes, AlphaRes;
        public float[,] Heights;             // [row = z, col = x] normalised heights
        public float[,,] Alphas;             // [row, col, layer]
        /// <summary>The prop placements.</summary>
        public List<PropPlacement> Props = new List<PropPlacement>(1200);
        /// <summary>The landmark plots.</summary>
        public List<LandmarkPlacement> Landmarks = new List<LandmarkPlacement>();

        /// <param name="reuse">Optional buffer-reuse target: grids that already match the
        /// resolution are refilled in place, and the prop and landmark lists are cleared and
        /// refilled.</param>
        public static IslandBake Run(in IslandParams p, int heightRes, int alphaRes,
                                     bool props, IslandBake reuse = null)
        {
            var bake = reuse ?? new IslandBake();
            bake.Params = p;
            bake.HeightRes = heightRes;
            bake.AlphaRes = alphaRes;

            if (bake.Heights == null || bake.Heights.GetLength(0) != heightRes
                || bake.Heights.GetLength(1) != heightRes)
                bake.Heights = new float[heightRes, heightRes];
            // The layer count is not checked, so a reused grid must have been made with 4 layers.
            if (bake.Alphas == null || bake.Alphas.GetLength(0) != alphaRes
                || bake.Alphas.GetLength(1) != alphaRes)
                bake.Alphas = new float[alphaRes, alphaRes, 4];
            if (bake.Props == null) bake.Props = new List<PropPlacement>(1200);
            if (bake.Landmarks == null) bake.Landmarks = new List<LandmarkPlacement>();

            const float size = IslandShape.SizeM;
            // Heights sample the 280 m square edge to edge, so heightRes must be at least 2.
            float step = size / (heightRes - 1);
            for (int row = 0; row < heightRes; row++)
            {
                float z = -size * 0.5f + row * step;
                for (int col = 0; col < heightRes; col++)
                    bake.Heights[row, col] = IslandShape.Normalised(p, -size * 0.5f + col * step, z);
            }

            // Alphas sample texel centres across the same square: size/alphaRes, not
            // size/(alphaRes−1).
            float alphaStep = size / alphaRes;
            for (int row = 0; row < alphaRes; row++)
            {
                float z = -size * 0.5f + (row + 0.5f) * alphaStep;   // texel centres
                for (int col = 0; col < alphaRes; col++)
                {
                    float x = -size * 0.5f + (col + 0.5f) * alphaStep;
                    float a, b, c, d;
                    IslandShape.Splat(p, x, z, out a, out b, out c, out d);
                    bake.Alphas[row, col, 0] = a; bake.Alphas[row, col, 1] = b;
                    bake.Alphas[row, col, 2] = c; bake.Alphas[row, col, 3] = d;
                }
            }

            // The lists are cleared even when props is false, so a reused bake drops stale
            // placements.
            bake.Props.Clear();
            bake.Landmarks.Clear();
            // Landmarks are placed first so the prop exclusions can see them.
            if (props) IslandLayout.Scatter(p, bake.Props, bake.Landmarks);
            return bake;
        }
    }

    /// <summary>
    /// The island's deterministic scatter: landmark plots first, then props per the profile's
    /// <see cref="BiomeProfile.Scatter"/> rules, refused inside the pad, spawn, pier and plot
    /// clearances.
    /// </summary>
    public static class IslandLayout
    {
        /// <summary>Hut pad clearance radius.</summary>
        public const float HutClearM = 11f;
        /// <summary>Spawn point clearance radius.</summary>
        public const float SpawnClearM = 7f;
        /// <summary>Pier corridor clearance.</summary>
        public const float PierClearM = 4f;
        /// <summary>Half-size of the land kinds' placement box: xz in ±70 about the origin.</summary>
        private const float LandBoxM = 70f;
        /// <summary>Half-size of the reef placement box: xz in ±125.</summary>
        private const float ReefBoxM = 125f;

        /// <summary>
        /// Clears and fills <paramref name="dst"/> from the profile's scatter rules; landmark
        /// plots are placed first (into <paramref name="landmarks"/> when given) so the
        /// exclusions see them.
        /// </summary>
        public static void Scatter(in IslandParams p, List<PropPlacement> dst,
                                   List<LandmarkPlacement> landmarks = null)
        {
            dst.Clear();
            // Without a landmark list the plots go to a throwaway one; exclusions still see them.
            var plots = landmarks ?? new List<LandmarkPlacement>();
            Landmarks(p, plots);

            // One rng is shared across the rules in order, so reordering or resizing a rule
            // changes every later rule's props.
            var rng = new Random(p.ScatterSeed);
            foreach (var rule in p.Profile.Scatter)
                Place(p, dst, plots, rng, rule);
        }

        /// <summary>
        /// Landmark plots: 1500 draws per site in a ±70 box; a draw must fit the site's height
        /// band, clear the exclusions and stay at or under 20° of slope. The lowest score wins —
        /// the slope, or for sites that want the heights, the negated height plus a slope term.
        /// Each plot faces along its bearing from the centre.
        /// </summary>
        public static void Landmarks(in IslandParams p, List<LandmarkPlacement> dst)
        {
            dst.Clear();
            var sites = p.Profile.Landmarks;
            if (sites == null) return;
            // Own seed stream so landmark draws never disturb the scatter's rule stream.
            var rng = new Random(p.ScatterSeed ^ 0x5BD1E995);
            for (int s = 0; s < sites.Length; s++)
            {
                var site = sites[s];
                float best = float.MaxValue, bestX = 0f, bestZ = 0f;
                bool found = false;
                for (int i = 0; i < 1500; i++)
                {
                    float x = (float)(rng.NextDouble() * LandBoxM * 2.0 - LandBoxM);
                    float z = (float)(rng.NextDouble() * LandBoxM * 2.0 - LandBoxM);
                    float hNorm = IslandShape.Height(p, x, z);
                    if (hNorm < site.MinH || hNorm > site.MaxH) continue;
                    // dst already holds the plots placed earlier, so later sites keep clear of
                    // earlier ones.
                    if (Excluded(p, x, z, site.ClearM, dst, 0f)) continue;
                    float slope = IslandShape.SlopeDeg(p, x, z);
                    if (slope > 20f) continue;
                    // Sites that want the heights score the negated height plus 0.05 per degree of
                    // slope. Others score by slope alone.
                    float score = site.Highest ? -hNorm + slope * 0.05f : slope;
                    if (score < best)
                    {
                        best = score; bestX = x; bestZ = z; found = true;
                    }
                    // On a tie the first-found draw keeps the site.
                }
                // A site with no valid draw is skipped, so landmark indices can have gaps.
                if (!found) continue;
                float yaw = (float)(Math.Atan2(bestX, bestZ) * (180.0 / Math.PI));   // faces along its bearing from the centre
                dst.Add(new LandmarkPlacement { Index = s, X = bestX, Z = bestZ, YawDeg = yaw });
            }
        }

        private static void Place(in IslandParams p, List<PropPlacement> dst,
                                   List<LandmarkPlacement> plots,
                                   Random rng, in ScatterRule rule)
        {
            // Reefs scatter over a wider box than the land kinds.
            float box = rule.Kind == PropKind.Reef ? ReefBoxM : LandBoxM;
            float minH = rule.MinH;
            float extraClearM = (rule.Kind == PropKind.Pine || rule.Kind == PropKind.Fringe)
                ? 4f
                : 0f;
            int placed = 0, misses = 0;
            // Gives up after 80 tries per reef wanted, 160 per other prop.
            int missBudget = rule.Count * (rule.Kind == PropKind.Reef ? 80 : 160);
            while (placed < rule.Count && misses < missBudget)
            {
                misses++;
                float x = (float)(rng.NextDouble() * (box * 2.0) - box);
                float z = (float)(rng.NextDouble() * (box * 2.0) - box);
                float h = IslandShape.Height(p, x, z);
                if (h < minH || h > rule.MaxH) continue;
                if (Excluded(p, x, z, extraClearM, plots,
                             rule.Kind == PropKind.Reef ? 2f : 0f)) continue;
                if (IslandShape.SlopeDeg(p, x, z) > rule.MaxSlopeDeg) continue;
                // The clumping keep-chance is drawn after the cheaper geometric checks.
                if (rng.NextDouble() > Clumping(p, rule.Kind, x, z)) continue;
                dst.Add(new PropPlacement
                {
                    Kind = rule.Kind,
                    X = x, Z = z,
                    YawDeg = (float)(rng.NextDouble() * 360.0),
                    Scale = Lerp(rule.ScaleMin, rule.ScaleMax, (float)rng.NextDouble())
                });
                placed++;
            }
        }

        /// <summary>
        /// Keep-chance from low-frequency noise, so trees, bushes, cover and rocks clump;
        /// other kinds always pass.
        /// </summary>
        private static float Clumping(in IslandParams p, PropKind kind, float x, float z)
        {
            float lo, hi;
            switch (kind)
            {
                case PropKind.Pine:
                case PropKind.Palm:
                case PropKind.Fringe:
                    lo = 0.47f; hi = 0.62f;
                    break;
                case PropKind.Bush:
                    lo = 0.42f; hi = 0.58f;
                    break;
                case PropKind.Cover:
                    lo = 0.32f; hi = 0.52f;  // looser than trees: expanses, not outcrops
                    break;
                case PropKind.Rock:
                    lo = 0.45f; hi = 0.6f;
                    break;
                default:
                    return 1f;
            }
            // Rocks use a noise seed of their own, so rock clusters do not line up with
            // vegetation.
            int octaveSeed = p.ScatterSeed + (kind == PropKind.Rock ? 7919 : 104729);
            float noise = IslandShape.Fbm(x * 0.035f, z * 0.035f, 2, octaveSeed);
            return IslandShape.SmoothStep(lo, hi, noise);
        }

        /// <summary>
        /// True when the point lies inside the hut pad, spawn or pier clearances.
        /// </summary>
        public static bool Excluded(in IslandParams p, float x, float z)
            => Excluded(p, x, z, 0f, null, 0f);

        private static bool Excluded(in IslandParams p, float x, float z, float extraM,
                                     List<LandmarkPlacement> plots, float pierExtraM)
        {
            if (Within(x, z, p.PadCenterX, p.PadCenterZ, HutClearM + extraM)) return true;
            if (Within(x, z, p.SpawnCenterX, p.SpawnCenterZ, SpawnClearM + extraM)) return true;
            // Each pier: a clearance around the segment running PierLengthM out from its
            // local end along its bearing from the centre.
            var prof = p.Profile;
            float pierLen = prof.PierLengthM;
            foreach (int slot in prof.Piers)
            {
                p.PierLocal(slot, out float rx, out float rz);
                // Distance along the pier's axis, clamped to the segment.
                float rlen = (float)Math.Sqrt(rx * rx + rz * rz);
                // This assumes a pier's local end is not at the origin. A zero length would give
                // NaN, and the check would fail.
                float ux = rx / rlen, uz = rz / rlen;
                float proj = (x - rx) * ux + (z - rz) * uz;
                // The near end is extended by the extra clearance, but the far end is not.
                if (proj < -PierClearM - extraM || proj > pierLen + PierClearM) continue;
                float clamped = proj < 0f ? 0f : (proj > pierLen ? pierLen : proj);
                if (Within(x, z, rx + ux * clamped, rz + uz * clamped,
                           PierClearM + extraM + pierExtraM)) return true;
            }
            // Landmark plots, each with its own clearance.
            if (plots != null)
                foreach (var plot in plots)
                    if (Within(x, z, plot.X, plot.Z,
                               p.Profile.Landmarks[plot.Index].ClearM + extraM)) return true;
            return false;
        }

        private static bool Within(float x, float z, float cx, float cz, float radius)
        {
            float dx = x - cx, dz = z - cz;
            // A strict less-than means a point exactly on the radius is not excluded.
            return dx * dx + dz * dz < radius * radius;
        }

        private static float Lerp(float a, float b, float t) => a + (b - a) * t;
    }
}
