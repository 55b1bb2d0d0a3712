// Stands in for the engine: meshes (geometry and bounds are real; nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Color[] m_Colors = new Color[0];
        Vector2[] m_Uv = new Vector2[0];
        int[] m_Triangles = new int[0];

        public IndexFormat indexFormat { get; set; }
        public Bounds bounds { get; set; }
        public int vertexCount => m_Vertices.Length;
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = (Vector2[])value.Clone(); }
        public int[] triangles { get => (int[])m_Triangles.Clone(); set { m_Triangles = (int[])value.Clone(); RecalculateBounds(); } }

        public void SetVertices(List<Vector3> inVertices) => m_Vertices = inVertices.ToArray();
        /// <summary>
        /// The submesh argument is ignored and the list replaces the single triangle list, unlike
        /// Unity, which sets only that submesh's indices.
        /// </summary>
        public void SetTriangles(List<int> inTriangles, int submesh) { m_Triangles = inTriangles.ToArray(); RecalculateBounds(); }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        /// <summary>Appends the meshes into this one (always a single submesh here).</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var c = new List<Color>(); var uv = new List<Vector2>(); var t = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                Mesh m = ci.mesh;
                int start = v.Count;
                foreach (Vector3 p in m.m_Vertices) v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(p) : p);
                foreach (Vector3 p in m.m_Normals) n.Add(useMatrices ? ci.transform.MultiplyVector(p).normalized : p);
                c.AddRange(m.m_Colors);
                uv.AddRange(m.m_Uv);
                foreach (int i in m.m_Triangles) t.Add(start + i);
            }
            m_Vertices = v.ToArray();
            m_Normals = n.Count == v.Count ? n.ToArray() : new Vector3[0];
            m_Colors = c.Count == v.Count ? c.ToArray() : new Color[0];
            m_Uv = uv.Count == v.Count ? uv.ToArray() : new Vector2[0];
            m_Triangles = t.ToArray();
            RecalculateBounds();
        }

        static readonly Dictionary<PrimitiveType, Mesh> s_Primitives = new Dictionary<PrimitiveType, Mesh>();

        /// <summary>The built-in shapes: a unit cube, a 0.5-radius sphere, a 2 m cylinder and capsule.</summary>
        internal static Mesh Primitive(PrimitiveType type)
        {
            if (s_Primitives.TryGetValue(type, out Mesh m) && m != null) return m;
            // Shapes built here get positions, normals and triangles but no UVs, unlike Unity's
            // built-in primitives, which come with texture coordinates.
            m = new Mesh { name = type.ToString() };
            switch (type)
            {
                case PrimitiveType.Sphere: m.Lathe(16, i => { float a = Mathf.PI * i / 16; return new Vector2(0.5f * Mathf.Sin(a), -0.5f * Mathf.Cos(a)); }); break;
                case PrimitiveType.Capsule: m.Lathe(16, i => { float a = Mathf.PI * i / 16; return new Vector2(0.5f * Mathf.Sin(a), -0.5f * Mathf.Cos(a) + (i < 8 ? -0.5f : 0.5f)); }); break;
                case PrimitiveType.Cylinder: m.Lathe(3, i => new Vector2(i == 0 || i == 3 ? 0f : 0.5f, i < 2 ? -1f : 1f)); break;
                // Every other type, Plane and Quad included, becomes the unit cube here, unlike
                // Unity, where the plane is a flat 10 by 10 grid and the quad a flat 1 by 1
                // square.
                default: m.Box(); break;
            }
            return s_Primitives[type] = m;
        }

        void Box()
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var t = new List<int>();
            foreach (Vector3 f in new[] { Vector3.right, -Vector3.right, Vector3.up, Vector3.down, Vector3.forward, Vector3.back })
            {
                Vector3 u = Math.Abs(f.y) > 0.5f ? Vector3.forward : Vector3.up, r = Vector3.Cross(u, f);
                int s = v.Count;
                foreach (var (a, b) in new[] { (-1, -1), (-1, 1), (1, 1), (1, -1) })
                {
                    v.Add((f + r * a + u * b) * 0.5f);
                    n.Add(f);
                }
                t.AddRange(new[] { s, s + 1, s + 2, s, s + 2, s + 3 });
            }
            Set(v, n, t);
        }

        /// <summary>A surface of revolution about Y through the profile points (radius, height).</summary>
        void Lathe(int rings, Func<int, Vector2> profile)
        {
            const int seg = 16;
            var v = new List<Vector3>(); var t = new List<int>();
            for (int i = 0; i <= rings; i++)
            {
                Vector2 p = profile(i);
                for (int j = 0; j <= seg; j++)
                {
                    float a = 2f * Mathf.PI * j / seg;
                    v.Add(new Vector3(p.x * Mathf.Cos(a), p.y, p.x * Mathf.Sin(a)));
                    if (i < rings && j < seg)
                    {
                        int k = i * (seg + 1) + j;
                        t.AddRange(new[] { k, k + seg + 1, k + 1, k + 1, k + seg + 1, k + seg + 2 });
                    }
                }
            }
            Set(v, null, t);
            RecalculateNormals();
        }

        void Set(List<Vector3> v, List<Vector3> n, List<int> t)
        {
            m_Vertices = v.ToArray();
            if (n != null) m_Normals = n.ToArray();
            m_Triangles = t.ToArray();
            RecalculateBounds();
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
