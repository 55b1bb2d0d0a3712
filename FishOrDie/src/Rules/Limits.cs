/*
 * Shared numeric limits: token lifetimes, rate intervals, capacity caps, distances, expiry times
 * and the roulette bet range.
 */
namespace FishOrDie.Rules
{
    public static class Limits
    {
        public const int LinkCodeTtlMs = 600_000;        // 10 min to type it
        public const int LinkMaxFailures = 5;            // failed redeems per account per window
        public const int LinkFailureWindowMs = 600_000;
        public const int LoginNonceTtlMs = 300_000;
        /// <summary>
        /// PresenceHz of 10 matches the 100 ms minimum presence interval, since 1000 / 10 = 100.
        /// </summary>
        public const int PresenceHz = 10;
        public const int PresenceMinIntervalMs = 100;
        public const int FishPoseMinIntervalMs = 100;
        public const int HitMinIntervalMs = 50;
        public const int HookCooldownMs = 2_000;
        public const int SpinCooldownMs = 2_000;
        public const int SailCooldownMs = 2_000;
        public const int JoinCooldownMs = 1_000;
        public const int LastSeenAccrueMs = 5_000;
        public const int MotionWindowMs = 500;
        public const int MotionStaleMs = 3_000;
        public const int MaxIslandPlayers = 12;
        public const int MaxLiveFishPerPlayer = 2;
        public const int MaxLiveFishPerIsland = 16;
        public const int MaxLiveFishPerSeaCell = 16;
        public const int MaxLandingsPerMinute = 8;
        public const int MaxNameLength = 24;
        /// <summary>
        /// Distances are floats, unlike the integer time and count limits.
        /// </summary>
        public const float GrabRadiusM = 4f;
        public const float SeaHitRangeM = 120f;
        public const float SeaContactRangeM = 8f;
        public const float WorldHalfExtentM = 200_000f;
        /// <summary>
        /// FishEscapeS is the only time limit given as a float in seconds rather than as integer
        /// milliseconds.
        /// </summary>
        public const float FishEscapeS = 40f;
        public const int DisconnectGraceMs = 60_000;
        public const int PresenceGraceMs = 10_000;
        public const int DeadFishTtlMs = 30_000;
        public const int BankedFishTtlMs = 3_000;
        public const int StaleFishTtlMs = 60_000;
        public const int HookedFishTtlMs = 600_000;
        public const int SpinTtlMs = 60_000;
        public const int SweepIntervalMs = 5_000;
        /// <summary>
        /// The idle limits are long: 86 400 000 ms is 24 hours and 604 800 000 ms is 7 days.
        /// </summary>
        public const long StarterIslandIdleMs = 86_400_000L;
        public const long SeededIslandIdleMs = 604_800_000L;
        /// <summary>
        /// Roulette bets range from 10 to 5 000 coins, both long like the coins argument of
        /// SpinRoulette.
        /// </summary>
        public const long RouletteMinBet = 10L;
        public const long RouletteMaxBet = 5_000L;
    }
}
