using System;

namespace FishOrDie.Rules
{
    /// <summary>
    /// Pure combat rules: one HP bar, no lives, real respawn.
    /// </summary>
    public static class FishCombat
    {
        /// <summary>Authoritative max HP. One bar, no lives.</summary>
        public const int PlayerMaxHp = 100;

        /// <summary>Cooldown between accepted contact hits (anti-stacking).</summary>
        public const int ContactCooldownMs = 400;

        /// <summary>Respawn latency after dying.</summary>
        public const int RespawnDelayMs = 5000;

        /// <summary>Per-hit contact damage cap.</summary>
        public const int MaxContactDamage = 40;

        /// <summary>Fish HP cap.</summary>
        public const int MaxFishHp = 600;

        /// <summary>Per-class multiplier.</summary>
        public static double ClassMult(FishClass c)
        {
            // Junk scores 0 here but MaxHp and ContactDamage both return before using it.
            switch (c)
            {
                case FishClass.Nibbler: return 0.8;
                case FishClass.Bruiser: return 1.0;
                case FishClass.Tank:    return 1.4;
                default:                return 0.0; // Junk
            }
        }

        /// <summary>
        /// HP = round((12 + 10·kg^0.7) × class mult), clamped to 1..MaxFishHp (junk 1).
        /// weightG is int grams.
        /// </summary>
        public static int MaxHp(ushort speciesId, int weightG)
        {
            // Unknown species get 1 HP instead of throwing.
            if (!Species.TryGet(speciesId, out var d)) return 1;
            if (d.Class == FishClass.Junk) return 1;
            // Negative grams clamp to 0 kg, giving the 12 HP base before the multiplier.
            double kg = Math.Max(Economy.GramsToKg(weightG), 0.0);
            double baseHp = 12.0 + 10.0 * Math.Pow(kg, 0.7);
            // E.g. a 4 kg Bruiser: 4^0.7 ≈ 2.64, so 12 + 26.4 = 38.4, giving 38 HP; a 200 kg Tank
            // is about 577.
            return (int)Math.Min(Math.Max(Math.Round(baseHp * ClassMult(d.Class)), 1.0), MaxFishHp);
        }

        /// <summary>
        /// Damage one bump deals: round((4 + 3·sqrt(kg)) × class mult), clamped
        /// to 0..MaxContactDamage (junk 0).
        /// </summary>
        public static int ContactDamage(ushort speciesId, int weightG)
        {
            // Unknown species deal no damage instead of throwing.
            if (!Species.TryGet(speciesId, out var d)) return 0;
            if (d.Class == FishClass.Junk) return 0;
            double kg = Math.Max(Economy.GramsToKg(weightG), 0.0);
            double dmg = (4.0 + 3.0 * Math.Sqrt(kg)) * ClassMult(d.Class);
            // E.g. a 100 kg Tank: (4 + 30) × 1.4 = 47.6, clamped to 40.
            return (int)Math.Min(Math.Max(Math.Round(dmg), 0.0), MaxContactDamage);
        }
    }
}
