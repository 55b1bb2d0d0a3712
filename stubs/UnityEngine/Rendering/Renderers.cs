// Stands in for the engine: renderers, materials, shaders and textures. Values only: nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        /// <summary>Every shader name resolves: the player holds whatever shaders the code asks for.</summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            if (shader == null) throw new ArgumentNullException(nameof(shader));
            this.shader = shader;
        }

        public Material(Material source) : this(source.shader)
        {
            name = source.name;
            foreach (var kv in source.m_Values) m_Values[kv.Key] = kv.Value;
            enableInstancing = source.enableInstancing;
        }

        internal Shader shader { get; }
        public bool enableInstancing { get; set; }
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        /// <summary>
        /// The keyword is stored as true in the same table as property values, so a SetFloat or
        /// SetColor under the same name overwrites it; Unity keeps keywords apart from properties.
        /// </summary>
        public void EnableKeyword(string keyword) => m_Values[keyword] = true;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();

        public void SetColor(int nameID, Color value) => m_Values[nameID] = value;
        public void SetFloat(string name, float value) => m_Values[Shader.PropertyToID(name)] = value;
    }

    public class Renderer : Component
    {
        Material m_Instance;
        MaterialPropertyBlock m_Block;
        Material m_Shared;

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public bool allowOcclusionWhenDynamic { get; set; } = true;
        public Material sharedMaterial { get => m_Shared; set { m_Shared = value; m_Instance = null; } }

        /// <summary>This renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (m_Instance == null && m_Shared != null) m_Shared = m_Instance = new Material(m_Shared) { name = m_Shared.name + " (Instance)" };
                return m_Instance;
            }
            set { m_Shared = value; m_Instance = null; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_Block = properties;

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.m_Values.Clear();
            if (m_Block != null) foreach (var kv in m_Block.m_Values) dest.m_Values[kv.Key] = kv.Value;
        }

        internal virtual Mesh BoundsMesh => null;

        /// <summary>World box around the mesh.</summary>
        public Bounds bounds
        {
            get
            {
                Mesh m = BoundsMesh;
                // A renderer without a mesh, a LineRenderer included, gets an empty box at its
                // position here, unlike Unity, where a line renderer's bounds cover its points.
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                Bounds lb = m.bounds;
                var b = new Bounds(transform.TransformPoint(lb.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return b;
            }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
        internal override Mesh BoundsMesh => GetComponent<MeshFilter>()?.sharedMesh;
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, value);
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        internal override void CloneFixup() => m_Positions = (Vector3[])m_Positions.Clone();
    }

    public enum TextureFormat { RGBA32 = 4 }

    public enum FilterMode { Point, Bilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color32[] m_Pixels;
        static Texture2D s_White;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color32[width * height];
        }

        public int width { get; }
        public int height { get; }

        public static Texture2D whiteTexture
        {
            get
            {
                if (s_White != null) return s_White;
                s_White = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = "UnityWhite" };
                Array.Fill(s_White.m_Pixels, new Color32(255, 255, 255, 255));
                return s_White;
            }
        }

        public void SetPixels32(Color32[] colors) => Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
        /// <summary>
        /// Does nothing, while in Unity it uploads the pixels to the GPU; here SetPixels32 already
        /// changes the stored pixels, and both arguments are ignored.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { }
        public void Release() { }
    }

    public struct RenderParams
    {
        public RenderParams(Material mat) { material = mat; worldBounds = default; layer = 0; shadowCastingMode = ShadowCastingMode.On; receiveShadows = true; }
        public Material material;
        public Bounds worldBounds;
        public int layer;
        public ShadowCastingMode shadowCastingMode;
        public bool receiveShadows;
    }

    public static class Graphics
    {
        public static void RenderMeshInstanced(RenderParams rparams, Mesh mesh, int submeshIndex, List<Matrix4x4> instanceData) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
