using System;

namespace FishOrDie.Rules
{
    /// <summary>World species. Ids are the wire / species-cache / save key — append only,
    /// never reuse or renumber. Stats are placeholders: tune in play.
    /// Weights here are kilograms; the deterministic weight field is integer grams
    /// (see <c>Economy.KgToGrams</c>).</summary>
    public readonly struct SpeciesDef
    {
        /// <summary>
        /// Wire, species-cache and save key; Catch and Spots tables refer to species by this
        /// number.
        /// </summary>
        public readonly ushort Id;
        public readonly string Name;
        public readonly FishClass Class;
        public readonly float MinKg, TypKg, MaxKg; // weight range (kg) — placeholders
        public readonly int ValuePerKg;            // coins/kg sold — placeholders
        public readonly float HopMinS, HopMaxS;    // idle hop interval (s)
        public readonly float HopSpeed;            // idle hop speed (m/s)
        public readonly bool Lunges;               // big fish telegraph-lunge
        public readonly FishMethod Method;         // how this fish is caught
        public readonly bool Boss;
        public readonly string Key;                // asset folder name

        /// <summary>
        /// Values are stored as given; nothing here checks that minKg &lt;= typKg &lt;= maxKg,
        /// which RollWeightKg relies on.
        /// </summary>
        public SpeciesDef(ushort id, string name, FishClass cls,
            float minKg, float typKg, float maxKg, int valuePerKg,
            float hopMinS, float hopMaxS, float hopSpeed, bool lunges, FishMethod method, string key,
            bool boss = false)
        {
            Id = id; Name = name; Class = cls;
            MinKg = minKg; TypKg = typKg; MaxKg = maxKg; ValuePerKg = valuePerKg;
            HopMinS = hopMinS; HopMaxS = hopMaxS; HopSpeed = hopSpeed;
            Lunges = lunges; Method = method; Key = key; Boss = boss;
        }

        /// <summary>
        /// Every non-junk class attacks, so Nibblers fight too; only Junk is harmless.
        /// </summary>
        public bool Attacks => Class != FishClass.Junk;
    }

    public static class Species
    {
        /// <summary>
        /// Tarpon; Goliath Grouper (13) and Blue Marlin (19) are also flagged boss, so this names
        /// just one of them.
        /// </summary>
        public const ushort BossId = 7;
        /// <summary>
        /// Soggy Boot, the junk row present in every Catch and Spots pool.
        /// </summary>
        public const ushort JunkId = 25;

        // Idle cadence is class-banded: nibblers hop fast and often, tanks slow and lunge.
        private const FishClass N = FishClass.Nibbler, B = FishClass.Bruiser, T = FishClass.Tank, J = FishClass.Junk;

