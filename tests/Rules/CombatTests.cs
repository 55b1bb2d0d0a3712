using System;
using FishOrDie.Rules;
using Xunit;

namespace FishOrDie.Tests.Rules
{
    public class CombatTests
    {
        [Theory]
        [InlineData((ushort)600, 4)]
        [InlineData((ushort)601, 6)]
        [InlineData((ushort)602, 3)]
        [InlineData((ushort)603, 1)]
        [InlineData((ushort)604, 2)]
        public void ShotsToDownAFishFollowItsHitPoints(ushort item, int shots)
        {
            int hp = FishCombat.MaxHp(5, 4000);   // a 4 kg Redfish, 38 HP
            Assert.True(Weapons.TryGet(item, out var w));
            Assert.True(Shop.Exists(w.ItemId));
            Assert.Equal(shots, (int)Math.Ceiling(hp / (double)(w.Damage * Math.Max(1, w.Pellets))));
        }

        [Theory]
        [InlineData((ushort)600)]
        [InlineData((ushort)602)]
        [InlineData((ushort)603)]
        public void RoundDropsAndSlowsOverRange(ushort item)
        {
            var ammo = Ballistics.For(item);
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
            Ballistics.Step(ref p, ref v, 1f / 120f, 0.9f);
            Assert.InRange(v.Z, 0f, 60f);
        }

        [Theory]
        [InlineData(ServerPerks.None, 1000L, 1000L)]
        [InlineData(ServerPerks.BasicProtection, 1000L, 500L)]
        [InlineData(ServerPerks.PremiumProtection, 1000L, 250L)]
        [InlineData(ServerPerks.PremiumProtection, 3L, 0L)]
        public void DeathTakesTheShareTheProtectionLeaves(byte level, long pocket, long lost)
        {
            Assert.Equal(lost, Store.DeathLoss(pocket, level));
            Assert.NotEqual(0, Store.DeathLossPercent(level));
        }

        [Fact]
        public void ProtectionProductsGrantTheirTier()
        {
            Assert.Equal(ServerPerks.BasicProtection, Store.TierOf(Store.ProductBasic));
            Assert.Equal(ServerPerks.PremiumProtection, Store.TierOf(Store.ProductPremium));
            Assert.Equal(ServerPerks.None, Store.TierOf(Store.Packs[0]));
            Assert.True(Store.DoubloonsIn(Store.Packs[0]) > 0);
            Assert.Equal(0, Store.DoubloonsIn(Store.ProductPremium));
        }
    }
}
