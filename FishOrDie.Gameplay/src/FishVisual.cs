/*
 * Builds the visible body of a fish and drives its hit flash and death tint, and also holds two
 * helpers used while fishing, CastTrail and FightFishPose. Attach uses the species' art prefab
 * when one exists, scaling it by RigScale; otherwise it builds a procedural body from the Look
 * table, sized by LengthFromWeight. Meshes and materials are cached statically and shared by every
 * fish that uses them. The path an instance took decides whether Flash, SetDead and Update work
 * through a property block on the rig renderers or through the body material's colour.
 */
using System.Collections.Generic;
using UnityEngine;
using FishOrDie.Rules;
using FishOrDie.Core.Sim;

namespace FishOrDie.Gameplay
{
    public class FishVisual : MonoBehaviour
    {
        public float LengthM { get; private set; }
        public float CenterHeightM { get; private set; }

        public FishRig Rig { get; private set; }

        /// <summary>
        /// Shape and colour of a procedural body; the fractions are relative to a body length of
        /// one along z.
        /// </summary>
        public struct Look
        {
            public float HeightFrac, WidthFrac, Tail, Dorsal;
            public Color Body, Belly;
            public bool Emissive, Box;
        }

        static readonly Dictionary<ushort, Look> Looks = new Dictionary<ushort, Look>
        {
            [1]  = new Look { HeightFrac = 0.36f, WidthFrac = 0.18f, Tail = 0.9f, Dorsal = 0.25f, Body = new Color(0.42f, 0.50f, 0.28f), Belly = new Color(0.85f, 0.85f, 0.70f) },
            [2]  = new Look { HeightFrac = 0.22f, WidthFrac = 0.12f, Tail = 1.0f, Dorsal = 0.12f, Body = new Color(0.72f, 0.76f, 0.80f), Belly = new Color(0.92f, 0.92f, 0.92f) },
            [3]  = new Look { HeightFrac = 0.26f, WidthFrac = 0.16f, Tail = 0.9f, Dorsal = 0.18f, Body = new Color(0.50f, 0.38f, 0.25f), Belly = new Color(0.85f, 0.80f, 0.65f) },
            [4]  = new Look { HeightFrac = 0.38f, WidthFrac = 0.20f, Tail = 0.9f, Dorsal = 0.30f, Body = new Color(0.16f, 0.36f, 0.22f), Belly = new Color(0.80f, 0.82f, 0.68f) },
            [5]  = new Look { HeightFrac = 0.40f, WidthFrac = 0.20f, Tail = 1.3f, Dorsal = 0.28f, Body = new Color(0.80f, 0.20f, 0.15f), Belly = new Color(0.95f, 0.75f, 0.65f) },
            [6]  = new Look { HeightFrac = 0.46f, WidthFrac = 0.30f, Tail = 0.8f, Dorsal = 0.22f, Body = new Color(0.45f, 0.30f, 0.20f), Belly = new Color(0.78f, 0.70f, 0.55f) },
            [7]  = new Look { HeightFrac = 0.30f, WidthFrac = 0.30f, Tail = 0.4f, Dorsal = 0.00f, Body = new Color(0.55f, 0.30f, 0.95f), Belly = new Color(0.80f, 0.60f, 1.00f), Emissive = true },
            [8]  = new Look { HeightFrac = 0.14f, WidthFrac = 0.12f, Tail = 0.5f, Dorsal = 0.10f, Body = new Color(0.10f, 0.12f, 0.15f), Belly = new Color(0.35f, 0.38f, 0.40f) },
            [9]  = new Look { HeightFrac = 0.30f, WidthFrac = 0.22f, Tail = 1.1f, Dorsal = 0.35f, Body = new Color(0.40f, 0.42f, 0.45f), Belly = new Color(0.75f, 0.75f, 0.72f) },
            [10] = new Look { HeightFrac = 0.50f, WidthFrac = 0.40f, Tail = 0.0f, Dorsal = 0.00f, Body = new Color(0.35f, 0.22f, 0.12f), Belly = new Color(0.35f, 0.22f, 0.12f), Box = true },
        };

        static readonly Dictionary<int, Mesh> MeshCache = new Dictionary<int, Mesh>();
        static readonly Dictionary<ushort, Material> MatCache = new Dictionary<ushort, Material>();

