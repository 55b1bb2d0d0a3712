/*
 * Runs developer console commands by name, matched without regard to case. The static constructor
 * registers each name with its help text and handler. Run splits a typed line into tokens, looks
 * up the first one and passes every token to its handler, whose returned string is the reply.
 * Handlers reach the game through the session's server or the local player's FishingController and
 * report a status instead of throwing when either is absent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using FishOrDie.Net;
using FishOrDie.Rules;
using FishOrDie.Core.Net;
using FishOrDie.Core.Sim;

namespace FishOrDie.Gameplay
{
    public class DebugCheats : MonoBehaviour
    {
    }

    /// <summary>
    /// Console commands: the fps overlay, line reset, island travel, respawn and server info.
    /// </summary>
    public static class DevCommands
    {
        /// <summary>
        /// Run receives the whole token array, with the command name at index 0, so arguments start
        /// at index 1.
        /// </summary>
        struct Command { public string Help; public Func<string[], string> Run; }
        static readonly Dictionary<string, Command> Commands
            = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);

        static DevCommands()
        {
            Add("help", "this list", _ => Help());
            Add("info", "server, player and version", _ => ServerLine());
            Add("fps", "toggle the fps / server overlay (also F7)", _ =>
            {
                PerfOverlay.Toggle();
                return PerfOverlay.Shown ? "overlay on" : "overlay off";
            });
            Add("reset", "reel the line in now, wherever it is stuck (also R, RB, or the ✕ above the right stick; see Controls)", _ => ResetLine());
            Add("island", "island <seed|name>: go to that island", a => GoTo(a));
            Add("respawn", "respawn if dead", _ => { Server()?.Respawn(); return "respawn requested"; });
        }

        /// <summary>
        /// Registering a name twice replaces the earlier entry rather than throwing.
        /// </summary>
        static void Add(string name, string help, Func<string[], string> run)
            => Commands[name] = new Command { Help = help, Run = run };

        public static string Run(string line)
        {
            // A null char array splits on any whitespace, and RemoveEmptyEntries drops repeated
            // spaces; a null or blank line returns an empty reply.
            var tok = (line ?? "").Trim().Split(default(char[]), StringSplitOptions.RemoveEmptyEntries);
            if (tok.Length == 0) return "";
            if (!Commands.TryGetValue(tok[0], out var c)) return "unknown command '" + tok[0] + "' — try help";
            // A handler's exception becomes a reply such as "island failed: …" and does not reach
            // the console.
            try { return c.Run(tok); } catch (Exception e) { return tok[0] + " failed: " + e.Message; }
        }

        static string Help()
        {
            var sb = new StringBuilder();
            foreach (var kv in Commands) sb.Append(kv.Key).Append(" — ").Append(kv.Value.Help).Append('\n');
            return sb.ToString().TrimEnd();
        }

        static IGameServer Server() => GameSession.I != null ? GameSession.I.Server : null;

        public static string ServerLine()
        {
            var s = Server();
            string name = s == null ? "no server"
                : s is SpacetimeGameServer p ? p.Config.Label + " " + p.Config.Database + " · " + s.State.ToString().ToLowerInvariant()
                : s is SpectatorGameServer sp ? sp.Config.Label + " " + sp.Config.Database + " · spectating"
                : "offline";
            // Player id 0 counts as no local player, so the id part is left out.
            var id = s == null || s.LocalPlayerId == 0 ? "" : " · player #" + s.LocalPlayerId.ToString(CultureInfo.InvariantCulture);
            // Only the first eight hex characters are shown, and only when the identity is at
            // least that long.
            if (s is SpacetimeGameServer live && live.IdentityHex.Length >= 8) id += " · id " + live.IdentityHex.Substring(0, 8);
            return name + id + " · v" + Application.version;
        }

        /// <summary>Reels the line in from wherever it is stuck.</summary>
        static string ResetLine()
        {
            var fc = PlayerAvatar.Local != null ? PlayerAvatar.Local.GetComponent<FishingController>() : null;
            if (fc == null) return "no player";
            if (fc.Phase == CastPhase.Idle) return "line already in";
            fc.Abort(LoseReason.LineSnapped);
            return "line reset";
        }

        static string GoTo(string[] a)
        {
            if (a.Length < 2) return "usage: island <seed|name>";
            var s = Server();
            if (s == null || !s.InWorld) return "not in the world";
            // Rejoins the arguments with single spaces, so an island name may contain spaces.
            var text = string.Join(" ", a, 1, a.Length - 1);
            // NumberStyles.None accepts plain digits only: "42" is seed 42, while "-1", "+5" or a
            // value above uint.MaxValue is hashed as text.
            uint seed = uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var n)
                ? n : WorldGrid.SeedFromText(text);
            s.GoToIsland(seed);
            return "going to island " + seed;
        }
    }
}
