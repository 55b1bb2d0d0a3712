using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// The world's sea — a big flat procedural grid that FOLLOWS the camera, snapped to the grid
    /// pitch. It is the SINGLE rendered water surface; the wave material does the displacement.
    /// </summary>
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]    
    public class SeaPlane : MonoBehaviour
    {
        /// <summary>Grid pitch, metres.</summary>
        public const float PitchM = 2f;
        /// Half-extent of the dense centre block, metres.
        public const float CenterHalfM = 128f;
        /// <summary>
        /// Half-size of the whole sea, metres; this also sets the UV span and the mesh bounds.
        /// </summary>
        public const float ExtentHalfM = 1700f;
        /// <summary>
        /// Each skirt ring is this much wider than the previous one, so the outer triangles get
        /// coarse.
        /// </summary>
        public const float SkirtGrowth = 1.35f;
        public const float SkirtFirstStepM = 16f;

        /// <summary>
        /// Set in OnEnable and cleared in OnDisable only by the same instance.
        /// </summary>
        public static SeaPlane I { get; private set; }

        Mesh _mesh;
        MeshFilter _filter;
        MeshRenderer _renderer;
        Transform _follow;

        /// <summary>The world's one water — returns the existing instance, or creates it on demand.</summary>
        public static SeaPlane Ensure()
        {
            if (I != null) return I;
            var go = new GameObject("Sea", typeof(MeshFilter), typeof(MeshRenderer));
            var s = go.AddComponent<SeaPlane>();
            // WaterSurface is added after SeaPlane, so SeaPlane.OnEnable runs Rebuild before the
            // surface exists and skips the Push step; Rebuild runs again once the surface is there,
            // to give it the material and push the waves.
            go.AddComponent<WaterSurface>();
            s.Rebuild();
            return s;
        }

        void OnEnable()
        {
            I = this;
            _filter = GetComponent<MeshFilter>();
            _renderer = GetComponent<MeshRenderer>();
            Rebuild();
        }

        void OnDisable()
        {
            if (I == this) I = null;
        }

        void OnDestroy()
        {
            World.SafeDestroy(_mesh);
            _mesh = null;
        }

        /// <summary>Apply the water material + surface and (re)build the procedural mesh if needed.</summary>
        public void Rebuild()
        {
            int water = LayerMask.NameToLayer("Water");
            if (water >= 0) gameObject.layer = water;
            gameObject.tag = "Water";

            var mat = WorldAssets.Water;
            // Rebuild runs from OnEnable, so it needs _renderer and _filter to be assigned first.
            _renderer.sharedMaterial = mat;
            _renderer.shadowCastingMode = ShadowCastingMode.Off;
            _renderer.receiveShadows = false;
            _renderer.allowOcclusionWhenDynamic = false;

            var surface = GetComponent<WaterSurface>();
            if (surface != null)
            {
                surface.material = mat;
                surface.Push();
            }

            // The mesh is built once and reused across re-enables; OnDestroy frees it.
            if (_mesh == null)
            {
                _mesh = BuildMesh();
                _mesh.hideFlags = HideFlags.DontSave;
            }
            _filter.sharedMesh = _mesh;

            var p = transform.position;
            // The sea always stays at y = 0; only x and z follow.
            transform.position = new Vector3(p.x, 0f, p.z);
        }

        /// <summary>The sea's axis coordinates: a dense ±128 m block at 2 m pitch, then rings whose
        /// step grows by SkirtGrowth out to ±1700 m. Mirrored: the first Count−1 entries are the
        /// negated positive ring, the rest the positive ring itself.
        /// </summary>
        public static float[] AxisCoordinates()
        {
            var pos = new List<float>();
            // The 0.0005 margin stops float drift from adding a near-128 point next to the exact
            // 128 added below.
            for (float x = 0f; x < CenterHalfM - 0.0005f; x += PitchM) pos.Add(x);
            pos.Add(CenterHalfM);
            float step = SkirtFirstStepM;
            float ring = CenterHalfM;
            while (ring < ExtentHalfM - 0.0005f)
            {
                // The last ring is clamped, so the outermost coordinate is exactly ExtentHalfM
                // even if the step overshoots.
                ring = Mathf.Min(ring + step, ExtentHalfM);
                pos.Add(ring);
                step *= SkirtGrowth;
            }

            // Zero is shared by both halves, so there are 2*Count-1 entries, sorted from most
            // negative to most positive.
            float[] coords = new float[pos.Count * 2 - 1];
            for (int i = 0; i < pos.Count; i++)
            {
                coords[pos.Count - 1 + i] = pos[i];
                coords[pos.Count - 1 - i] = -pos[i];
            }
            return coords;
        }

        static Mesh BuildMesh()
        {
            float[] coords = AxisCoordinates();
            int n = coords.Length;
            var verts = new Vector3[n * n];
            var uvs = new Vector2[verts.Length];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                {
                    int idx = i * n + j;
                    verts[idx] = new Vector3(coords[j], 0f, coords[i]);
                    uvs[idx] = new Vector2(coords[j] / (ExtentHalfM * 2f) + 0.5f,
                                           coords[i] / (ExtentHalfM * 2f) + 0.5f);
                }

            var tris = new int[(n - 1) * (n - 1) * 6];
            int t = 0;
            for (int i = 0; i < n - 1; i++)
                for (int j = 0; j < n - 1; j++)
                {
                    int a = i * n + j, b = a + n;
                    tris[t++] = a; tris[t++] = b; tris[t++] = a + 1;
                    tris[t++] = a + 1; tris[t++] = b; tris[t++] = b + 1;
                }

            // UInt32 indices are needed because the vertex count is n², which can go beyond the
            // 65535 that 16-bit indices allow.
            var m = new Mesh { name = "SeaPlane", indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
            m.vertices = verts;
            m.uv = uvs;
            m.triangles = tris;
            m.normals = FlatUp(verts.Length);
            // Bounds are set by hand with 8 m of height, so culling still holds once the shader
            // displaces the flat vertices.
            m.bounds = new Bounds(Vector3.zero, new Vector3(ExtentHalfM * 2, 8, ExtentHalfM * 2));
            return m;
        }

        static Vector3[] FlatUp(int count)
        {
            var normals = new Vector3[count];
            for (int k = 0; k < count; k++) normals[k] = Vector3.up;
            return normals;
        }

        void LateUpdate()
        {
            if (!Application.isPlaying) return;
            // Snap the grid to the PITCH (2 m) of the camera — never continuous, so the vertices
            // always sit on the same world coordinates.
            if (_follow == null)
            {
                var cam = Camera.main;
                _follow = cam != null ? cam.transform : null;
                if (_follow == null) return;
            }
            Vector3 pos = _follow.position;
            // Rounding to the pitch keeps the dense-block vertices on fixed world points while the
            // camera moves.
            transform.position = new Vector3(
                Mathf.Round(pos.x / PitchM) * PitchM, 0f,
                Mathf.Round(pos.z / PitchM) * PitchM);
        }
    }
}