        /// <summary>
        /// Species missing from the table fall back to the look of species 1.
        /// </summary>
        public static Look LookOf(ushort species)
        {
            return Looks.TryGetValue(species, out var l) ? l : Looks[1];
        }

        public static float LengthFromWeight(int weightG)
        {
            // Weight is floored at 20 g before the cube root, so length grows with the cube root
            // of weight: 1000 g gives about 0.51 m, and anything up to 20 g gives about 0.14 m.
            float volume = Mathf.Max(0.02f, weightG / 1000f) / 1e-5f;
            return Mathf.Pow(volume, 1f / 3f) * 1.1f / 100f;
        }

        public static float RigScale(in SpeciesDef def, int weightG)
        {
            // Cube root of weight over the species' typical weight, clamped to 0.5..2: a fish of
            // eight times the typical weight scales by 2, and one of an eighth scales by 0.5.
            return Mathf.Clamp(Mathf.Pow(Mathf.Max(0.005f, weightG / 1000f)
                / Mathf.Max(0.005f, def.TypKg), 1f / 3f), 0.5f, 2f);
        }

        public static FishVisual Attach(GameObject go, ushort species, int weightG, byte variant = 0)
        {
            if (Species.TryGet(species, out var def))
            {
                var prefab = FodArt.Prefab(def.Key);
                if (prefab != null)
                    return AttachRig(go, prefab, in def, weightG, variant);
            }
            // Without a species definition or a prefab, a procedural body is built instead.
            var look = LookOf(species);
            float len = LengthFromWeight(weightG);

            var bodyGo = new GameObject("Body");
            bodyGo.transform.SetParent(go.transform, false);
            var mf = bodyGo.AddComponent<MeshFilter>();
            var mr = bodyGo.AddComponent<MeshRenderer>();

            mf.sharedMesh = look.Box ? BoxMesh() : BodyMesh(look);
            mr.sharedMaterial = MaterialFor(species, look);

            // The cube is stretched into a box, while the fish mesh is one unit long on z and is
            // scaled uniformly by the length.
            bodyGo.transform.localScale = look.Box ? new Vector3(len * 0.45f, len * 0.5f, len) : Vector3.one * len;

            var fv = go.AddComponent<FishVisual>();
            fv.LengthM = len;
            fv._renderer = mr;
            fv._baseColor = look.Body;
            fv.CenterHeightM = Mathf.Max(0.05f, len * 0.16f);
            return fv;
        }

        static FishVisual AttachRig(GameObject go, GameObject prefab, in SpeciesDef def,
            int weightG, byte variant)
        {
            var scale = RigScale(in def, weightG);
            var holderGo = new GameObject("Body");
            holderGo.layer = go.layer;
            holderGo.transform.SetParent(go.transform, false);
            holderGo.transform.localScale = Vector3.one * scale;

            var art = Object.Instantiate(prefab, holderGo.transform, false);
            art.name = "Rig";
            WorldAssets.SetLayerRecursive(art, go.layer);

            var fv = go.AddComponent<FishVisual>();
            fv.Rig = art.GetComponent<FishRig>();
            fv._rigRenderers = art.GetComponentsInChildren<Renderer>(true);

            // A non-zero variant replaces every rig renderer's shared material with the rarity
            // material, when FodArt supplies one.
            if (variant != 0)
            {
                var rarity = FodArt.Rarity(variant);
                if (rarity != null)
                    foreach (var r in fv._rigRenderers) r.sharedMaterial = rarity;
            }

            // Without a FishRig the model is taken as 1 m long with a 0.10 m centre height, both
            // multiplied by the rig scale.
            float baseLen = fv.Rig != null ? fv.Rig.modelLength : 1f;
            fv.LengthM = baseLen * scale;
            fv.CenterHeightM = Mathf.Max(0.04f,
                (fv.Rig != null ? fv.Rig.centerHeight : 0.10f) * scale);
            if (fv.Rig != null) fv.Rig.SetMass(Mathf.Max(0.05f, weightG / 1000f));
            return fv;
        }

        public Vector3 CapsuleSize
        {
            get
            {
                // Width always uses the species-1 fraction 0.18 whatever the species, so a 0.5 m
                // fish gives 0.09 by 0.15 by 0.5.
                var look = LookOf(1);
                return new Vector3(LengthM * look.WidthFrac, LengthM * 0.3f, LengthM);
            }
        }

