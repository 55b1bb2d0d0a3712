/*
 * Collects absolute instance matrices into batches keyed by mesh, material, tile of a 2×2 grid
 * over the island, and shadow flag. Each batch keeps a growing world bounding box. Every time the
 * render pipeline begins a context render, each batch is drawn with Graphics.RenderMeshInstanced.
 * Init should run before Add, because tile assignment uses its origin and cell size; until then,
 * cells are 80 m around the world origin.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// Thousands of identical island props (rocks, grass, trees…) on a few draw calls using
    /// Graphics.RenderMeshInstanced instead of thousands of GameObjects.
    ///
    /// Buckets by 2×2 tile over the island so each bucket has a tight world bounding box — Unity
    /// culls per bucket.
    ///
    /// Usage: Add(...) for every placement. A batch holds at most MaxPerBatch instances; beyond
    /// that further instances go into additional sub-batches.
    /// </summary>
    [ExecuteAlways]
    public class PropScatter : MonoBehaviour
    {
        /// <summary>
        /// Counts every matrix that Add accepted, across all batches.
        /// </summary>
        public int InstanceCount { get; private set; }
        public int BatchCount => _batches.Count;

        public const int CellsPerSide = 2;
        /// <summary>
        /// When a key's batch is full, _open points at a fresh batch. The full one stays in
        /// _batches and is still drawn.
        /// </summary>
        const int MaxPerBatch = 1000;

        sealed class Batch
        {
            public Mesh Mesh;
            public Material Material;
            public Bounds Bounds;
            public bool Shadows;
            public readonly List<Matrix4x4> Matrices = new List<Matrix4x4>();
        }

        /// <summary>
        /// Holds every batch in creation order, and Submit draws from it. _open keeps only the
        /// latest batch per key.
        /// </summary>
        readonly List<Batch> _batches = new List<Batch>();
        // (mesh, material, tile, shadows) → an open, not-yet-full batch.
        readonly Dictionary<(Mesh, Material, int, bool), Batch> _open = new Dictionary<(Mesh, Material, int, bool), Batch>();
        float _cellSize = 80f;
        Vector3 _origin;
        int _layer;

        /// <summary>
        /// The origin is treated as the island centre. For a 160 m island, cells are 80 m wide.
        /// </summary>
        public void Init(Vector3 islandOrigin, float islandSizeM, int layer)
        {
            _origin = islandOrigin;
            _cellSize = islandSizeM / CellsPerSide;
            _layer = layer;
        }

        /// <summary>Queues one instance. Matrix is absolute TRS (no parent transform).</summary>
        public void Add(Mesh mesh, Material material, Matrix4x4 matrix, bool castShadows = true)
        {
            // A null mesh or material is dropped and not counted.
            if (mesh == null || material == null) return;

            // Column 3 of a TRS matrix is its translation.
            Vector4 pos = matrix.GetColumn(3);
            // The +1 shifts the centre-relative cell index into 0..1. With cells of 80 m at origin
            // 0, x = −30 gives floor(0.625) = 0 and x = 50 gives floor(1.625) = 1. Positions
            // beyond the island clamp to the edge tile.
            int tx = Mathf.Clamp(Mathf.FloorToInt((pos.x - _origin.x) / _cellSize + CellsPerSide * 0.5f), 0, CellsPerSide - 1);
            int tz = Mathf.Clamp(Mathf.FloorToInt((pos.z - _origin.z) / _cellSize + CellsPerSide * 0.5f), 0, CellsPerSide - 1);

            // Packs the tile into 0..3 as tx·2 + tz.
            var key = (mesh, material, tx * CellsPerSide + tz, castShadows);
            // A new batch starts when the key is unseen or its batch already holds MaxPerBatch
            // matrices.
            if (!_open.TryGetValue(key, out var batch) || batch.Matrices.Count >= MaxPerBatch)
            {
                batch = new Batch { Mesh = mesh, Material = material, Bounds = TransformBounds(mesh.bounds, matrix), Shadows = castShadows };
                _open[key] = batch;
                _batches.Add(batch);
            }
            else
                batch.Bounds.Encapsulate(TransformBounds(mesh.bounds, matrix));

            batch.Matrices.Add(matrix);
            InstanceCount++;
        }

        void OnEnable()
        {
            // The handler is removed in OnDisable, so draws are only queued while the component is
            // enabled.
            RenderPipelineManager.beginContextRendering += Submit;
        }

        void OnDisable()
        {
            RenderPipelineManager.beginContextRendering -= Submit;
        }

        void Submit(ScriptableRenderContext ctx, List<Camera> cameras)
        {
            // Unity's overloaded == also catches a destroyed component whose handler is still
            // attached.
            if (this == null || !isActiveAndEnabled) return;
            for (int i = 0; i < _batches.Count; i++)
            {
                var b = _batches[i];
                if (b.Mesh == null || b.Material == null) continue;
                var rp = new RenderParams(b.Material)
                {
                    worldBounds = b.Bounds,
                    layer = _layer,
                    shadowCastingMode = b.Shadows ? ShadowCastingMode.On : ShadowCastingMode.Off,
                    receiveShadows = true,
                };
                // Only submesh 0 is drawn.
                Graphics.RenderMeshInstanced(rp, b.Mesh, 0, b.Matrices);
            }
        }

        /// <summary>
        /// Transforms the centre, then maps each local extent axis through the matrix and sums the
        /// absolute components to get world half-sizes. For example, extents of 0.5 turned 45°
        /// about Y give an X half-size of about 0.707. Bounds takes a full size, hence ext * 2.
        /// </summary>
        static Bounds TransformBounds(Bounds local, Matrix4x4 m)
        {
            Vector3 c = m.MultiplyPoint3x4(local.center);
            Vector3 e = local.extents;
            Vector3 ex = m.MultiplyVector(new Vector3(e.x, 0, 0));
            Vector3 ey = m.MultiplyVector(new Vector3(0, e.y, 0));
            Vector3 ez = m.MultiplyVector(new Vector3(0, 0, e.z));
            Vector3 ext = new Vector3(
                Mathf.Abs(ex.x) + Mathf.Abs(ey.x) + Mathf.Abs(ez.x),
                Mathf.Abs(ex.y) + Mathf.Abs(ey.y) + Mathf.Abs(ez.y),
                Mathf.Abs(ex.z) + Mathf.Abs(ey.z) + Mathf.Abs(ez.z));
            return new Bounds(c, ext * 2);
        }
    }
}