        // Order defines ids 1..N. Fields: id, name, class, minKg, typKg, maxKg, value/kg, hopMin, hopMax, hopSpeed, lunges, method, key.
        private const FishMethod Shore = FishMethod.Shore, Bottom = FishMethod.Bottom, Troll = FishMethod.Troll, Trawl = FishMethod.Trawl;
        /// <summary>
        /// Each entry's Id matches its position plus one, but lookups scan for Id rather than
        /// index, so order only matters for readability.
        /// </summary>
        public static readonly SpeciesDef[] All =
        {
            new SpeciesDef( 1, "Striped Mullet",    N, 0.3f,  0.8f,  2f,   18, 0.35f, 0.6f, 6.5f, false, Shore, "striped_mullet"),
            new SpeciesDef( 2, "Florida Pompano",   N, 0.5f,  1.2f,  3f,   35, 0.40f, 0.7f, 6.0f, false, Shore, "florida_pompano"),
            new SpeciesDef( 3, "Sheepshead",        N, 0.6f,  1.5f,  5f,   25, 0.40f, 0.7f, 5.5f, false, Shore, "sheepshead"),
            new SpeciesDef( 4, "Common Snook",      B, 1.5f,  4f,    12f,  50, 0.70f, 1.0f, 5.0f, false, Shore, "common_snook"),
            new SpeciesDef( 5, "Redfish",           B, 1.5f,  4f,    14f,  45, 0.80f, 1.1f, 4.8f, false, Shore, "redfish"),
            new SpeciesDef( 6, "Jack Crevalle",     B, 2f,   6f,    18f,  40, 0.70f, 1.0f, 5.2f, false, Shore, "jack_crevalle"),
            new SpeciesDef( 7, "Tarpon",            T, 20f,  45f,   120f, 120, 1.6f, 2.0f, 3.3f, true, Shore, "tarpon", boss: true),
            new SpeciesDef( 8, "Black Sea Bass",    N, 0.4f,  1f,    3.5f, 30, 0.40f, 0.7f, 5.5f, false, Bottom, "black_sea_bass"),
            new SpeciesDef( 9, "Gray Triggerfish",  N, 0.5f,  1.5f,  5.5f, 35, 0.40f, 0.7f, 5.5f, false, Bottom, "gray_triggerfish"),
            new SpeciesDef(10, "Hogfish",           B, 1f,    3f,    10f,  60, 0.80f, 1.1f, 4.8f, false, Bottom, "hogfish"),
            new SpeciesDef(11, "Red Snapper",       B, 1.5f,  5f,    15f,  55, 0.70f, 1.0f, 5.0f, false, Bottom, "red_snapper"),
            new SpeciesDef(12, "Greater Amberjack", T, 8f,  20f,   60f,  70, 1.4f, 1.8f, 3.6f, true, Bottom, "greater_amberjack"),
            new SpeciesDef(13, "Goliath Grouper",   T, 40f,  80f,   180f, 110, 1.7f, 2.1f, 3.0f, true, Bottom, "goliath_grouper", boss: true),
            new SpeciesDef(14, "Spanish Mackerel",  N, 0.5f, 1.5f,   4f,  30, 0.35f,0.6f, 6.5f, false, Troll, "spanish_mackerel"),
            new SpeciesDef(15, "Mahi-Mahi",         B, 3f,   9f,    25f,  65, 0.70f, 1.0f, 5.2f, false, Troll, "mahi_mahi"),
            new SpeciesDef(16, "Wahoo",             T, 8f,  18f,   45f,  80, 1.3f, 1.7f, 3.8f, true, Troll, "wahoo"),
            new SpeciesDef(17, "Yellowfin Tuna",    T, 10f,  25f,   70f,  90, 1.4f, 1.8f, 3.6f, true, Troll, "yellowfin_tuna"),
            new SpeciesDef(18, "Sailfish",          T, 15f,  30f,   55f, 100, 1.4f, 1.8f, 3.6f, true, Troll, "sailfish"),
            new SpeciesDef(19, "Blue Marlin",       T, 50f, 100f,   200f, 150, 1.7f, 2.1f, 3.1f, true, Troll, "blue_marlin", boss: true),
            new SpeciesDef(20, "Southern Flounder", N, 0.4f, 1f,     3f,  30, 0.45f, 0.75f, 5.0f, false, Trawl, "southern_flounder"),
            new SpeciesDef(21, "White Shrimp",      N, 0.01f, 0.02f, 0.05f, 200, 0.30f, 0.50f, 7.0f, false, Trawl, "white_shrimp"),
            new SpeciesDef(22, "Atlantic Menhaden", N, 0.1f,  0.3f,  0.6f, 20, 0.30f, 0.55f, 7.0f, false, Trawl, "atlantic_menhaden"),
            new SpeciesDef(23, "Atlantic Croaker",  N, 0.1f,  0.4f,  1f,  25, 0.30f, 0.55f, 6.5f, false, Trawl, "atlantic_croaker"),
            new SpeciesDef(24, "Longfin Squid",     N, 0.05f, 0.15f, 0.4f, 60, 0.30f, 0.55f, 6.5f, false, Trawl, "longfin_squid"),
            new SpeciesDef(25, "Soggy Boot",        J, 0.5f,  1f,    2f,    1, 0f, 0f, 0f, false, FishMethod.Any, "soggy_boot"),
            new SpeciesDef(26, "Tyre",              J, 5f,    8f,    12f,   1, 0f, 0f, 0f, false, Trawl, "tyre"),
        };

