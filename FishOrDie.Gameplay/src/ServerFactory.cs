using FishOrDie.Core.Net;
using FishOrDie.Net;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>Builds the one shared server — or the offline stand-in.</summary>
    public static class ServerFactory
    {
        /// <summary>The module identity the client reads from.</summary>
        public static string CloudDatabase => ServerConfig.Cloud.Database;

        /// <summary>True when a local server is never used and a request for one
        /// goes to the cloud instead.</summary>
        public static bool CloudOnly =>
            SingleServer || Controls.IsXbox || GameSession.XboxSignIn != null;

        public static IGameServer Create(ServerMode mode, int seed = 0, bool spectator = false)
        {
            // When CloudOnly is true, a Local request is rerouted to Cloud; Offline is still
            // honored.
            if (CloudOnly && mode == ServerMode.Local) mode = ServerMode.Cloud;
            switch (mode)
            {
                case ServerMode.Local:
                    return spectator
                        ? (IGameServer)new SpectatorGameServer(ServerConfig.Local)
                        : new SpacetimeGameServer(ServerConfig.Local, new TokenStore(Profile(), ServerConfig.Local.Label));
                case ServerMode.Cloud:
                    return spectator
                        ? (IGameServer)new SpectatorGameServer(ServerConfig.Cloud)
                        : new SpacetimeGameServer(ServerConfig.Cloud, new TokenStore(Profile(), ServerConfig.Cloud.Label));
                default:
                    // The offline server ignores the spectator flag.
                    return new OfflineGameServer(seed);
            }
        }

        /// <summary>The token profile: the launch profile, else the Xbox profile,
        /// and a separate "editor" profile in the Editor.</summary>
        static string Profile()
        {
            string profile = LaunchArgs.Profile;
            if (string.IsNullOrEmpty(profile) && !string.IsNullOrEmpty(GameSession.XboxProfileKey))
                profile = "xbox_" + GameSession.XboxProfileKey;
            // In the Editor, the default profile is replaced by "editor", keeping editor tokens
            // apart from player builds.
            if (Application.isEditor && (string.IsNullOrEmpty(profile) || profile == "default"))
                profile = "editor";
            return profile;
        }

        /// <summary>There is one shared server.</summary>
        public static readonly bool SingleServer = true;
    }
}
