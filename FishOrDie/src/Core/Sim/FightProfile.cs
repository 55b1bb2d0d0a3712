using FishOrDie.Rules;

namespace FishOrDie.Core.Sim
{
    /// <summary>How a hooked fish fights: pull power, run speed and fighting style.
    /// Run lengths, leap chance and run depth follow from the style.</summary>
    public readonly struct FightProfile
    {
        public readonly float Power;
        public readonly float RunSpeedMps;
        public readonly FightStyle Style;

        /// <summary>
        /// Single-letter aliases keep the species table below to one readable line per entry.
        /// </summary>
        private const FightStyle R = FightStyle.Runner;
        private const FightStyle B = FightStyle.Bulldog;
        private const FightStyle J = FightStyle.Jumper;
        private const FightStyle D = FightStyle.DeadWeight;

        /// <summary>Load rating of the starter rod, newtons.</summary>
        public const float StarterRodN = 110f;
        /// <summary>Load rating of the trolling rig, newtons.</summary>
        public const float TrollingRigN = 450f;

        public FightProfile(float power, float runSpeedMps, FightStyle style)
        {
            Power = power;
            RunSpeedMps = runSpeedMps;
            Style = style;
        }

        /// <summary>Chance the fish leaps: high for jumpers, some for runners, none otherwise.</summary>
        public float LeapChance => Style == J ? 0.8f : Style == R ? 0.25f : 0f;

        /// <summary>Shortest run, seconds.</summary>
        public float RunMinS => Style == R ? 1.2f : Style == B ? 0.4f : 0.8f;

        /// <summary>Longest run, seconds.</summary>
        public float RunMaxS => Style == R ? 2.8f : Style == B ? 1f : 1.8f;

        /// <summary>How deep the fish dives on a run, metres.</summary>
        public float RunDepthM => Style == B ? 0.6f : 0.25f;

        /// <summary>
        /// Shorthand constructor so each table row reads as power, run speed, style.
        /// </summary>
        private static FightProfile P(float power, float speed, FightStyle style)
            => new FightProfile(power, speed, style);

        /// <summary>The profile of a species; unknown species fall back to their class.</summary>
        public static FightProfile For(ushort speciesId)
        {
            // Species 25 and 26 are dead weight and never run. Other ids not listed take their
            // class profile, and ids with no species entry fight as a Bruiser.
            switch (speciesId)
            {
                case 1: return P(0.7f, 2.5f, R);
                case 2: return P(1f, 3f, R);
                case 3: return P(0.8f, 1.5f, B);
                case 4: return P(1.1f, 2.5f, J);
                case 5: return P(1f, 2f, B);
                case 6: return P(1.4f, 2.5f, B);
                case 7: return P(1.3f, 3f, J);
                case 8: return P(0.8f, 1.5f, B);
                case 9: return P(0.9f, 1.5f, B);
                case 10: return P(0.8f, 1.5f, B);
                case 11: return P(1f, 2f, B);
                case 12: return P(1.5f, 2.5f, B);
                case 13: return P(1.2f, 1.2f, B);
                case 14: return P(1.1f, 4f, R);
                case 15: return P(1.2f, 3.5f, J);
                case 16: return P(1.4f, 6f, R);
                case 17: return P(1.6f, 4f, R);
                case 18: return P(1.2f, 5f, J);
                case 19: return P(1.5f, 4.5f, J);
                case 20: return P(0.5f, 1f, B);
                case 21: return P(0.3f, 1f, R);
                case 22: return P(0.6f, 2f, R);
                case 23: return P(0.7f, 1.5f, B);
                case 24: return P(0.5f, 2f, R);
                case 25:
                case 26:
                    return P(0f, 0f, D);
                default:
                    // Species.TryGet failing, for example on an id with no definition, still gives
                    // a usable profile rather than throwing.
                    return Species.TryGet(speciesId, out SpeciesDef def)
                        ? ForClass(def.Class)
                        : ForClass(FishClass.Bruiser);
            }
        }

        /// <summary>The profile of a fish class.</summary>
        public static FightProfile ForClass(FishClass cls)
        {
            // Junk is handled before the switch, so it never reaches the Bruiser default.
            if (cls == FishClass.Junk) return P(0f, 0f, D);
            switch (cls)
            {
                case FishClass.Tank: return P(1.4f, 3f, B);
                case FishClass.Nibbler: return P(0.8f, 2f, R);
                default: return P(1f, 2f, B);
            }
        }

        /// <summary>Load rating of a rod item, newtons.</summary>
        public static float RodRatedN(ushort rodItemId)
            => rodItemId == Shop.TrollingRigId ? TrollingRigN : StarterRodN;
    }
}
