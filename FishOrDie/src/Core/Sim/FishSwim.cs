using System;

namespace FishOrDie.Core.Sim
{
    /// <summary>
    /// The swim cycle's fish locomotion maths: tail-beat rates and swim speeds measured in body
    /// lengths. Pure functions.
    /// </summary>
    public static class FishSwim
    {
        /// <summary>Per-fish stride = this × body length.</summary>
        public const float StrideBodyLengths = 0.65f;
        /// <summary>Tail sweep per beat, in degrees.</summary>
        public const float TailSweepDeg = 18f;
        /// <summary>Spent fish: a gentler sweep, in degrees.</summary>
        public const float SpentSweepDeg = 7f;
        /// <summary>Cruise speed = this × body length in m/s.</summary>
        public const float CruiseBodyLengthsPerS = 0.8f;
        /// <summary>Spent speed = this × body length in m/s.</summary>
        public const float SpentBodyLengthsPerS = 0.25f;
        /// <summary>Burst speed = this × body length in m/s, capped at the profile's run speed.</summary>
        public const float BurstBodyLengthsPerS = 10f;

        /// <summary>Tail-beat rate for a speed: the speed over StrideBodyLengths × body length,
        /// clamped to 0.4–20 Hz.</summary>
        public static float TailBeatHz(float speedMps, float lengthM)
            => Clamp(speedMps / (StrideBodyLengths * Math.Max(0.05f, lengthM)), 0.4f, 20f);

        /// <summary>Cruise speed in m/s: 0.8 BL/s, at least 0.3 m/s.</summary>
        public static float CruiseMps(float lengthM) => Math.Max(0.3f, CruiseBodyLengthsPerS * lengthM);

        /// <summary>Spent speed in m/s: 0.25 BL/s, at least 0.1 m/s.</summary>
        public static float SpentMps(float lengthM) => Math.Max(0.1f, SpentBodyLengthsPerS * lengthM);

        /// <summary>Burst speed: 10 BL/s capped at the profile's run speed (2 m/s when the
        /// profile has none).</summary>
        public static float RunMps(in FightProfile profile, float lengthM)
            => Math.Min(profile.RunSpeedMps > 0f ? profile.RunSpeedMps : 2f, BurstBodyLengthsPerS * Math.Max(0.05f, lengthM));

        /// <summary>Thrash tail-beat rate: 2.5 Hz plus up to 2 Hz, shading down with mass.</summary>
        public static float ThrashHz(float massKg) => 2.5f + 2f / (1f + Math.Max(0f, massKg) / 5f);

        private static float Clamp(float v, float lo, float hi) => v < lo ? lo : v > hi ? hi : v;
    }
}
