/*
 * Checks the combat rules: how a round drops and slows as it travels, how a round fired into water
 * is slowed within one step, and what share of a pocket a death takes at each protection level.
 */
using FishOrDie.Rules;
using Xunit;

namespace FishOrDie.Tests.Rules
{
    public class CombatTests
    {
        [Fact]
        public void RoundDropsAndSlowsOverRange()
        {
            var ammo = Ballistics.For(603);
            // The first range is compared with zero drop and the full muzzle speed, so even at 10
            // the round must already have fallen and slowed.
            float lastDrop = 0f, lastMps = ammo.MuzzleMps;
            foreach (float z in new[] { 10f, 50f, 100f })
            {
                Ballistics.Downrange(ref ammo, z, out float drop, out float mps, out float sec);
                Assert.True(drop > lastDrop && mps < lastMps);
                // Gravity over the flight time; drag only takes a little off it.
                Assert.InRange(drop / (0.5f * 9.81f * sec * sec), 0.7f, 1.001f);
                lastDrop = drop; lastMps = mps;
            }
        }

        [Fact]
        public void RoundInWaterStopsWithoutTurningBack()
        {
            var p = System.Numerics.Vector3.Zero;
            var v = new System.Numerics.Vector3(0f, 0f, Ballistics.For(602).MuzzleMps);
            // This is one step of 1/120 s with 0.9 passed last. Z must end between 0 and 60: it
            // must have lost speed yet stay non-negative, and a negative Z would mean the round
            // turned back.
            Ballistics.Step(ref p, ref v, 1f / 120f, 0.9f);
            Assert.InRange(v.Z, 0f, 60f);
        }

        [Theory]
        [InlineData(ServerPerks.None, 1000L, 1000L)]
        [InlineData(ServerPerks.BasicProtection, 1000L, 500L)]
        [InlineData(ServerPerks.PremiumProtection, 1000L, 250L)]
        public void DeathTakesTheShareTheProtectionLeaves(byte level, long pocket, long lost)
        {
            // Worked rows: 1000 in the pocket loses all 1000 with no perk, 500 with basic
            // protection and 250 with premium. The next assert requires a nonzero percent for
            // every level, None included.
            Assert.Equal(lost, Store.DeathLoss(pocket, level));
            Assert.NotEqual(0, Store.DeathLossPercent(level));
        }
    }
}