        public void Flash()
        {
            _flash = 1f;
            // Rig fish show the flash at once; procedural fish pick it up in the next Update.
            if (Rig != null) ApplyBlock();
        }

        public void SetDead()
        {
            // Rig fish, and fish without a renderer, mark death in the property block; procedural
            // fish get an instanced material tinted 60 percent towards grey.
            if (Rig != null || _renderer == null)
            {
                _dead = 1f;
                ApplyBlock();
                return;
            }
            _renderer.material.SetColor("_BaseColor", Color.Lerp(_baseColor, Color.grey, 0.6f));
        }

        /// <summary>
        /// Set only on the rig path, as is Rig; _renderer and _baseColor are set only on the
        /// procedural path.
        /// </summary>
        Renderer[] _rigRenderers;
        MaterialPropertyBlock _mpb;
        float _dead;

        Renderer _renderer;
        Material _instance;
        float _flash;
        Color _baseColor;

        void ApplyBlock()
        {
            if (_rigRenderers == null) return;
            if (_mpb == null) _mpb = new MaterialPropertyBlock();
            _mpb.SetFloat("_Flash", _flash);
            _mpb.SetFloat("_Dead", _dead);
            // When neither effect is active the block is removed, so the renderers fall back to
            // their material values.
            bool clear = _flash <= 0f && _dead <= 0f;
            foreach (var r in _rigRenderers)
            {
                if (r == null) continue;
                if (clear) r.SetPropertyBlock(null);
                else r.SetPropertyBlock(_mpb);
            }
        }

        void Update()
        {
            if (Rig != null || _renderer == null)
            {
                if (_flash > 0f)
                {
                    // Flash decays at 8 per second, so a full flash fades in 0.125 s.
                    _flash = Mathf.MoveTowards(_flash, 0f, Time.deltaTime * 8f);
                    ApplyBlock();
                }
                return;
            }

            if (_flash > 0f)
            {
                _flash = Mathf.MoveTowards(_flash, 0f, Time.deltaTime * 8f);
                // Reading material creates a per-renderer copy on first use, so the shared cached
                // material is not recoloured.
                if (_instance == null) _instance = _renderer.material;
                _instance.SetColor("_BaseColor", Color.Lerp(_baseColor, Color.white, _flash));
            }
        }

        static Material MaterialFor(ushort species, Look look)
        {
            if (MatCache.TryGetValue(species, out var m) && m != null) return m;
            m = Mats.Clone("FishBase", look.Body);
            m.SetFloat("_Smoothness", 0.55f);
            if (look.Emissive)
            {
                m.EnableKeyword("_EMISSION");
                m.SetColor("_EmissionColor", look.Body * 1.5f);
            }
            MatCache[species] = m;
            return m;
        }

        static Mesh BoxMesh()
        {
            // Key -1 holds the cube mesh; a temporary primitive supplies it and is then destroyed
            // while its mesh stays cached.
            if (MeshCache.TryGetValue(-1, out var m) && m != null) return m;
            var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
            m = go.GetComponent<MeshFilter>().sharedMesh;
            Object.Destroy(go);
            MeshCache[-1] = m;
            return m;
        }

