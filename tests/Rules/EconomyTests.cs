/*
 * Checks the economy rules. Roulette bets are validated against the shared limits and paid by the
 * table. A catch is valued from its species, weight and variant. Watch links must parse back to
 * the island seed or player they were built from. An island's generated name, typed in lower case,
 * must lead back to an island with that same name.
 */
using FishOrDie.Core.Net;
using FishOrDie.Rules;
using Xunit;

namespace FishOrDie.Tests.Rules
{
    public class EconomyTests
    {
        /// <summary>
        /// Rows worked through: a Straight on 17 staking 100 pays 3600 when 17 comes up. A
        /// SplitAcross on 1 pays 1800 on 4 and nothing on 2. A Corner on 5 staking 10 pays 90 on 9.
        /// A Red bet staking 50 gets nothing on 0. A Dozen with value 2 staking 10 pays 30 on 36.
        /// </summary>
        [Theory]
        [InlineData(BetKind.Straight, 17, 100, 17, 3600)]
        [InlineData(BetKind.SplitUp, 1, 100, 2, 1800)]
        [InlineData(BetKind.SplitAcross, 1, 100, 4, 1800)]
        [InlineData(BetKind.SplitAcross, 1, 100, 2, 0)]
        [InlineData(BetKind.Corner, 5, 10, 9, 90)]
        [InlineData(BetKind.Red, 0, 50, 0, 0)]
        [InlineData(BetKind.Dozen, 2, 10, 36, 30)]
        public void ValidBetPaysByTheTable(BetKind kind, byte value, long stake, int number, long payout)
        {
            // Each row must first pass validation with a null error, so every payout row is also a
            // legal bet under Limits.RouletteMinBet and RouletteMaxBet.
            Assert.True(Roulette.ValidateBet((byte)kind, value, stake, Limits.RouletteMinBet, Limits.RouletteMaxBet, out string error));
            Assert.Null(error);
            Assert.Equal(payout, Roulette.Payout(kind, value, stake, number));
        }

        /// <summary>
        /// Kind 14 and values out of range for their kind are "invalid bet", and so is a Red bet
        /// whose value is 1. A stake of 9 is too small, while the Corner row above shows 10 passes.
        /// A stake of 5001 is too large.
        /// </summary>
        [Theory]
        [InlineData(14, 0, 100, "invalid bet")]
        [InlineData((byte)BetKind.SplitUp, 3, 100, "invalid bet")]
        [InlineData((byte)BetKind.SplitAcross, 34, 100, "invalid bet")]
        [InlineData((byte)BetKind.Red, 1, 100, "invalid bet")]
        [InlineData((byte)BetKind.Straight, 5, 9, "bet too small")]
        [InlineData((byte)BetKind.Straight, 5, 5001, "bet too large")]
        public void BadBetIsRefused(byte kind, byte value, long stake, string reason)
        {
            Assert.False(Roulette.ValidateBet(kind, value, stake, Limits.RouletteMinBet, Limits.RouletteMaxBet, out string error));
            Assert.Equal(reason, error);
        }

        /// <summary>
        /// Species 5 at 4000 g, common, is worth 207. Species 21 at 1 g, cursed, is still worth 10.
        /// An unknown species such as 999 is worth 0.
        /// </summary>
        [Theory]
        [InlineData(5, 4000, Economy.VariantCommon, 207)]
        [InlineData(21, 1, Economy.VariantCursed, 10)]
        [InlineData(999, 4000, Economy.VariantCommon, 0)]
        public void CatchValueFollowsWeightAndVariant(ushort species, int grams, byte variant, long coins)
        {
            Assert.Equal(coins, Economy.Value(species, grams, variant));
        }

        [Fact]
        public void IslandWatchLinkRoundTrips()
        {
            // The seed lies above int.MaxValue, so the link must carry the full unsigned range
            // through the round trip.
            const uint seed = 4000000000u;
            Assert.True(WatchLink.TryParse(WatchLink.ForIsland(seed), out var t));
            Assert.Equal(seed, t.Seed);
            Assert.True(WatchLink.TryParse(WatchLink.ForPlayer(77), out t));
            Assert.Equal(77ul, t.PlayerId);
            Assert.StartsWith("https://" + WatchLink.Host + "/", WatchLink.ForIsland(seed));
        }

        [Fact]
        public void TypedIslandNameFindsThatIsland()
        {
            string name = IslandNames.For(123456);
            // The name is lower-cased before SeedFromText. The seed that comes back must give the
            // same name, though not necessarily the same seed.
            Assert.Equal(name, IslandNames.For(WorldGrid.SeedFromText(name.ToLowerInvariant())));
        }
    }
}
