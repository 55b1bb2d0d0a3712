using System.Collections.Generic;
using FishOrDie.Core.Net;
using FishOrDie.Rules;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>How much of an island is built: everything, or the terrain alone for the horizon.</summary>
    public enum IslandLod { Full, Far }

    /// <summary>
    /// Brings the server's islands into the scene: its own island and those within reach of the
    /// viewer, Full near it and Far beyond, and unloads those left behind or no longer listed.
    /// Also sets up the sea and the layer collisions of the world it builds.
    /// </summary>
    public class WorldStreamer : MonoBehaviour
    {
        /// <summary>Islands this close to the viewer are built Full; the server's own island always is.</summary>
        public const float FullRangeM = 600f;
        /// <summary>A Full island drops back to Far only past this, so a boat on the edge doesn't rebuild it.</summary>
        public const float FarAgainM = 800f;
        /// <summary>Other islands load (Far) within this, past the camera's 1.6 km so they stand before they show.</summary>
        public const float LoadRangeM = 2400f;
        /// <summary>A loaded island is left behind past this.</summary>
        public const float DropRangeM = 2800f;

        /// <summary>Where distances are measured from; the main camera when unset.</summary>
        public Transform Viewer;

        public bool HomeReady => World.Home != null && World.Home.Ready;

        IGameServer _server;
        /// <summary>The island built on each cell.</summary>
        readonly Dictionary<ulong, Island> _islands = new Dictionary<ulong, Island>();
        /// <summary>Islands being rebuilt at another LOD, kept until their replacement is ready.</summary>
        readonly List<Island> _retiring = new List<Island>();
        readonly HashSet<ulong> _wanted = new HashSet<ulong>();
        readonly List<ulong> _drop = new List<ulong>();

        public static WorldStreamer Ensure()
            => World.Streamer != null ? World.Streamer : new GameObject("WorldStreamer").AddComponent<WorldStreamer>();

        void Awake()
        {
            World.Streamer = this;
            SeaPlane.Ensure();
            PhysicsSetup.Apply();
        }

        void OnDestroy()
        {
            Unhook();
            if (World.Streamer == this) World.Streamer = null;
        }

        /// <summary>Follow <paramref name="server"/>'s islands from now on; null unloads them all.</summary>
        public void Bind(IGameServer server)
        {
            Unhook();
            _server = server;
            if (_server != null)
            {
                _server.WorldJoined += OnIsland;
                _server.IslandChanged += OnIsland;
                _server.NearbyIslandsChanged += Refresh;
                _server.AtSeaChanged += OnAtSea;
                _server.WorldLeft += Refresh;
            }
            Refresh();
        }

        void Unhook()
        {
            if (_server == null) return;
            _server.WorldJoined -= OnIsland;
            _server.IslandChanged -= OnIsland;
            _server.NearbyIslandsChanged -= Refresh;
            _server.AtSeaChanged -= OnAtSea;
            _server.WorldLeft -= Refresh;
            _server = null;
        }

        void OnIsland(IslandInfo island) => Refresh();
        void OnAtSea(bool atSea) => Refresh();

        // The viewer moves every frame, and with it the line between Full and Far.
        void Update() => Refresh();

        void Refresh()
        {
            bool inWorld = _server != null && _server.InWorld;
            IslandInfo? here = inWorld ? _server.Island : null;
            ulong? homeKey = here.HasValue ? WorldGrid.PackCell(here.Value.CellX, here.Value.CellZ) : null;
            Vector3 eye = ViewerPosition(here);

            _wanted.Clear();
            World.Home = null;
            if (here.HasValue) Want(here.Value, homeKey, eye);
            var nearby = inWorld ? _server.NearbyIslands : null;
            for (int i = 0; nearby != null && i < nearby.Count; i++)
                Want(nearby[i], homeKey, eye);

            // Islands out of reach, or no longer listed, are left behind.
            _drop.Clear();
            foreach (var kv in _islands)
                if (!_wanted.Contains(kv.Key)) _drop.Add(kv.Key);
            foreach (var key in _drop)
            {
                World.SafeDestroy(_islands[key] != null ? _islands[key].gameObject : null);
                _islands.Remove(key);
            }
            // An island rebuilt at another LOD goes once its replacement stands (or is gone).
            for (int i = _retiring.Count - 1; i >= 0; i--)
            {
                var old = _retiring[i];
                if (old != null && _islands.TryGetValue(old.CellKey, out var now) && now != null && !now.Ready) continue;
                if (old != null) World.SafeDestroy(old.gameObject);
                _retiring.RemoveAt(i);
            }

            World.Current = inWorld && _server.AtSea ? World.NearestIsland(eye, float.MaxValue) : World.Home;
        }

        void Want(in IslandInfo info, ulong? homeKey, Vector3 eye)
        {
            ulong key = WorldGrid.PackCell(info.CellX, info.CellZ);
            bool home = key == homeKey;
            _islands.TryGetValue(key, out var isl);
            float dx = info.OriginX - eye.x, dz = info.OriginZ - eye.z;
            float d = Mathf.Sqrt(dx * dx + dz * dz);
            if (!home && d > (isl != null ? DropRangeM : LoadRangeM)) return;
            if (!_wanted.Add(key)) return;
            if (isl != null && isl.Seed != info.Seed) { World.SafeDestroy(isl.gameObject); isl = null; }

            bool full = home || d <= FullRangeM || (isl != null && isl.Lod == IslandLod.Full && d <= FarAgainM);
            var lod = full ? IslandLod.Full : IslandLod.Far;
            if (isl == null || isl.Lod != lod)
            {
                if (isl != null) _retiring.Add(isl);
                isl = IslandGenerator.Begin(info, lod, transform, this);
                _islands[key] = isl;
            }
            if (home) World.Home = isl;
        }

        Vector3 ViewerPosition(IslandInfo? here)
        {
            if (Viewer != null) return Viewer.position;
            var cam = Camera.main;
            if (cam != null) return cam.transform.position;
            return here.HasValue ? new Vector3(here.Value.OriginX, 0f, here.Value.OriginZ) : Vector3.zero;
        }
    }
}
