using System;

namespace FishOrDie.Core.Sim.Launch
{
    /// <summary>
    /// How a charged cast leaves the rod: the style from the charge and the aim, then the
    /// lure's launch speed and upward pitch for that style.
    /// </summary>
    public static class CastCharge
    {
        /// <summary>
        /// Aimed steeply down or barely charged drops the lure; a light charge flips it
        /// underhand; aimed low it goes sidearm; otherwise overhead.
        /// </summary>
        public static CastStyle StyleFor(float power01, float aimDownDeg)
        {
            if (aimDownDeg >= 50f || power01 < 0.15f) return CastStyle.Drop;
            if (power01 < 0.45f) return CastStyle.Underhand;
            return aimDownDeg >= 15f ? CastStyle.Sidearm : CastStyle.Overhead;
        }

        /// <summary>
        /// Speed grows with the charge inside the style's range; pitch is degrees above level. A
        /// full overhead cast carries about 40 m.
        /// </summary>
        public static void Launch(CastStyle style, float power01, out float speedMps, out float pitchDeg)
        {
            float p = Math.Max(0f, Math.Min(1f, power01));
            (float min, float max, float pitch) = style switch
            {
                CastStyle.Drop => (1f, 3f, -60f),
                CastStyle.Underhand => (4f, 12f, 25f),
                CastStyle.Sidearm => (6f, 18f, 12f),
                _ => (8f, 22f, 35f),
            };
            speedMps = min + (max - min) * p;
            pitchDeg = pitch;
        }
    }
}
