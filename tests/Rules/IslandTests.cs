/*
 * Checks island generation from a seed. The seed picks the biome, and the bake must put the pad,
 * spawn, landmarks and every prop on valid ground, with piers starting at the shore and running
 * over water. Depth must fall through the bands with distance from an island, and must match the
 * terrain on the shelf. The generated sea loop must join without a jump at its seam.
 */
using System.Linq;
using FishOrDie.Core.Sim;
using FishOrDie.Rules;
using Xunit;

namespace FishOrDie.Tests.Rules
{
    public class IslandTests
    {
        [Theory]
        [InlineData(0u, Biome.Tropical)]
        [InlineData(1u, Biome.Mangrove)]
        [InlineData(2u, Biome.Highland)]
        public void SeedBakesAnIslandWithPiersAndPropsInPlace(uint seed, Biome biome)
        {
            var p = IslandParams.FromSeed(seed);
            Assert.Equal(biome, p.Biome);
            var bake = IslandBake.Run(p, 65, 32, true);

            Assert.True(IslandShape.IsLand(p, p.PadCenterX, p.PadCenterZ));
            Assert.True(IslandShape.IsLand(p, p.SpawnCenterX, p.SpawnCenterZ));
            // (130, 130) must be water for every seed in the rows.
            Assert.False(IslandShape.IsLand(p, 130f, 130f));
            foreach (int pier in p.Profile.Piers)
            {
                Assert.True(Spots.Exists((ushort)pier));
                // The pier starts at the shore and runs out over water.
                p.PierLocal(pier, out float x, out float z);
                Assert.InRange(IslandShape.Height(p, x, z), -0.5f, 0.5f);
                // Scaling the pier point by 1.4 moves it further out along the same line from the
                // island's local origin, and that point must be water.
                Assert.False(IslandShape.IsLand(p, x * 1.4f, z * 1.4f));
            }
            Assert.Equal(p.Profile.Landmarks.Length, bake.Landmarks.Count);
            Assert.All(bake.Landmarks, lm => Assert.True(IslandShape.IsLand(p, lm.X, lm.Z)));
            Assert.NotEmpty(bake.Props);
            Assert.All(bake.Props, pr =>
            {
                // First throws if a prop's kind has no scatter rule, which fails the test.
                // Otherwise the prop's height must lie in that rule's MinH–MaxH range and outside
                // every excluded area.
                var rule = p.Profile.Scatter.First(r => r.Kind == pr.Kind);
                Assert.InRange(IslandShape.Height(p, pr.X, pr.Z), rule.MinH, rule.MaxH);
                Assert.False(IslandLayout.Excluded(p, pr.X, pr.Z));
            });
        }

        [Theory]
        [InlineData(30f, DepthBand.Land)]
        [InlineData(60f, DepthBand.Shallow)]
        [InlineData(110f, DepthBand.Mid)]
        [InlineData(600f, DepthBand.Deep)]
        public void DepthFallsAwayFromTheIslandThroughTheBands(float r, DepthBand band)
        {
            WorldGrid.Origin(3, -2, out float ox, out float oz);
            // The lookup passed is null. Distance r runs east from the origin of grid cell (3,
            // -2): 30 gives Land, 60 Shallow, 110 Mid and 600 Deep.
            Assert.Equal(band, WaterDepth.Band(WaterDepth.At(ox + r, oz, null)));
            // The terrain's shelf and the depth estimator agree.
            var p = IslandParams.FromSeed(5);
            // The lookup reports seed 5 for cell (0, 0) only and null for every other cell.
            // Between 45 and 140, depth must equal the negated terrain height of that island
            // within 0.01.
            float depth = WaterDepth.At(r, 0f, (cx, cz) => cx == 0 && cz == 0 ? 5u : null);
            if (r > 45f && r < 140f) Assert.Equal(-IslandShape.Height(p, r, 0f), depth, 0.01f);
        }

        [Fact]
        public void SeaLoopHasNoClickAtTheSeam()
        {
            float[] a = Synth.Sea();
            float largest = 0f;
            // largest is the biggest jump between neighbouring samples. The wrap from the last
            // sample to the first may be no bigger, or the loop would click.
            for (int i = 1; i < a.Length; i++) largest = System.Math.Max(largest, System.Math.Abs(a[i] - a[i - 1]));
            Assert.True(System.Math.Abs(a[^1] - a[0]) <= largest);
        }
    }
}
