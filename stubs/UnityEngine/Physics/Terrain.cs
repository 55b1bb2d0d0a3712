// Stands in for the engine: terrain heights (real, for collisions and height queries) and its drawing settings (values only).
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class TerrainLayer : Object
    {
        public Texture2D diffuseTexture { get; set; }
        public Vector4 diffuseRemapMax { get; set; }
    }

    public sealed class TerrainData : Object
    {
        float[,] m_Heights = new float[33, 33];

        public int heightmapResolution
        {
            get => m_Heights.GetLength(0);
            set => m_Heights = new float[value, value];
        }

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
        public int alphamapResolution { get; set; } = 512;
        public int baseMapResolution { get; set; } = 1024;
        public TerrainLayer[] terrainLayers { get; set; }
        float[,,] m_Alphas;

        /// <summary>Heights are [z, x] in 0..1 of size.y, written from (xBase, yBase).</summary>
        public void SetHeightsDelayLOD(int xBase, int yBase, float[,] heights)
        {
            for (int z = 0; z < heights.GetLength(0); z++)
                for (int x = 0; x < heights.GetLength(1); x++)
                    if (z + yBase < heightmapResolution && x + xBase < heightmapResolution) m_Heights[z + yBase, x + xBase] = heights[z, x];
        }

        /// <summary>
        /// Empty here, because Height reads the stored samples directly; Unity rebuilds the
        /// heightmap on this call.
        /// </summary>
        public void SyncHeightmap() { }
        /// <summary>
        /// Keeps the given array itself and ignores x and y, whereas Unity writes the map into its
        /// alphamaps at that offset.
        /// </summary>
        public void SetAlphamaps(int x, int y, float[,,] map) => m_Alphas = map;

        internal bool Inside(Vector3 local) => local.x >= 0f && local.z >= 0f && local.x <= size.x && local.z <= size.z;

        /// <summary>Height in metres above the terrain's origin at local (x, z), bilinear between samples.</summary>
        internal float Height(float x, float z)
        {
            int n = heightmapResolution - 1;
            float fx = Mathf.Clamp(x / size.x, 0f, 1f) * n, fz = Mathf.Clamp(z / size.z, 0f, 1f) * n;
            int x0 = Math.Min((int)fx, n - 1), z0 = Math.Min((int)fz, n - 1);
            float tx = fx - x0, tz = fz - z0;
            float a = Mathf.LerpUnclamped(m_Heights[z0, x0], m_Heights[z0, x0 + 1], tx);
            float b = Mathf.LerpUnclamped(m_Heights[z0 + 1, x0], m_Heights[z0 + 1, x0 + 1], tx);
            return Mathf.LerpUnclamped(a, b, tz) * size.y;
        }
    }

    public sealed class Terrain : Behaviour
    {
        internal TerrainData terrainData { get; set; }
        public bool drawInstanced { get; set; }
        public float heightmapPixelError { get; set; } = 5f;
        public float basemapDistance { get; set; } = 1000f;
        public Material materialTemplate { get; set; }
        public bool allowAutoConnect { get; set; }
        public int groupingID { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public static GameObject CreateTerrainGameObject(TerrainData assignTerrain)
        {
            var go = new GameObject("Terrain");
            go.AddComponent<Terrain>().terrainData = assignTerrain;
            go.AddComponent<TerrainCollider>().terrainData = assignTerrain;
            return go;
        }

        /// <summary>Ground height under a world position, relative to the terrain's own height.</summary>
        public float SampleHeight(Vector3 worldPosition)
        {
            Vector3 l = worldPosition - transform.position;
            return terrainData == null ? 0f : terrainData.Height(l.x, l.z);
        }
    }
}
