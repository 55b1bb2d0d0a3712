/*
 * Picks which live player a spectator watches, where live means Connected. Choose keeps the wanted
 * player when it can and otherwise makes a weighted random pick, while Step cycles through live
 * players in id order. Both return 0 for no player and honour an optional skip set.
 */
using System;
using System.Collections.Generic;

namespace FishOrDie.Core.Net
{
    public static class SpectatorPolicy
    {
        public static bool IsLive(in WorldPlayer p) => p.Connected;

        public static ulong Choose(IReadOnlyList<WorldPlayer> roster, ulong wanted, ulong wantedIslandId, ICollection<ulong> skip, Random rng)
        {
            if (roster == null || roster.Count == 0) return 0;
            // The wanted player is kept only if nonzero, not skipped, present in the roster and
            // connected.
            if (wanted != 0 && !Skipped(skip, wanted) && Find(roster, wanted, out WorldPlayer live) && IsLive(in live)) return wanted;
            var ids = new List<ulong>();
            var weights = new List<double>();
            double sum = 0;
            for (int i = 0; i < roster.Count; i++)
            {
                WorldPlayer p = roster[i];
                if (!IsLive(in p) || Skipped(skip, p.PlayerId)) continue;
                // Docked weight is the number of live players docked on the same island, counting
                // this player; for example, three live players docked together each weigh 3, so
                // their island totals 9 against 0.5 for each player at sea.
                double w = p.AtSea ? 0.5 : Math.Max(1, DockedLive(roster, p.IslandId));
                // Docked players on the wanted island get four times their weight.
                if (wantedIslandId != 0 && p.IslandId == wantedIslandId && !p.AtSea) w *= 4;
                ids.Add(p.PlayerId);
                weights.Add(w);
                sum += w;
            }
            if (ids.Count == 0) return 0;
            // A null rng falls back to a new Random; r lies in [0, sum), and subtracting weights
            // in turn finds the bucket it falls in.
            double r = (rng ?? new Random()).NextDouble() * sum;
            for (int i = 0; i < ids.Count; i++)
            {
                r -= weights[i];
                if (r <= 0) return ids[i];
            }
            // Reached only if rounding leaves r slightly above zero after the last weight.
            return ids[ids.Count - 1];
        }

        public static ulong Step(IReadOnlyList<WorldPlayer> roster, ulong current, int dir, ICollection<ulong> skip)
        {
            List<ulong> ids = LiveIds(roster, skip);
            if (ids.Count == 0) return 0;
            int i = ids.IndexOf(current);
            // A current id that is unknown or skipped restarts at the lowest live id.
            if (i < 0) return ids[0];
            int n = ids.Count;
            // Only the sign of dir counts, and the double modulo wraps negatives: with n = 3, i =
            // 0 and dir = -1, ((-1 % 3) + 3) % 3 = 2, the last id; dir 0 returns current.
            return ids[(((i + Math.Sign(dir)) % n) + n) % n];
        }

        public static int LiveCount(IReadOnlyList<WorldPlayer> roster)
        {
            int n = 0;
            if (roster == null) return 0;
            for (int i = 0; i < roster.Count; i++) { WorldPlayer p = roster[i]; if (IsLive(in p)) n++; }
            return n;
        }

        private static List<ulong> LiveIds(IReadOnlyList<WorldPlayer> roster, ICollection<ulong> skip)
        {
            var ids = new List<ulong>();
            if (roster == null) return ids;
            for (int i = 0; i < roster.Count; i++) { WorldPlayer p = roster[i]; if (IsLive(in p) && !Skipped(skip, p.PlayerId)) ids.Add(p.PlayerId); }
            // Sorting makes Step follow id order rather than roster order.
            ids.Sort();
            return ids;
        }

        private static bool Skipped(ICollection<ulong> skip, ulong id) => skip != null && skip.Contains(id);

        private static bool Find(IReadOnlyList<WorldPlayer> roster, ulong id, out WorldPlayer p)
        {
            for (int i = 0; i < roster.Count; i++) if (roster[i].PlayerId == id) { p = roster[i]; return true; }
            p = default; return false;
        }

        private static int DockedLive(IReadOnlyList<WorldPlayer> roster, ulong islandId)
        {
            int n = 0;
            for (int i = 0; i < roster.Count; i++) { WorldPlayer p = roster[i]; if (IsLive(in p) && !p.AtSea && p.IslandId == islandId) n++; }
            return n;
        }
    }
}