        /// <summary>
        /// Linear scan over 26 entries; fine at this size and independent of array order. On a miss
        /// def is the default struct, with a null Name and Key.
        /// </summary>
        public static bool TryGet(ushort id, out SpeciesDef def)
        {
            foreach (var d in All) if (d.Id == id) { def = d; return true; }
            def = default; return false;
        }

        /// <summary>Returns the species or throws — callers that hold an id
        /// know it is valid.</summary>
        public static SpeciesDef Get(ushort id)
        {
            if (TryGet(id, out var d)) return d;
            throw new ArgumentOutOfRangeException(nameof(id), $"unknown species {id}");
        }

        /// <summary>
        /// Same linear scan as TryGet, discarding the definition.
        /// </summary>
        public static bool Exists(ushort id) => TryGet(id, out _);
    }

    /// <summary>How a species is caught. Values are saved and sent on the
    /// wire — append only.</summary>
    public enum FishMethod : byte
    {
        /// <summary>
        /// Any is also the "no method" value that Angling.Classify leaves behind on failure.
        /// </summary>
        Any = 0, Shore = 1, Bottom = 2, Troll = 3, Trawl = 4,
    }

    public static class Catch
    {
        /// <summary>One weighted row of a (method, band) species pool.</summary>
        public readonly struct Entry
        {
            public readonly ushort SpeciesId;
            public readonly int Weight;
            public Entry(ushort speciesId, int weight)
            {
                SpeciesId = speciesId; Weight = weight;
            }
        }

        // Per (method, band) weighted pools; junk is present in each.
        private static readonly Entry[] ShoreShallow =
        {
            new Entry(1, 35), new Entry(2, 28), new Entry(3, 22), new Entry(5, 8), new Entry(25, 7),
        };

        /// <summary>
        /// Weights sum to 96 here, not 100; Roll divides by the actual sum, so weights are relative
        /// and need not total 100.
        /// </summary>
        private static readonly Entry[] ShoreMid =
        {
            new Entry(4, 22), new Entry(5, 22), new Entry(6, 20), new Entry(3, 10), new Entry(8, 8), new Entry(9, 6), new Entry(7, 3), new Entry(25, 5),
        };

        private static readonly Entry[] BottomMid =
        {
            new Entry(8, 30), new Entry(9, 25), new Entry(10, 20), new Entry(11, 17), new Entry(25, 5),
        };

        private static readonly Entry[] BottomDeep =
        {
            new Entry(11, 30), new Entry(12, 28), new Entry(10, 15), new Entry(9, 10), new Entry(13, 3), new Entry(25, 4),
        };

        private static readonly Entry[] TrollDeep =
        {
            new Entry(14, 30), new Entry(15, 25), new Entry(16, 15), new Entry(17, 15), new Entry(18, 10), new Entry(19, 2), new Entry(25, 3),
        };

        /// <summary>
        /// Returns the shared static array, so callers must not write into it. Null means no pool
        /// exists for this pair; Trawl and Any always return null.
        /// </summary>
        public static Entry[] Table(FishMethod method, DepthBand band)
        {
            switch (method)
            {
                case FishMethod.Shore:
                    return band == DepthBand.Shallow ? ShoreShallow : band == DepthBand.Mid ? ShoreMid : null;
                case FishMethod.Bottom:
                    return band == DepthBand.Mid ? BottomMid : band == DepthBand.Deep ? BottomDeep : null;
                case FishMethod.Troll:
                    // Troll only has a Deep pool, matching Classify, which only returns Troll in
                    // deep water.
                    return band == DepthBand.Deep ? TrollDeep : null; // needs speed AND open water
                default:
                    return null; // nothing bites
            }
        }

