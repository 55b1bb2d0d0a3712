/*
 * Decides whether a running version is older than a required minimum; blank or unparsable input on
 * either side never counts as too old.
 */
using System;

namespace FishOrDie.Core.Net
{
    public static class VersionGate
    {
        public const string UpdateMessage = "update required — get the latest Fish or Die";

        public static string UpdateUrl(string platform) => "https://" + WatchLink.Host + "/get/" + platform;

        public static bool IsTooOld(string running, string minVersion)
        {
            if (string.IsNullOrWhiteSpace(minVersion) || string.IsNullOrWhiteSpace(running)) return false;
            if (!Version.TryParse(Normalise(running), out Version r) || !Version.TryParse(Normalise(minVersion), out Version m)) return false;
            return r < m;
        }

        /// <summary>
        /// Pads to at least three parts so Version.TryParse accepts a bare major number: 2 becomes
        /// 2.0.0, and 1.4 becomes 1.4.0, which then compares below 1.4.1.
        /// </summary>
        private static string Normalise(string v)
        {
            v = v.Trim();
            int dots = 0;
            foreach (char c in v) if (c == '.') dots++;
            for (; dots < 2; dots++) v += ".0";
            return v;
        }
    }
}
