/*
 * Drives the game's start in real time through the engine host: each test sets launch arguments,
 * loads the menu scene and steps frames until the local player exists, then checks where the
 * session landed. The constructor runs setup, parses launch arguments and destroys any leftover
 * session object, so each test builds a fresh one. Dispose clears the auto-world and seed
 * arguments, leaves the world and steps frames until the menu scene is active again. Frames is the
 * shared waiting loop, and the store tests use it too.
 */
using System;
using System.Diagnostics;
using System.Linq;
using FishOrDie.Core.Net;
using FishOrDie.Core.Sim;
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
            // Frames asserts at its end, so a teardown that never gets back to the menu fails
            // within 60 s.
            Frames(() => SceneManager.GetActiveScene().name == GameSession.MenuScene);
        }

        /// <summary>Runs frames of real length until <paramref name="done"/>, for at most 60 s.</summary>
        internal static void Frames(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!done() && clock.Elapsed.TotalSeconds < 60)
            {
                // Each frame gets the real time since the previous one as its delta, and the first
                // frame's delta is the time since the stopwatch started; if done is already true,
                // no frame runs at all.
                double now = clock.Elapsed.TotalSeconds;
                EngineHost.Frame((float)(now - last));
                last = now;
            }
            // After 60 s the loop stops and this assertion fails the test.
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
            // The spawn index is the local player id modulo the spawn count; for instance, id 9
            // with four spawn points would pick point 1.
            Assert.Equal(at, SpawnPoint.Get(World.Home, (int)(GameSession.I.Server.LocalPlayerId % IslandParams.SpawnCount)).transform.position);
        }

        [Fact]
        public void The_island_command_puts_the_player_on_the_new_home_islands_spawn_point()
        {
            LaunchArgs.Mode = ServerMode.Offline;
            LaunchArgs.Seed = 7;
            SceneManager.LoadScene(GameSession.MenuScene);
            Frames(() => PlayerAvatar.Local != null);
            double joined = Time.timeAsDouble;
            // Waits out the join cooldown in game time, with milliseconds converted to seconds,
            // before the island command is sent.
            Frames(() => Time.timeAsDouble - joined >= Limits.JoinCooldownMs / 1000.0);
            Assert.Equal(7u, World.Home.Seed);
            Assert.Equal("going to island 42", DevCommands.Run("island 42"));

            // Waits until the home island reports seed 42 and also contains the avatar, then
            // checks the exact spawn point computed as in the first test.
            Frames(() => World.Home.Seed == 42 && World.Home.Contains(PlayerAvatar.Local.transform.position));
            Assert.Equal(SpawnPoint.Get(World.Home, (int)(GameSession.I.Server.LocalPlayerId % IslandParams.SpawnCount)).transform.position,
                PlayerAvatar.Local.transform.position);
        }

        [Fact]
        public void Clouds_drift_with_the_wind_gulls_circle_and_flap_and_the_baitfish_jumps()
        {
            LaunchArgs.Mode = ServerMode.Offline;
            LaunchArgs.AutoWorld = true;
            SceneManager.LoadScene(GameSession.MenuScene);
            Frames(() => PlayerAvatar.Local != null);

            var life = Object.FindAnyObjectByType<AmbientLife>();
            Assert.True(life.enabled);
            var parts = life.GetComponentsInChildren<Transform>(true);
            var clouds = parts.Where(t => t.name == "Cloud").ToArray();
            Assert.Equal(AmbientLife.CloudCount, clouds.Length);
            Assert.Equal(AmbientLife.GullCount, parts.Count(t => t.name == "Gull"));
            Transform gull = parts.First(t => t.name == "Gull"), wing = gull.Find("WingR");
            GameObject fish = parts.First(t => t.name == "Baitfish").gameObject;

            // One frame runs before the start positions are read, so the 100 measured frames below
            // are exactly 5 s of motion from those positions.
            EngineHost.Frame(0.05f);
            var from = clouds.Select(c => c.position).ToArray();
            Vector3 gullAt = gull.position;
            Quaternion flap = wing.localRotation;
            bool jumped = false, flapped = false;
            // 100 frames of 0.05 s make the 5 s the cloud check expects, so the wind of (2.6, 0,
            // 1.2) moves each cloud (13, 0, 6); a cloud that wrapped moves -587 on x, and
            // Mathf.Repeat(-587, 600) gives 13 again. jumped and flapped stay true once any single
            // frame shows the fish active or the wing turned from its start, so a fish that jumps
            // and falls back still counts.
            for (int i = 0; i < 100; i++) { EngineHost.Frame(0.05f); jumped |= fish.activeSelf; flapped |= wing.localRotation != flap; }

            // 5 s of a wind of (2.6, 0, 1.2); a cloud that wrapped round the camera meanwhile moved 600 less on that axis.
            Assert.All(clouds.Select((c, i) => c.position - from[i]),
                d => Assert.True(Vector3.Distance(new Vector3(Mathf.Repeat(d.x, 600f), d.y, Mathf.Repeat(d.z, 600f)), new Vector3(13f, 0f, 6f)) < 0.1f));
            // The gull must have moved more than 5 units over the 5 s.
            Assert.True(Vector3.Distance(gull.position, gullAt) > 5f);
            Assert.True(flapped);
            Assert.True(jumped);
        }
    }
}
