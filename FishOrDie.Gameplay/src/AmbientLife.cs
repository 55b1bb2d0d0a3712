using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using FishOrDie.Net;

namespace FishOrDie.Gameplay
{
    /// <summary>Small ambient life, drawn not simulated - for a daylight camp where nothing else moves:
    /// clouds drifting with the wind, gently flapping gulls, floating driftwood and kelp, and a jumping
    /// baitfish. Vertex-coloured with the rarity-white material, same as the ground scatter - nothing here
    /// casts shadows.</summary>
    public class AmbientLife : MonoBehaviour
    {
        public const int CloudCount = 14, GullCount = 10, DriftCount = 10;

        /// <summary>
        /// World-space drift in units per second; mostly along +X with some +Z.
        /// </summary>
        static readonly Vector3 Wind = new Vector3(2.6f, 0f, 1.2f);
        /// <summary>
        /// Single live instance; Ensure creates one when none exists, and OnDestroy clears it only
        /// if it is still this one.
        /// </summary>
        static AmbientLife _i;
        Transform _cam;
        Material _mat;
        readonly List<Transform> _clouds = new List<Transform>();
        readonly List<Gull> _gulls = new List<Gull>();
        readonly List<Drift> _drift = new List<Drift>();

        sealed class Gull
        {
            public Transform Body, WingL, WingR;
            public float Radius, Height, Speed, Phase, Flap;
        }

        sealed class Drift
        {
            public Transform T;
            public Vector3 Pos;
            public float Yaw, Spin;
        }

        public static AmbientLife Ensure() => _i != null ? _i : new GameObject("AmbientLife").AddComponent<AmbientLife>();

        void Awake()
        {
            _i = this;
            _mat = FodArt.Rarity(0);
            // Without the shared material nothing is built and Update never runs, so every list
            // stays empty.
            if (_mat == null) { enabled = false; return; }
            var cloud = CloudMesh();
            for (int i = 0; i < CloudCount; i++)
            {
                var t = Part("Cloud", cloud, transform);
                float w = Random.Range(14f, 30f);
                // Height 35-50% and depth 70-100% of a 14-30 width, e.g. w = 20 gives roughly 20 x
                // 8 x 16.
                t.localScale = new Vector3(w, w * Random.Range(0.35f, 0.5f), w * Random.Range(0.7f, 1f));
                t.rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
                _clouds.Add(t);
            }
            var body = Box(new Vector3(0.14f, 0.12f, 0.45f), new Color(0.97f, 0.97f, 0.95f), Vector3.zero);
            // The offset puts the wing's inner edge on the body's centre line (0.275 is half of
            // 0.55), so it hinges at the body.
            var wing = Box(new Vector3(0.55f, 0.02f, 0.18f), new Color(0.82f, 0.84f, 0.88f), new Vector3(0.275f, 0f, 0f));
            for (int i = 0; i < GullCount; i++)
            {
                var g = new Gull { Body = Part("Gull", body, transform) };
                g.WingR = Part("WingR", wing, g.Body);
                g.WingL = Part("WingL", wing, g.Body);
                // Mirrors the right-wing mesh to the left; the negative X scale flips the winding,
                // which the material must render.
                g.WingL.localScale = new Vector3(-1f, 1f, 1f);
                g.Radius = Random.Range(18f, 48f);
                g.Height = Random.Range(14f, 32f);
                // Random sign sends about half the gulls round the circle the other way.
                g.Speed = Random.Range(5f, 8f) * (Random.value < 0.5f ? 1f : -1f);
                g.Phase = Random.Range(0f, Mathf.PI * 2f);
                g.Flap = Random.Range(0f, 10f);
                _gulls.Add(g);
            }
            // One shared baitfish, hidden until a jump is due.
            _jumper = Part("Baitfish", FishMesh(), transform);
            _jumper.gameObject.SetActive(false);
            // drifting debris - driftwood and kelp from the catalogue's own meshes
            string[] scatter = { "driftwood_branch", "seaweed_clump", "driftwood_log", "seaweed_clump" };
            for (int i = 0; i < DriftCount; i++)
            {
                // Cycles the four names, so ten pieces give about two of each wood and five kelp;
                // the kelp name appears twice to weight it.
                var f = FodArt.Find(scatter[i % scatter.Length]);
                // A missing catalogue entry or mesh just yields fewer pieces, so _drift can hold
                // under DriftCount.
                if (f == null || f.scatterMesh == null) continue;
                var d = new Drift { T = Part("Drift", f.scatterMesh, transform), Yaw = Random.Range(0f, 360f), Spin = Random.Range(-6f, 6f) };
                d.T.localScale = Vector3.one * Random.Range(0.6f, 1f);
                // NaN marks a piece not placed yet; any comparison against it is false, so it
                // needs an explicit NaN check to place.
                d.Pos = new Vector3(float.NaN, 0f, 0f);
                _drift.Add(d);
            }
        }
        void OnDestroy() { if (_i == this) _i = null; }

