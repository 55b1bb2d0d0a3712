/*
 * Tests how WorldStreamer builds islands from an offline server's world state. It covers the home
 * island with its props and spawn points, and a neighbour that loads as Far, rises to Full as the
 * viewer nears it, is dropped past the drop range and is cleared on leaving the world. The
 * constructor connects and joins world 7 before any test binds the streamer, and each server
 * request is followed by Pump before its effects are checked. FramesUntil polls frame by frame
 * under a real-time limit.
 */
using System;
using System.Diagnostics;
using FishOrDie.Core.Net;
using FishOrDie.Gameplay;
using FishOrDie.Rules;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace FishOrDie.Tests.Gameplay
{
    /// <summary>The streamer on an offline server joined to world 7, run frame by frame through the engine stand-in.</summary>
    [Collection("Engine")]
    public class WorldStreamerTests : IDisposable
    {
        readonly OfflineGameServer _server = new OfflineGameServer(7);
        readonly WorldStreamer _streamer = WorldStreamer.Ensure();

        public WorldStreamerTests()
        {
            _server.Connect("Ann");
            _server.JoinWorld(7u);
            _server.Pump();
        }

        public void Dispose()
        {
            Object.Destroy(_streamer.gameObject);
            EngineHost.Frame(1f / 60f);
        }

        /// <summary>Runs frames until <paramref name="done"/> holds, for at most 30 s of real time.</summary>
        static void FramesUntil(Func<bool> done)
        {
            // The limit is wall-clock time, not game time; if done still fails after 30 s, the
            // final assert fails the test instead of looping forever.
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < 30) EngineHost.Frame(1f / 60f);
            Assert.True(done());
        }

        [Fact]
        public void The_home_island_stands_with_its_hut_spots_and_spawn_points()
        {
            _streamer.Bind(_server);
            FramesUntil(() => _streamer.HomeReady);

            var home = World.Home;
            Assert.Equal(7u, home.Seed);
            Assert.Equal(IslandLod.Full, home.Lod);
            Assert.NotEmpty(home.Spots);
            Assert.NotNull(home.GetComponentInChildren<RouletteTable>());
            Assert.NotNull(home.GetComponentInChildren<VendingMachine>());
            Assert.NotNull(home.GetComponentInChildren<OldManNpc>());
            var spawn = SpawnPoint.Get(home, 0);
            Assert.Same(home, spawn.Island);
            Vector3 at = spawn.transform.position;
            Assert.True(home.Contains(at));
            // Spawn points must sit 0.05 m above the island surface at their position, checked to
            // within 0.01.
            Assert.Equal(home.SurfaceHeight(at) + 0.05f, at.y, 0.01f);
        }

        [Fact]
        public void A_neighbour_goes_far_then_full_as_the_viewer_nears_it_and_is_left_behind()
        {
            // Travel on to a second island: the first stays nearby, 2 km behind the viewer.
            _server.Clock = 100;
            _server.GoToIsland(8u);
            _server.Pump();
            var viewer = new GameObject("Viewer").transform;
            // One cell (WorldGrid.CellM) along x from the island at cell (0, 0), which loads there
            // only at Far.
            viewer.position = new Vector3(WorldGrid.CellM, 0f, 0f);
            _streamer.Viewer = viewer;
            _streamer.Bind(_server);
            // World.Get(0, 0) is null until the neighbour is created, so it is null-checked before
            // Ready is read.
            FramesUntil(() => _streamer.HomeReady && World.Get(0, 0) != null && World.Get(0, 0).Ready);
            Assert.Equal(8u, World.Home.Seed);
            Assert.Equal(IslandLod.Far, World.Get(0, 0).Lod);

            // 100 m inside FullRangeM of the origin island; the wait also needs World.All.Count ==
            // 2, the home island and this neighbour.
            viewer.position = new Vector3(WorldStreamer.FullRangeM - 100f, 0f, 0f);
            FramesUntil(() => World.Get(0, 0).Lod == IslandLod.Full && World.Get(0, 0).Ready && World.All.Count == 2);
            Assert.NotEmpty(World.Get(0, 0).Spawns);

            // 100 m past DropRangeM; a single frame must be enough to remove the neighbour and
            // leave only the home island.
            viewer.position = new Vector3(WorldStreamer.DropRangeM + 100f, 0f, 0f);
            EngineHost.Frame(1f / 60f);
            Assert.Null(World.Get(0, 0));
            Assert.Single(World.All);

            _server.LeaveWorld();
            _server.Pump();
            // After LeaveWorld and Pump, one frame must remove every island and clear HomeReady.
            EngineHost.Frame(1f / 60f);
            Assert.Empty(World.All);
            Assert.False(_streamer.HomeReady);
            // The viewer is made in this test alone, so it is destroyed here rather than in
            // Dispose.
            Object.Destroy(viewer.gameObject);
        }
    }
}
