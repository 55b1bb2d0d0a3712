using System;
using System.Diagnostics;
using FishOrDie.Core.Net;
using FishOrDie.Gameplay;
using FishOrDie.Host;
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
    }
}