        /// <summary>
        /// True exactly where Roll would not throw.
        /// </summary>
        public static bool Exists(FishMethod method, DepthBand band) => Table(method, band) != null;

        /// <summary>Species that bite both off the pier and on the reef.</summary>
        public static readonly ushort[] PierReefCrossover = { 8, 9 };

        /// <summary>Weighted roll within a method's band pool. Clamped to the
        /// last entry; u01 outside [0,1) pins to the ends.</summary>
        public static ushort Roll(FishMethod method, DepthBand band, double u01)
        {
            // Null tables throw rather than return junk, so callers should check Exists or use
            // Classify first.
            var table = Table(method, band);
            if (table == null) throw new ArgumentOutOfRangeException(nameof(method), $"nothing bites for {method} in {band}");
            int total = 0;
            foreach (var e in table) total += e.Weight;
            // Upper clamp keeps r strictly below total so the loop always hits an entry; e.g. with
            // total 100 and u01 = 1.0, r = 99.9999 selects the last row. A NaN u01 does not pin to
            // either end.
            double r = Math.Min(Math.Max(u01, 0.0), 0.999999) * total; // clamp off both ends
            int acc = 0;
            for (int i = 0; i < table.Length; i++)
            {
                acc += table[i].Weight;
                if (r < acc) return table[i].SpeciesId;
            }
            // Only reached if every weight is zero or negative, or r is NaN.
            return table[table.Length - 1].SpeciesId;
        }
    }

    /// <summary>Where you are decides how you fish: ashore or aboard, boat
    /// speed and depth band. Stateless rules — the server owns the state.</summary>
    public static class Angling
    {
        /// <summary>
        /// Speeds from 1 up to 2 m/s fall between bottom fishing and trolling, so Classify refuses
        /// there.
        /// </summary>
        public const float BottomMaxSpeedMps = 1f;   // below this the boat is drifting: bottom fishing
        public const float TrollMinSpeedMps = 2f;    // trolling needs way on
        public const float TrollMaxSpeedMps = 7f;
        public const float TrollCruiseMps = 5f;      // sweet spot
        public const float ShoreReachM = 110f;       // shore reach (m)
        public const float MaxLineM = 60f;           // furthest a lure may be from its caster
        public const float TrollLineM = 22f;         // trolling line length (m)
        public const float TrollMinAsternM = 8f;     // lure must trail at least this far behind
        /// <summary>
        /// cos 45° is about 0.707, so 0.7 gives a cone slightly wider than ±45°.
        /// </summary>
        public const float TrollConeCos = 0.7f;      // cone astern ≈ ±45°

        /// <summary>Which method applies here, if any.</summary>
        public static bool Classify(bool aboardBoat, float boatSpeed, bool hasTrollingGear,
                                    DepthBand band,
                                    out FishMethod method)
        {
            // Failure paths leave method as Any.
            method = FishMethod.Any;
            // Dry land: nothing to fish.
            if (band == DepthBand.Land) return false;
            if (!aboardBoat)
            {
                // From land only Shallow and Mid bite; Deep is refused as too deep.
                if (band == DepthBand.Shallow || band == DepthBand.Mid) { method = FishMethod.Shore; return true; }
                return false;
            }
            // A negative speed is refused outright instead of being treated as drifting.
            if (boatSpeed < 0f) return false;
            if (boatSpeed < BottomMaxSpeedMps)
            {
                // Anchored/drifting: only mid and deep water hold fish.
                if (band == DepthBand.Mid || band == DepthBand.Deep) { method = FishMethod.Bottom; return true; }
                return false;
            }
            // Inclusive at both ends: exactly 2 and exactly 7 m/s troll. Trolling gear is needed
            // even to get the gear-less refusal right in Refusal.
            if (hasTrollingGear && band == DepthBand.Deep && boatSpeed >= TrollMinSpeedMps && boatSpeed <= TrollMaxSpeedMps)
            { method = FishMethod.Troll; return true; }
            return false;
        }

