/*
 * Computes the water surface height as a sum of directional sine waves. Each Wave normalises its
 * direction and derives its speed from deep-water dispersion, and HeightAt adds A·sin(k·(d·p) −
 * ωt).
 */
using System;

namespace FishOrDie.Core.Sim
{
    /// <summary>
    /// Shared wave formula: the shader and the swimming bodies must agree
    /// sample-for-sample or fish spawn in mid-air.
    /// </summary>
    public static class WaterMath
    {
        public const float Gravity = 9.81f;

        public readonly struct Wave
        {
            public readonly float DirX;
            public readonly float DirZ;
            public readonly float Amplitude;
            public readonly float Wavelength;
            public Wave(float dirX, float dirZ, float amplitude, float wavelength)
            {
                float len = (float)Math.Sqrt(dirX * dirX + dirZ * dirZ);
                // The direction is normalised so the phase advances by K per metre along it,
                // whatever its input length.
                DirX = dirX / len;
                DirZ = dirZ / len;
                Amplitude = amplitude;
                Wavelength = wavelength;
            }

            public float K => (float)(2 * Math.PI / Wavelength);
            /// <summary>
            /// ω = √(gk). The 9 m wave has k ≈ 0.698 and ω ≈ 2.62 rad/s, a period of about 2.4 s.
            /// </summary>
            public float Omega => (float)Math.Sqrt(Gravity * K);
        }

        public static readonly Wave[] Waves =
        {
            new Wave(1f, 0.3f, 0.09f, 9f),
            new Wave(-0.5f, 1f, 0.06f, 5f),
        };

        public static float TotalAmplitude
        {
            get
            {
                float s = 0;
                foreach (var w in Waves) s += w.Amplitude;
                // 0.15 m, the most HeightAt can reach in either direction.
                return s;
            }
        }

        /// <summary>Water surface height at (x,z) and time. Deep-water only.</summary>
        public static float HeightAt(float x, float z, float time)
        {
            float h = 0;
            foreach (var w in Waves)
            {
                float phase = (w.DirX * x + w.DirZ * z) * w.K - w.Omega * time;
                h += w.Amplitude * (float)Math.Sin(phase);
            }

            return h;
        }
    }
}
