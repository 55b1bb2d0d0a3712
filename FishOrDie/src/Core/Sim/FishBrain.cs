using System;
using FishOrDie.Rules;

namespace FishOrDie.Core.Sim
{
    /// <summary>
    /// A landed fish's behaviour: hops, occasional telegraphed lunges at a close target, and
    /// escape after <see cref="EscapeAfterS"/>.
    /// </summary>
    public sealed class FishBrain
    {
        private readonly System.Random _rng;
        private readonly SpeciesDef _def;

        private float _nextHopIn;
        private float _telegraphLeft;
        public bool Telegraphing { get; private set; }
        public float TimeAlive { get; private set; }
        public float EscapeAfterS { get; set; } = Limits.FishEscapeS; // the fish gets away after this long

        /// <summary>
        /// Dwell after landing before the first hop.
        /// </summary>
        public const float LandedStunS = 0.6f;

        /// <summary>Below this range a fish can lunge at a close target.</summary>
        public const float LungeRangeM = 4f;
        /// <summary>The beat between the telegraph and the lunge.</summary>
        public const float LungeTelegraphS = 0.5f;
        /// <summary>Lunge speed in metres per second.</summary>
        public const float LungeSpeed = 6f;
        /// <summary>Chance a close, ready fish commits to a lunge instead of a hop.</summary>
        public const double LungeChance = 0.35;

        public FishBrain(in SpeciesDef def, int seed)
        {
            _def = def;
            _rng = new System.Random(seed);
            // The first decision comes LandedStunS after landing.
            _nextHopIn = LandedStunS;
        }

        private double U() => _rng.NextDouble();

        /// <summary>
        /// Advance one step. targetDistance is the distance to the target.
        /// </summary>
        public BrainAction Tick(float dt, float targetDistance, out float speed)
        {
            speed = 0f;
            TimeAlive += dt;
            // Escape is checked before the Attacks test, so fish that never attack still get away.
            if (TimeAlive >= EscapeAfterS) return BrainAction.Escape;
            if (!_def.Attacks) return BrainAction.None;

            // Once a telegraph starts, the lunge always follows after LungeTelegraphS. Target
            // distance is not checked again.
            if (Telegraphing)
            {
                _telegraphLeft -= dt;
                if (_telegraphLeft > 0f) return BrainAction.None;
                Telegraphing = false;
                // After a lunge the next hop waits 1.5 times as long.
                _nextHopIn = (float)(_def.HopMinS + (_def.HopMaxS - _def.HopMinS) * U()) * 1.5f;
                speed = LungeSpeed;
                return BrainAction.Lunge;
            }

            // A hop or lunge is decided only when the hop timer runs out, so a fish that is not
            // ready never lunges.
            _nextHopIn -= dt;
            if (_nextHopIn > 0f) return BrainAction.None;

            // Only close targets under 4 m can trigger a lunge, with 35% odds. A fish that does
            // not lunge hops instead and redraws its hop timer.
            if (_def.Lunges && targetDistance < LungeRangeM && U() < LungeChance)
            {
                Telegraphing = true;
                _telegraphLeft = LungeTelegraphS;
                return BrainAction.LungeTelegraph;
            }

            _nextHopIn = (float)(_def.HopMinS + (_def.HopMaxS - _def.HopMinS) * U());
            speed = _def.HopSpeed;
            return BrainAction.Hop;
        }
    }
}