        /// <summary>Refusal text for a failed bite the way it failed —
        /// derived from the same rules as Classify.
        /// Empty when there's a method.</summary>
        public static string Refusal(bool aboardBoat, float boatSpeed, bool hasTrollingGear, DepthBand band)
        {
            // Calls Classify first so the text never disagrees with it; the checks below only
            // order the reasons.
            if (Classify(aboardBoat, boatSpeed, hasTrollingGear, band, out _)) return "";
            if (band == DepthBand.Land) return "that's dry land — cast into the water";
            // Ashore only Land or Deep fail, and Land was handled above, so this must be Deep.
            if (!aboardBoat) return "too deep to fish from here";
            // Drifting boats fail only in Shallow water.
            if (boatSpeed < BottomMaxSpeedMps) return "too shallow here — take the boat out past the reef";
            // Past here the boat is moving at 1 m/s or more.
            if (!hasTrollingGear) return "stop the boat to fish — or buy a trolling rig";
            if (band != DepthBand.Deep) return "troll in deep water, well out from the island";
            // Deep, geared and moving yet refused, so speed is below 2 or above 7 m/s; a NaN speed
            // also lands here as too fast.
            return boatSpeed < TrollMinSpeedMps ? "too slow to troll — speed up a little" : "too fast to troll — ease off";
        }

        /// <summary>Human area for a caught fish — display-only.</summary>
        public static string Label(FishMethod method, DepthBand band)
        {
            switch (method)
            {
                // Any band other than Mid, Deep included, reads as shallows.
                case FishMethod.Shore: return band == DepthBand.Mid ? "deeper water off the pier" : "shallows";
                case FishMethod.Bottom: return band == DepthBand.Deep ? "deep water — bottom fishing" : "the reef — bottom fishing";
                case FishMethod.Troll: return "trolling";
                default: return "";
            }
        }

        /// <summary>Land check: within 110 m (xz) of the island centre.</summary>
        public static bool OnIsland(float px, float pz, float ox, float oz)
        {
            float dx = px - ox, dz = pz - oz;
            // Inclusive; compares squared distances to avoid a square root.
            return dx * dx + dz * dz <= ShoreReachM * ShoreReachM;
        }

        /// <summary>Planar speed. Vertical velocity (waves) is
        /// not the boat going somewhere.</summary>
        public static float Speed(float vx, float vz) => (float)Math.Sqrt(vx * vx + vz * vz);

        /// <summary>A lure counts only within MaxLineM (xz) of its caster.</summary>
        public static bool WithinLine(float px, float pz, float lureX, float lureZ)
        {
            // Inclusive at exactly 60 m.
            float dx = lureX - px, dz = lureZ - pz;
            return dx * dx + dz * dz <= MaxLineM * MaxLineM;
        }

        /// <summary>A trolled lure must trail behind a moving boat: at least
        /// TrollMinAsternM away and inside the cone astern of its heading.
        /// A stationary boat has no astern at all.</summary>
        public static bool LureAstern(float px, float pz, float vx, float vz, float lureX, float lureZ)
        {
            float spd = Speed(vx, vz);
            // Written as !(spd > ε) so a NaN speed also counts as stationary.
            if (!(spd > 0.001f)) return false;
            float dx = lureX - px, dz = lureZ - pz;
            float dist = (float)Math.Sqrt(dx * dx + dz * dz);
            if (dist < TrollMinAsternM) return false;
            // Dot product of the offset with the unit heading, negated: positive means behind.
            // E.g. boat heading +x at 5 m/s, lure at dx = -10, dz = 0 gives astern = 10.
            float astern = -((dx * vx + dz * vz) / spd); // distance behind the boat along its heading
            // astern/dist is the cosine to straight astern; requiring at least 0.7 keeps the lure
            // within the cone.
            return astern >= TrollConeCos * dist;
        }
    }
}
