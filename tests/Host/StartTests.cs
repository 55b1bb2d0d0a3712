using System;
using System.Diagnostics;
using FishOrDie.Core.Net;
using FishOrDie.Gameplay;
using FishOrDie.Host;
using FishOrDie.Rules;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace FishOrDie.Tests.Host
{
    /// <summary>The start as the host runs it: its own scenes and input actions, frames in real time.</summary>
    [Collection("Engine")]
    public class StartTests : IDisposable
    {
        public StartTests()
        {
            Program.Setup();
            LaunchArgs.Parse();
            if (GameSession.I != null) Object.DestroyImmediate(GameSession.I.gameObject);
        }

        public void Dispose()
        {
            LaunchArgs.AutoWorld = false;
            LaunchArgs.Seed = null;
            GameSession.I?.LeaveWorld();
            Frames(() => SceneManager.GetActiveScene().name == GameSession.MenuScene);
        }

        /// <summary>Runs frames of real length until <paramref name="done"/>, for at most 60 s.</summary>
        internal static void Frames(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!done() && clock.Elapsed.TotalSeconds < 60)
            {
                double now = clock.Elapsed.TotalSeconds;
                EngineHost.Frame((float)(now - last));
                last = now;
            }
            Assert.True(done());
        }

        [Fact]
        public void The_menu_joins_the_offline_world_and_the_player_spawns_on_the_home_island()
        {
            LaunchArgs.Mode = ServerMode.Offline;
            LaunchArgs.AutoWorld = true;
            SceneManager.LoadScene(GameSession.MenuScene);

            Frames(() => PlayerAvatar.Local != null);

            Assert.Equal(GameSession.WorldScene, SceneManager.GetActiveScene().name);
            Assert.IsType<OfflineGameServer>(GameSession.I.Server);
            Assert.True(World.Home.Ready);
            Vector3 at = PlayerAvatar.Local.transform.position;
            Assert.True(World.Home.Contains(at));
            Assert.Equal(at, SpawnPoint.Get(World.Home, (int)(GameSession.I.Server.LocalPlayerId % 4)).transform.position);
        }

        [Fact]
        public void The_island_command_puts_the_player_on_the_new_home_islands_spawn_point()
        {
            LaunchArgs.Mode = ServerMode.Offline;
            LaunchArgs.Seed = 7;
            SceneManager.LoadScene(GameSession.MenuScene);
            Frames(() => PlayerAvatar.Local != null);
            double joined = Time.timeAsDouble;
            Frames(() => Time.timeAsDouble - joined >= Limits.JoinCooldownMs / 1000.0);
            Assert.Equal(7u, World.Home.Seed);
            Assert.Equal("going to island 42", DevCommands.Run("island 42"));

            Frames(() => World.Home.Seed == 42 && World.Home.Contains(PlayerAvatar.Local.transform.position));
            Assert.Equal(SpawnPoint.Get(World.Home, (int)(GameSession.I.Server.LocalPlayerId % 4)).transform.position,
                PlayerAvatar.Local.transform.position);
        }
    }
}