        void Update()
        {
            // Everything is placed around the camera; until one exists there is nothing to do.
            if (_cam == null)
            {
                var cam = Camera.main;
                if (cam == null) return;
                _cam = cam.transform;
                // First sight of the camera spreads the clouds over the sky around it and
                // picks the water the gulls circle.
                foreach (var c in _clouds)
                    c.position = new Vector3(_cam.position.x + Random.Range(-300f, 300f), Random.Range(60f, 90f), _cam.position.z + Random.Range(-300f, 300f));
                _gullCentre = OpenWater(_cam.position);
            }
            Vector3 eye = _cam.position;
            float dt = Time.deltaTime, t = Time.time;
            // Clouds ride the wind; one more than 300 off the camera on an axis wraps to the other side.
            foreach (var c in _clouds)
            {
                Vector3 p = c.position + Wind * dt;
                p.x = eye.x + Mathf.Repeat(p.x - eye.x + 300f, 600f) - 300f;
                p.z = eye.z + Mathf.Repeat(p.z - eye.z + 300f, 600f) - 300f;
                c.position = p;
            }
            // Gulls circle open water near the camera, picked again once the camera has left it behind.
            if (new Vector2(_gullCentre.x - eye.x, _gullCentre.z - eye.z).magnitude > 200f) _gullCentre = OpenWater(eye);
            foreach (var g in _gulls)
            {
                // Speed is along the circle, so the angle turns by Speed / Radius a second.
                float a = g.Phase + t * g.Speed / g.Radius;
                g.Body.position = _gullCentre + new Vector3(Mathf.Cos(a) * g.Radius, g.Height, Mathf.Sin(a) * g.Radius);
                g.Body.rotation = Quaternion.LookRotation(new Vector3(-Mathf.Sin(a), 0f, Mathf.Cos(a)) * Mathf.Sign(g.Speed));
                // The left wing is mirrored, so the same flap goes the other way round Z.
                float flap = Mathf.Sin(t * 5f + g.Flap) * 30f;
                g.WingR.localRotation = Quaternion.Euler(0f, 0f, flap);
                g.WingL.localRotation = Quaternion.Euler(0f, 0f, -flap);
            }
            // Drift pieces not placed yet or left 150 behind are put back on open water; they bob and turn.
            foreach (var d in _drift)
            {
                if (float.IsNaN(d.Pos.x) || new Vector2(d.Pos.x - eye.x, d.Pos.z - eye.z).magnitude > 150f) d.Pos = OpenWater(eye);
                d.Yaw += d.Spin * dt;
                d.T.SetPositionAndRotation(d.Pos + Vector3.up * (Mathf.Sin(t * 1.5f + d.Spin) * 0.08f), Quaternion.Euler(0f, d.Yaw, 0f));
            }
            // The baitfish waits _nextJump seconds, then leaps a 0.8 s arc out of open water and hides again.
            if (_jumpT < 0f)
            {
                if ((_nextJump -= dt) > 0f) return;
                _jumpFrom = OpenWater(eye);
                _jumpTo = _jumpFrom + Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * Random.Range(1f, 2.5f);
                _jumpT = 0f;
                _jumper.gameObject.SetActive(true);
            }
            float u = (_jumpT += dt) / 0.8f;
            if (u >= 1f) { _jumpT = -1f; _nextJump = Random.Range(4f, 12f); _jumper.gameObject.SetActive(false); return; }
            // A parabola 1 high at its middle; the fish points along its path, nose up then down.
            _jumper.SetPositionAndRotation(Vector3.Lerp(_jumpFrom, _jumpTo, u) + Vector3.up * (4f * u * (1f - u)),
                Quaternion.LookRotation(_jumpTo - _jumpFrom + Vector3.up * (4f - 8f * u)));
        }