        static Mesh BodyMesh(Look look)
        {
            // Looks with the same field values produce the same hash and so share one mesh.
            int key = look.GetHashCode();
            if (MeshCache.TryGetValue(key, out var cached) && cached != null) return cached;

            const int segs = 14, sides = 10;
            var verts = new List<Vector3>();
            var tris = new List<int>();

            // Fifteen rings of ten vertices run from z = 0.5 to z = -0.5, with the tail fins added
            // behind -0.5.
            for (int i = 0; i <= segs; i++)
            {
                float t = (float)i / segs;
                float z = 0.5f - t;
                // The profile peaks where t^0.75 = 0.5, at t ≈ 0.40 (z ≈ 0.10), which puts the
                // widest part ahead of the middle; the 0.02 floor keeps the end rings from
                // collapsing to a point.
                float s = Mathf.Sin(Mathf.PI * Mathf.Pow(t, 0.75f));
                s = Mathf.Max(s, 0.02f);
                float h = look.HeightFrac * 0.5f * s;
                float w = look.WidthFrac * 0.5f * s;
                for (int j = 0; j < sides; j++)
                {
                    float a = (float)j / sides * Mathf.PI * 2f;
                    verts.Add(new Vector3(Mathf.Cos(a) * w, Mathf.Sin(a) * h, z));
                }
            }

            for (int i = 0; i < segs; i++)
                for (int j = 0; j < sides; j++)
                {
                    int a = i * sides + j;
                    // The modulo wraps the last side back to the first so each ring closes; each
                    // quad between rings gives two triangles, 280 in all.
                    int b = i * sides + (j + 1) % sides;
                    int c = (i + 1) * sides + j;
                    int d = (i + 1) * sides + (j + 1) % sides;
                    tris.Add(a); tris.Add(c); tris.Add(b);
                    tris.Add(b); tris.Add(c); tris.Add(d);
                }

            if (look.Tail > 0f)
            {
                // Two tail lobes meet at the body's end; for species 1 each reaches 0.36 × 0.9 ×
                // 0.6 ≈ 0.19 up or down and 0.16 back.
                float len = look.HeightFrac * look.Tail * 0.6f;
                Vector3 tip = new Vector3(0, 0, -0.5f);
                Vector3 up = new Vector3(0, len, -0.5f - 0.18f * look.Tail);
                Vector3 mid = new Vector3(0, len * 0.25f, -0.56f);
                Vector3 dn = new Vector3(0, -len, -0.5f - 0.18f * look.Tail);
                Vector3 md = new Vector3(0, -len * 0.25f, -0.56f);
                AddFin(verts, tris, tip, up, mid);
                AddFin(verts, tris, tip, md, dn);
            }

            if (look.Dorsal > 0f)
            {
                float len = look.HeightFrac * 0.5f;
                AddFin(verts, tris,
                    new Vector3(0, len * 0.8f, 0.15f),
                    new Vector3(0, len + look.Dorsal * 0.35f, -0.05f),
                    new Vector3(0, len * 0.8f, -0.25f));
            }

            var mesh = new Mesh { name = "Fish" };
            mesh.SetVertices(verts);
            mesh.SetTriangles(tris, 0);
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            MeshCache[key] = mesh;
            return mesh;
        }

        static void AddFin(List<Vector3> verts, List<int> tris, Vector3 a, Vector3 b, Vector3 c)
        {
            int i = verts.Count;
            verts.Add(a); verts.Add(b); verts.Add(c);
            tris.Add(i); tris.Add(i + 1); tris.Add(i + 2);
            int j = verts.Count;
            // Each fin triangle is added a second time with reversed winding on its own vertices,
            // so it shows from both sides with separate normals.
            verts.Add(a); verts.Add(c); verts.Add(b);
            tris.Add(j); tris.Add(j + 1); tris.Add(j + 2);
        }

    }

    /// <summary>
    /// Records the line's laid path as lure positions spaced at least 0.6 m apart, each sinking at
    /// 1.2 m/s but never ending below the water height at its x and z.
    /// </summary>
    public class CastTrail
    {
        public const float SinkMps = 1.2f;
        public const float Spacing = 0.6f;
        const int Max = 96;

        /// <summary>
        /// Two extra slots hold the rod tip and the lure around up to 96 laid points.
        /// </summary>
        readonly Vector3[] _pts = new Vector3[Max + 2];
        readonly Vector3[] _laid = new Vector3[Max];
        int _n;

        public void Begin(Vector3 lure)
        {
            _n = 0;
            _laid[_n++] = lure;
        }

        public Vector3[] Update(Vector3 tip, Vector3 lure, float dt, out int count)
        {
            for (int i = 0; i < _n; i++)
            {
                var lp = _laid[i];
                lp.y = Mathf.Max(lp.y - SinkMps * dt, FishingLine.WaterAt(lp.x, lp.z));
                _laid[i] = lp;
            }

            if (_n == 0 || (lure - _laid[_n - 1]).sqrMagnitude > Spacing * Spacing)
            {
                if (_n == Max)
                {
                    System.Array.Copy(_laid, 1, _laid, 0, Max - 1);
                    _n--;
                }
                _laid[_n++] = lure;
            }

            var chord = lure - tip;
            int start = 0;
            while (start < _n - 1 && Vector3.Dot(_laid[start] - tip, chord) <= 0f) start++;

            count = 0;
            _pts[count++] = tip;
            for (int i = start; i < _n; i++) _pts[count++] = _laid[i];
            _pts[count++] = lure;
            // The returned array is reused on every call and only the first count entries are
            // valid; for example, the tip, three points and the lure give 5.
            return _pts;
        }
    }

