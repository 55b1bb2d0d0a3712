using System;
using System.Collections.Generic;
using FishOrDie.Core.Net;
using FishOrDie.Rules;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// The ocean of islands, as the game sees it. Holds the streamer singleton and the
    /// registry of LOADED islands, one island per grid cell.
    /// </summary>
    public static class World
    {
        public static Island Home { get; internal set; }

        /// The island you are standing on / nearest — what the game means by "here".
        public static Island Current { get; internal set; }
        public static WorldStreamer Streamer { get; internal set; }

        /// <summary>Raised once an island is ready.</summary>
        public static event Action<Island> IslandReady;
        /// <summary>Raised the moment an island leaves the world.</summary>
        public static event Action<Island> IslandUnloaded;

        static readonly Dictionary<ulong, Island> Loaded = new Dictionary<ulong, Island>();
        static readonly List<Island> Order = new List<Island>();

        /// <summary>With domain reloads off, statics survive Play — but refs die. Reset here.</summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            Loaded.Clear();
            Order.Clear();
            Home = null;
            Current = null;
            Streamer = null;
            IslandReady = null;
            IslandUnloaded = null;
        }

        public static IReadOnlyList<Island> All => Order;
        public static IReadOnlyDictionary<ulong, Island> ByCell => Loaded;

        internal static void Register(Island island)
        {
            if (island == null) return;
            // The newest island on a cell replaces any older one in Loaded, but the older one
            // stays in Order until it is unregistered.
            Loaded[island.CellKey] = island;          // idempotent: re-register same object, or replace cell
            if (!Order.Contains(island)) Order.Add(island);
        }

        internal static void Unregister(Island island)
        {
            if (island == null) return;
            // The cell entry is removed only if it still points to this island, so a replacement
            // is not evicted.
            if (Loaded.TryGetValue(island.CellKey, out var here) && ReferenceEquals(here, island))
                Loaded.Remove(island.CellKey);
            Order.Remove(island);
            if (ReferenceEquals(Home, island)) Home = null;
            if (ReferenceEquals(Current, island)) Current = null;
            // Raised after Home and Current are cleared, so handlers already see them reset.
            IslandUnloaded?.Invoke(island);
        }

        internal static void RaiseReady(Island island) => IslandReady?.Invoke(island);

        /// <summary>The loaded island on a cell, or null.</summary>
        public static Island Get(int cx, int cz)
            => Loaded.TryGetValue(WorldGrid.PackCell(cx, cz), out var i) ? i : null;

        /// <summary>Linear scan of the loaded islands by id.</summary>
        public static Island GetById(ulong islandId)
        {
            for (int i = 0; i < Order.Count; i++)
                if (Order[i].IslandId == islandId) return Order[i];
            return null;
        }

        /// <summary>Nearest LOADED island within <paramref name="maxDist"/> of <paramref name="world"/>, or null.</summary>
        public static Island NearestIsland(Vector3 world, float maxDist)
        {
            Island best = null;
            // Starts at maxDist with <=, so an island exactly at maxDist is still returned.
            float bestDist = maxDist;
            for (int i = 0; i < Order.Count; i++)
            {
                float d = Order[i].DistanceTo(world);
                if (d <= bestDist) { bestDist = d; best = Order[i]; }
            }
            return best;
        }

        /// <summary>The island that contains <paramref name="world"/>; null in open sea.</summary>
        public static Island IslandAt(Vector3 world)
        {
            Island best = null;
            float bestDist = float.MaxValue;
            // When islands overlap, the closest containing island wins.
            for (int i = 0; i < Order.Count; i++)
            {
                Island island = Order[i];
                if (!island.Contains(world)) continue;
                float d = island.DistanceTo(world);
                if (d < bestDist) { bestDist = d; best = island; }
            }
            return best;
        }

        /// <summary>Ground height of the island containing <paramref name="world"/> — false in open sea.</summary>
        public static bool TryGroundHeight(Vector3 world, out float y)
        {
            var island = IslandAt(world);
            if (island == null) { y = 0f; return false; }
            y = island.GroundHeight(world);
            return true;
        }

        /// <summary>Where grid cell (cx, cz) — and therefore an island with this seed — lives. Pure.</summary>
        public static IslandInfo Describe(uint seed, int cx, int cz, ulong id = 0)
        {
            WorldGrid.Origin(cx, cz, out float ox, out float oz);
            return new IslandInfo
            {
                Id = id, Seed = seed, CellX = cx, CellZ = cz, OriginX = ox, OriginZ = oz,
                Name = IslandNames.For(seed), PlayerCount = 0, Capacity = Limits.MaxIslandPlayers,
            };
        }

        /// <summary>Destroy at runtime, DestroyImmediate in edit mode.</summary>
        public static void SafeDestroy(UnityEngine.Object o)
        {
            if (o == null) return;
            // Destroy is deferred to the end of the frame; edit mode has no frame loop, so it
            // needs DestroyImmediate.
            if (Application.isPlaying) UnityEngine.Object.Destroy(o);
            else UnityEngine.Object.DestroyImmediate(o);
        }
    }
}
