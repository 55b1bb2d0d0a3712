using System;

namespace FishOrDie.Rules
{
    /// <summary>
    /// Pure economy rules: weight roll, variant roll, value.
    /// </summary>
    public static class Economy
    {
        /// <summary>
        /// Deterministic weight roll on the log scale between the species' min
        /// and max with the mode pinned at typ (square-root ramps on either
        /// side); u01 ∈ [0,1] is supplied by the caller.
        /// </summary>
        public static float RollWeightKg(in SpeciesDef s, double u01)
        {
            // A MinKg of zero or less gives -infinity or NaN here; every species row has a
            // positive minimum.
            double logMin = Math.Log(s.MinKg);
            double logTyp = Math.Log(s.TypKg);
            double logMax = Math.Log(s.MaxKg);
            double span = logMax - logMin;
            // Also catches min > max.
            if (span <= 0.0) return s.TypKg; // degenerate (min == max) pins the weight
            // Mode position on [0,1]; e.g. Redfish at 1.5, 4 and 14 kg gives about 0.44.
            double at = (logTyp - logMin) / span; // u01 where the mode lands on logTyp
            double u = Math.Min(Math.Max(u01, 0.0), 1.0);
            // Inverse CDF of a triangular distribution in log space; u = 0 gives MinKg, u = at
            // gives TypKg, u = 1 gives MaxKg.
            double logX = u < at
                ? logMin + Math.Sqrt(u * span * (logTyp - logMin))
                : logMax - Math.Sqrt((1.0 - u) * span * (logMax - logTyp));
            return (float)Math.Exp(logX);
        }

        /// <summary>The deterministic weight field: integer grams. Totals summed
        /// in grams avoid floating-point drift.</summary>
        public static int KgToGrams(float kg) => (int)Math.Round(kg * 1000.0);
        /// <summary>
        /// Exact for any int; inputs are kept in grams, so no drift arises from summing.
        /// </summary>
        public static double GramsToKg(int grams) => grams / 1000.0;

        /// <summary>Variant ids.</summary>
        public const byte VariantCommon = 0;
        /// <summary>
        /// Values are passed around as bytes; an unknown byte counts as Common in both VariantMult
        /// and VariantName.
        /// </summary>
        public const byte VariantShiny = 1;
        public const byte VariantGolden = 2;
        public const byte VariantCursed = 3;

        /// <summary>Value multiplier: Common 1, Shiny 2, Golden 5, Cursed 10.</summary>
        public static double VariantMult(byte variant)
        {
            switch (variant)
            {
                case VariantShiny: return 2.0;
                case VariantGolden: return 5.0;
                case VariantCursed: return 10.0;
                default: return 1.0;
            }
        }

        /// <summary>Display prefix ("" for Common).</summary>
        public static string VariantName(byte variant)
        {
            switch (variant)
            {
                case VariantShiny: return "Shiny";
                case VariantGolden: return "Golden";
                case VariantCursed: return "Cursed";
                default: return "";
            }
        }

        /// <summary>Rarest first: u01 below 0.001 is Cursed, below 0.01 Golden,
        /// below 0.05 Shiny, else Common. u01 ∈ [0,1] is supplied by the caller.</summary>
        public static byte RollVariant(double u01)
        {
            // Bands: [0, 0.001) Cursed, [0.001, 0.01) Golden, [0.01, 0.05) Shiny, so 0.1%, 0.9%
            // and 4% of draws respectively.
            if (u01 < 0.001) return VariantCursed;
            if (u01 < 0.01) return VariantGolden;
            if (u01 < 0.05) return VariantShiny;
            return VariantCommon;
        }

        /// <summary>coins = max(1, round(value_per_kg × kg^1.1)) × variant mult
        /// (superlinear reward for bigger catches). weightG is int grams.</summary>
        public static long Value(ushort speciesId, int weightG, byte variant)
        {
            // Unknown species are worth nothing, not the 1-coin floor.
            if (!Species.TryGet(speciesId, out var d)) return 0;
            // Floors weight at 1 g so Pow never sees zero or a negative value.
            double kg = Math.Max(GramsToKg(weightG), 0.001);
            double coins = d.ValuePerKg * Math.Pow(kg, 1.1);
            // The floor is applied before the multiplier, so a tiny Cursed catch is still worth
            // 10. E.g. a 4 kg Redfish: 45 × 4^1.1 ≈ 205.
            return Math.Max(1, (long)Math.Round(coins)) * (long)VariantMult(variant);
        }

        /// <summary>Shortest plausible fight for a won catch of this weight:
        /// 500 ms + 800 ms × sqrt(kg).</summary>
        public static int MinFightMs(int weightG)
        {
            double kg = Math.Max(GramsToKg(weightG), 0.0);
            // E.g. 4 kg gives 500 + 1600 = 2100 ms; 0 g gives 500 ms.
            return (int)Math.Round(500.0 + 800.0 * Math.Sqrt(kg));
        }
    }
}
