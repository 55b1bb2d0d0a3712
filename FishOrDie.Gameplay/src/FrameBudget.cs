/*
 * Times builder work against a millisecond limit using one shared stopwatch: a budget records the
 * clock when created, and Expired turns true once the elapsed time reaches the limit, except for
 * Unlimited budgets.
 */
using System.Diagnostics;

namespace FishOrDie.Gameplay
{
    /// Per-frame millisecond budget for builder coroutines.
    public struct FrameBudget
    {
        public const float DefaultMs = 2.5f;

        static readonly Stopwatch Clock = Stopwatch.StartNew();

        readonly double _startMs;
        readonly double _limitMs;
        readonly bool _unlimited;

        FrameBudget(double limitMs, bool unlimited)
        {
            _startMs   = Clock.Elapsed.TotalMilliseconds;
            _limitMs   = limitMs;
            _unlimited = unlimited;
        }

        public static FrameBudget Start(float ms = DefaultMs) => new FrameBudget(ms, false);
        public static FrameBudget Unlimited()                  => new FrameBudget(0, true);

        public double ElapsedMs => Clock.Elapsed.TotalMilliseconds - _startMs;
        /// <summary>
        /// With Start(2.5f), Expired becomes true when ElapsedMs reaches 2.5; Unlimited's zero
        /// limit is never checked.
        /// </summary>
        public bool Expired => !_unlimited && ElapsedMs >= _limitMs;
        public static double NowMs => Clock.Elapsed.TotalMilliseconds;
    }
}
