using System;

namespace FishOrDie.Core.Sim
{
    /// <summary>
    /// A breaching fish's arc: a parabola up to the peak height and back, over the free-fall
    /// airtime for that height.
    /// </summary>
    public sealed class FishBreach
    {
        public const float Gravity = 9.81f;

        private float _peak, _duration, _t;
        private bool _started;

        public bool Active { get; private set; }
        public float Height { get; private set; }

        public float Progress => _duration > 0f ? Math.Min(1f, _t / _duration) : 0f;
        public bool JustLeft { get; private set; }
        public bool JustLanded { get; private set; }

        /// <summary>Breach peak for a fish's weight, in metres: 0.5 m plus 0.1 m per kg,
        /// clamped to 0.5–2.2 m.</summary>
        public static float HeightFor(float kg) => Math.Max(0.5f, Math.Min(2.2f, 0.5f + 0.1f * kg));

        public void Start(float peakM)
        {
            // The 0.1 m floor keeps the duration positive, so Progress never divides by zero.
            _peak = Math.Max(0.100f, peakM);   // 0.1 m floor
            // The total airtime is twice the fall time from the peak. Example: a 1.2 m peak gives
            // 2·√(2.4/9.81) ≈ 0.99 s.
            _duration = 2f * (float)Math.Sqrt(2f * _peak / Gravity);
            _t = 0f;
            Height = 0f;
            Active = true;
            _started = true;
        }

        public void Stop()
        {
            Active = false;
            Height = 0f;
            JustLeft = JustLanded = false;
            _started = false;
        }

        public void Tick(float dt)
        {
            // JustLeft is true for exactly one Tick after Start. JustLanded is true only on the
            // tick the arc completes.
            JustLeft = _started;
            _started = false;
            JustLanded = false;
            if (!Active) return;
            _t += dt;
            float fraction = Progress;
            // The parabola is 0 at both ends and reaches _peak at fraction 0.5.
            Height = 4f * _peak * fraction * (1f - fraction);
            if (fraction >= 1f) { Active = false; Height = 0f; JustLanded = true; }
        }

        /// <summary>Body pitch in degrees — nose up, turning to nose down as the arc completes.</summary>
        public float PitchDeg => Active ? -55f + 110f * Progress : 0f;
    }
}