    public static class FightFishPose
    {
        public static float Depth(bool running, bool spent, float runDepth = 0.25f)
        {
            if (running) return runDepth;
            return spent ? 0.05f : 0.12f;
        }

        public static float Y(Vector3 at, bool running, bool spent, FishBreach breach,
            float runDepth = 0.25f)
        {
            float surf = WaterSurface.HeightAt(at);
            return breach != null && breach.Active ? surf + breach.Height
                : surf - Depth(running, spent, runDepth);
        }

        public static void Apply(FishVisual body, Vector3 at, Vector3 angler,
            bool running, bool spent, float lineRateMps, FishBreach breach,
            ref float yaw, float dt, in FightProfile profile, float massKg,
            float runDepth = 0.25f)
        {
            var tr = body.transform;
            tr.position = new Vector3(at.x, Y(at, running, spent, breach, runDepth), at.z);

            var diff = at - angler;
            diff.y = 0f;
            bool leaping = breach != null && breach.Active;
            // Heading only changes when the fish is more than about 3 cm away horizontally, is not
            // leaping, and the line moves faster than 0.05 m/s.
            if (diff.sqrMagnitude > 1e-3f && !leaping && Mathf.Abs(lineRateMps) > 0.05f)
            {
                bool reeling = lineRateMps > 0f;
                // A positive line rate points the fish along the angler-to-fish direction, and a
                // negative rate points it back toward the angler.
                float heading = Mathf.Atan2(reeling ? diff.x : -diff.x,
                    reeling ? diff.z : -diff.z) * Mathf.Rad2Deg;
                // The 1 − exp(−4·dt) factor makes turning independent of frame rate; at 60 fps
                // each frame closes about 6 percent of the gap.
                yaw = Mathf.LerpAngle(yaw, heading, 1f - Mathf.Exp(-4f * dt));
            }

            // Side-to-side sway is 5° at 1.5 rad/s when spent, 10° at 3 when running and 22° at 7
            // otherwise, with none while leaping.
            float sway = leaping ? 0f
                : spent ? Mathf.Sin(Time.time * 1.5f) * 5f
                : running ? Mathf.Sin(Time.time * 3.0f) * 10f
                          : Mathf.Sin(Time.time * 7f) * 22f;
            tr.rotation = Quaternion.Euler(0f, yaw, 0f)
                        * Quaternion.Euler(leaping ? breach.PitchDeg : 0f, sway, 0f);

            if (body.Rig != null)
            {
                body.Rig.Motion = leaping ? FishMotion.Thrash
                    : spent ? FishMotion.Spent
                    : running ? FishMotion.Run : FishMotion.Thrash;
                // Leaping counts as not running here, so the beat follows thrashing unless the
                // fish is spent.
                body.Rig.BeatHz = BeatHz(body.LengthM, running && !leaping, spent,
                    in profile, massKg);
                return;
            }

            var art = tr.Find("Body");
            if (art != null)
            {
                float amp = spent ? 6f : (running || leaping) ? 14f : 24f;
                float freq = spent ? 4f : 12f;
                art.localRotation = Quaternion.Euler(0f,
                    0f, Mathf.Sin(Time.time * freq) * amp);
            }
        }

        public static float BeatHz(float lengthM, bool running, bool spent,
            in FightProfile profile, float massKg)
        {
            if (spent) return FishSwim.TailBeatHz(FishSwim.SpentMps(lengthM), lengthM);
            if (!running) return FishSwim.ThrashHz(massKg);
            return FishSwim.TailBeatHz(FishSwim.RunMps(in profile, lengthM), lengthM);
        }

        public static void Splashes(FishBreach breach, Vector3 at)
        {
            // Plays only on the frame the breach leaves or re-enters the water, using the surface
            // height at the fish's x and z.
            if (!breach.JustLeft && !breach.JustLanded) return;
            var pos = new Vector3(at.x, WaterSurface.HeightAt(at), at.z);
            Fx.Splash(pos, 14);
            Sfx.PlayAt("fish_breach_m", pos,
                breach.JustLanded ? 1f : 0.7f, breach.JustLanded ? 0.9f : 1.05f);
        }
    }
}
