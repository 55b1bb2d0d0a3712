/*
 * Builds share links that point at a player or at an island seed, and parses such links, or a bare
 * player id, back into a Target.
 */
using System;
using System.Globalization;
using FishOrDie.Rules;

namespace FishOrDie.Core.Net
{
    public static class WatchLink
    {
        public const string Host = "play.example";
        public static readonly bool HasRealDomain = !Host.EndsWith(".example.com", StringComparison.Ordinal);

        public struct Target
        {
            public ulong PlayerId;
            public uint? Seed;
            /// <summary>
            /// A target is empty only when it has neither a player id nor a seed.
            /// </summary>
            public bool IsEmpty => PlayerId == 0 && Seed == null;
        }

        public static string ForPlayer(ulong playerId) => "https://" + Host + "/w/" + playerId.ToString(CultureInfo.InvariantCulture);

        public static string ForIsland(uint seed) => "https://" + Host + "/w/0?seed=" + seed.ToString(CultureInfo.InvariantCulture);

        public static bool TryParse(string url, out Target t)
        {
            t = default;
            if (string.IsNullOrWhiteSpace(url)) return false;
            string s = url.Trim();
            // A bare nonzero number is taken as a player id; 0 falls through to link parsing.
            if (ulong.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out ulong bare) && bare != 0) { t.PlayerId = bare; return true; }
            int scheme = s.IndexOf("://", StringComparison.Ordinal);
            // Dropping the scheme and then any fragment leaves the host, path and query.
            if (scheme >= 0) s = s.Substring(scheme + 3);
            int part = s.IndexOf('#');
            if (part >= 0) s = s.Substring(0, part);
            string path = s, query = "";
            int q = s.IndexOf('?');
            if (q >= 0) { path = s.Substring(0, q); query = s.Substring(q + 1); }
            string[] segs = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // Only the segment right after the first w is read; a non-numeric one leaves PlayerId
            // at 0.
            for (int i = 0; i + 1 < segs.Length; i++)
                if (segs[i].Equals("w", StringComparison.OrdinalIgnoreCase))
                {
                    if (ulong.TryParse(segs[i + 1], NumberStyles.None, CultureInfo.InvariantCulture, out ulong id)) t.PlayerId = id;
                    break;
                }
            if (query.Length > 0)
                foreach (string kv in query.Split('&'))
                {
                    // Entries with nothing after seed= are skipped, and a later seed entry
                    // overwrites an earlier one.
                    if (kv.Length <= 5 || !kv.StartsWith("seed=", StringComparison.OrdinalIgnoreCase)) continue;
                    string name = Uri.UnescapeDataString(kv.Substring(5)).Trim();
                    // The unescaped text goes to WorldGrid.SeedFromText rather than being parsed
                    // as a number, so the numeric seed that ForIsland writes comes back through
                    // that method.
                    if (name.Length > 0) t.Seed = WorldGrid.SeedFromText(name);
                }
            return !t.IsEmpty;
        }
    }
}
