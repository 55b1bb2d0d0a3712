using System.Collections.Generic;
using FishOrDie.Core.Sim;
using FishOrDie.Rules;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// One island in the chain, addressed by its world-grid cell.
    ///
    /// The focus-independent parts are *queries* — {@link Contains}, {@link GroundHeight},
    /// {@link IsLand} all evaluate from the island's parameters and {@link Origin}
    /// directly, so no island's result depends on where the player is standing.
    ///
    /// The *body* — terrain, props, spots, spawns — is built and owned here.
    public class Island : MonoBehaviour
    {
        /// <summary>
        /// Cx and Cz are the world-grid cell. CellKey packs them into one key.
        /// </summary>
        public ulong  IslandId;
        public uint   Seed;
        public string IslandName;
        public int    Cx, Cz;
        /// World-space centre of the island's local rules grid.
        public Vector3 Origin;

        public IslandParams Params;
        public IslandLod Lod;
        public bool Ready;

        public Terrain      Terrain;
        public TerrainData  Data;
        public Transform    Props;
        public PropScatter  Scatter;

        public readonly List<FishingSpot> Spots = new List<FishingSpot>();
        public readonly List<SpawnPoint>  Spawns = new List<SpawnPoint>();

        /// See <see cref="IslandBuilder.Synchronous"/>.
        [System.NonSerialized] public bool Synchronous;

        public const float HalfSizeM = 140f;

        public ulong CellKey => WorldGrid.PackCell(Cx, Cz);

        public bool Contains(Vector3 world)
        {
            float lx = world.x - Origin.x, lz = world.z - Origin.z;
            // Inclusive square of half-size 140 m around Origin. A point on a shared edge passes
            // for both neighbours.
            return lx >= -HalfSizeM && lx <= HalfSizeM && lz >= -HalfSizeM && lz <= HalfSizeM;
        }

        /// Height from the analytic ground function, not a terrain mesh sample.
        public float GroundHeight(Vector3 world)
        {
            float lx = world.x - Origin.x, lz = world.z - Origin.z;
            // Params is passed by ref, so a local copy of the struct is not made on each query.
            return IslandShape.Height(in Params, lx, lz);
        }

        /// True if {@code world} is land here, i.e. the ground is above zero.
        public bool IsLand(Vector3 world) => GroundHeight(world) > 0f;

        /// Horizontal distance from the island's origin.
        public float DistanceTo(Vector3 world)
        {
            float dx = world.x - Origin.x, dz = world.z - Origin.z;
            // Ignores y, so height above the island does not change the distance.
            return Mathf.Sqrt(dx * dx + dz * dz);
        }

        /// Terrain elevation plus the terrain's y offset, for snapping props and
        /// spawns. Samples this island's own `Terrain` component rather than
        /// `Terrain.activeTerrain`, so the right island is used when several exist.
        public float SurfaceHeight(Vector3 world)
        {
            if (Terrain != null)
                return Terrain.SampleHeight(world) + Terrain.transform.position.y;
            // No terrain — fall back to the ground function.
            return GroundHeight(world);
        }

        // ------------------------------------------------------------- ownership

        readonly List<Object> _owned = new List<Object>();

        public void Own(Object o)
        {
            // Nulls are skipped, so the destroy loop never sees them from here.
            if (o != null) _owned.Add(o);
        }

        void OnDestroy()
        {
            // Unregister from the world, then release everything this island owns.
            World.Unregister(this);
            // Owned objects are released after unregistering, so world lookups never return an
            // island that is partly torn down.
            foreach (var o in _owned) World.SafeDestroy(o);
            _owned.Clear();
            // Data is owned here.
            if (Data != null) { World.SafeDestroy(Data); Data = null; }
            Terrain = null;
        }
    }
}
