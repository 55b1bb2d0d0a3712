using System;
using FishOrDie.Core.Net;
using FishOrDie.Rules;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>Startup switches, from Unity command-line arguments. Needed because
    /// the game is launched headless by scripts, where a menu click is not an
    /// option.</summary>
    public static class LaunchArgs
    {
        static bool _parsed;
        public static string Name;
        public static bool AutoWorld;          // start straight on the overworld
        public static uint? Seed;              // optional world seed
        public static float ShotIntervalS;     // >0: screenshot to disk every N seconds
        public static bool AutoFish;           // start on water and run the fishing loop
        public static bool FpsLog;             // log average frame time every 5 s
        public static bool ShowFps;            // on-screen fps counter
        public static bool Touch;              // touch input
        public static string Watch;            // a watch link (-watch)
        public static int WinSlot, WinSlots;   // grid placement when several instances run at once
        public static string IslandFile;       // write the entered island's seed here

        const string ModePref = "fod.servermode";

        public static void Parse()
        {
            // Idempotent because GameSession, ScreenshotService and WindowPlacer each call it;
            // later calls keep the first result.
            if (_parsed) return;
            _parsed = true;

            // Server mode starts as the saved choice: cloud by default on mobile,
            // offline elsewhere. A saved "local" becomes cloud.
            Mode = ParseMode(PlayerPrefs.GetString(
                ModePref,
                Application.isMobilePlatform ? "cloud" : "offline"));
            // A saved Local choice is never restored; only -server local on the command line
            // selects it.
            if (Mode == ServerMode.Local) Mode = ServerMode.Cloud;
            string[] a;
            try { a = Environment.GetCommandLineArgs(); }
            catch { return; }

            // Switches are matched case-insensitively. A switch that takes a value skips the next
            // argument, even when the value is missing or invalid.
            for (int i = 0; i < a.Length; i++)
            {
                string k = a[i].ToLowerInvariant();
                string v = i + 1 < a.Length ? a[i + 1] : null;
                switch (k)
                {
                    case "-offline": Mode = ServerMode.Offline; break;
                    case "-server":
                        // Any other value after -server leaves the mode unchanged but is still
                        // skipped.
                        if (v == "cloud") Mode = ServerMode.Cloud;
                        else if (v == "local") Mode = ServerMode.Local;
                        i++; break;
                    case "-name":    Name = v; i++; break;
                    case "-world":   AutoWorld = true; break;
                    case "-seed":    if (!string.IsNullOrWhiteSpace(v)) Seed = WorldGrid.SeedFromText(v); i++; break;
                    // A value that does not parse leaves ShotIntervalS at 0, which turns periodic
                    // shots off.
                    case "-shot":    float.TryParse(v, out ShotIntervalS); i++; break;
                    case "-stdbprofile": Profile = v ?? Profile; i++; break;
                    case "-autofish": AutoFish = true; break;
                    case "-fpslog":   FpsLog = true; break;
                    case "-fps":      ShowFps = true; break;
                    case "-touch":    Touch = true; break;
                    case "-watch":    Watch = v; i++; break;
                    case "-roomfile":
                    case "-islandfile": IslandFile = v; i++; break;
                    case "-winslot":
                        if (v != null) {
                            string[] p = v.Split(':');
                            // Expects "slot:count", for example "1:4"; anything else leaves both
                            // at 0, and WindowPlacer then does nothing.
                            if (p.Length == 2 && int.TryParse(p[0], out int s) && int.TryParse(p[1], out int n)) { WinSlot = s; WinSlots = n; }
                        }
                        i++; break;
                }
            }
        }

        /// <summary>Remember the player's server-mode choice between launches.</summary>
        public static void RememberMode(ServerMode mode)
        {
            PlayerPrefs.SetString(ModePref, mode switch
            {
                ServerMode.Cloud => "cloud",
                ServerMode.Local => "local",
                _ => "offline"
            });
        }

        static ServerMode ParseMode(string s) => s switch
        {
            "local" => ServerMode.Local,
            "cloud" => ServerMode.Cloud,
            _ => ServerMode.Offline
        };

        public static ServerMode Mode = ServerMode.Offline;
        public static string Profile = "default";
    }
}