        /// <summary>A visible patch of open water near the camera: far enough to read as "out there", not on
        /// top of it, and not inside an island - sampled a few times, first open-water answer wins.</summary>
        static Vector3 OpenWater(Vector3 eye)
        {
            // Up to 12 tries in a 20-110 ring around the eye; the fallback is about 113 units out
            // diagonally and is never checked against islands.
            for (int i = 0; i < 12; i++)
            {
                float a = Random.Range(0f, Mathf.PI * 2f);
                float d = Random.Range(20f, 110f);
                var p = new Vector3(eye.x + Mathf.Cos(a) * d, 0f, eye.z + Mathf.Sin(a) * d);
                var isl = World.NearestIsland(p, 300f);
                // Open water means no island within 300, or island ground below -0.6 at that
                // point.
                if (isl == null || isl.GroundHeight(p) < -0.6f) return p;
            }
            return eye + new Vector3(80f, 0f, 80f);
        }
        #region mesh building

        /// <summary>A rigid part with one shared material (material holds the vertex-colour rarity
        /// term, same as the ground scatter).</summary>
        Transform Part(string name, Mesh mesh, Transform parent)
        {
            var go = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
            go.transform.SetParent(parent, false);
            go.GetComponent<MeshFilter>().sharedMesh = mesh;
            var r = go.GetComponent<MeshRenderer>();
            r.sharedMaterial = _mat;
            r.shadowCastingMode = ShadowCastingMode.Off;
            return go.transform;
        }

        static Mesh Box(Vector3 size, Color color, Vector3 offset)
        {
            var cube = Resources.GetBuiltinResource<Mesh>("Cube.fbx");
            var v = cube.vertices;
            // The built-in cube spans ±0.5, so after scaling it spans ±size/2 around offset.
            for (int i = 0; i < v.Length; i++) v[i] = Vector3.Scale(v[i], size) + offset;
            var m = new Mesh { name = "Ambient_Box", vertices = v, normals = cube.normals, triangles = cube.triangles, colors = Fill(color, v.Length) };
            m.RecalculateBounds();
            return m;
        }

        /// <summary>Five overlapping spheres in one mesh.</summary>
        static Mesh CloudMesh()
        {
            var sphere = Resources.GetBuiltinResource<Mesh>("Sphere.fbx");
            var parts = new CombineInstance[5];
            Vector3[] offs = { Vector3.zero, new Vector3(0.45f, -0.08f, 0.1f), new Vector3(-0.42f, -0.1f, -0.05f), new Vector3(0.15f, 0.22f, -0.12f), new Vector3(-0.15f, 0.12f, 0.18f) };
            float[] sc = { 1f, 0.7f, 0.65f, 0.6f, 0.55f };
            for (int i = 0; i < parts.Length; i++)
                parts[i] = new CombineInstance { mesh = sphere, transform = Matrix4x4.TRS(offs[i], Quaternion.identity, Vector3.one * sc[i]) };
            var m = new Mesh { name = "Ambient_Cloud" };
            // Merged into one submesh with transforms applied, so one material draws every sphere.
            m.CombineMeshes(parts, true, true);
            // Colours are set after combining because the built-in sphere has no vertex colours to
            // carry over.
            m.colors = Fill(new Color(1f, 1f, 1f), m.vertexCount);
            return m;
        }

        /// <summary>A baitfish: slim elongated body + a forked tail, pointing +Z like the fish models.</summary>
        static Mesh FishMesh()
        {
            var body = Box(new Vector3(0.06f, 0.09f, 0.32f), new Color(0.72f, 0.78f, 0.84f), Vector3.zero);
            var tail = Box(new Vector3(0.015f, 0.12f, 0.08f), new Color(0.35f, 0.45f, 0.55f), new Vector3(0f, 0f, -0.19f));
            var m = new Mesh { name = "Ambient_Fish" };
            // The Box meshes already hold colours, so combining keeps them; the tail offset places
            // it behind the body at -0.16 to -0.16-0.08.
            m.CombineMeshes(new[] { new CombineInstance { mesh = body, transform = Matrix4x4.identity }, new CombineInstance { mesh = tail, transform = Matrix4x4.identity } }, true, false);
            return m;
        }

        static Color[] Fill(Color c, int n)
        {
            var a = new Color[n];
            for (int i = 0; i < n; i++) a[i] = c;
            return a;
        }
        #endregion
        #region jumper

        /// <summary>
        /// A negative _jumpT means no jump is under way; _nextJump sets when the first one may
        /// start.
        /// </summary>
        float _jumpT = -1f, _nextJump = 3f;
        Transform _jumper;
        Vector3 _jumpFrom, _jumpTo, _gullCentre;
        #endregion
    }
}
