/*
 * Drives short-lived combat effects from one persistent root object: lazily built particle systems
 * for blood, gibs and splashes, one muzzle point light, and pooled line tracers and floating text
 * popups. Every public call first goes through Root, which rebuilds the root and clears all cached
 * state if the root has been destroyed. A ticker on the root calls Tick once per frame. Tick
 * expires tracers, switches the flash light off and animates popups. Expired tracers and popups go
 * back to their queues for reuse.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>
    ///   Co-op digital violence: blood, gibs, splashes, pooled tracers,
    ///   muzzle lights, floating damage / cash numbers. Everything is
    ///   reused and self-ticking so call sites stay one-liners.
    /// </summary>
    public static class Fx
    {
        /// <summary>
        /// LateUpdate runs after every Update in the frame, so effects spawned during Update are
        /// already registered when Tick checks expiry.
        /// </summary>
        class FxTicker : MonoBehaviour { void LateUpdate() => Fx.Tick(); }

        static GameObject _root;
        static ParticleSystem _blood, _gibs, _splash;
        static Light _flashLight;
        /// <summary>
        /// This is the absolute Time.time at which Tick turns the light off; each MuzzleFlash
        /// pushes it to now plus 0.04 s, so sustained fire keeps the one light lit.
        /// </summary>
        static float _flashOff;
        static readonly Queue<LineRenderer> _tracerPool = new();
        /// <summary>
        /// dieAt is an absolute Time.time, not a remaining duration.
        /// </summary>
        static readonly List<(LineRenderer lr, float dieAt)> _liveTracers = new();
        static readonly Queue<TextMeshPro> _popupPool = new();
        /// <summary>
        /// Tick derives each popup's rise, scale and fade from its age since born, and its position
        /// from the recorded start point.
        /// </summary>
        static readonly List<(TextMeshPro tmp, float born, Vector3 from)> _livePopups = new();

        static GameObject Root()
        {
            if (_root) return _root;
            // A destroyed root took every child with it, so cached systems, the light and pooled
            // renderers are stale; clearing them stops the pools from handing out destroyed
            // objects.
            _blood = _gibs = _splash = null; _flashLight = null;
            _tracerPool.Clear(); _liveTracers.Clear(); _popupPool.Clear(); _livePopups.Clear();
            _root = new GameObject("Fx");
            Object.DontDestroyOnLoad(_root);
            _root.AddComponent<FxTicker>();
            return _root;
        }

        static ParticleSystem Particles(string name, Color color, float size, float speed, float life,
            float gravity, Material mat, Mesh mesh = null)
        {
            var go = new GameObject(name);
            go.transform.SetParent(Root().transform, false);
            var ps = go.AddComponent<ParticleSystem>();
            var main = ps.main;
            // Emission stays disabled and nothing loops, so particles appear only through explicit
            // Emit calls.
            main.playOnAwake = false; main.loop = false;
            main.startLifetime = life; main.startSpeed = speed; main.startSize = size;
            main.startColor = color;
            main.gravityModifier = gravity;
            // In world space, particles already in flight stay put when Emit moves the shared
            // system to the next hit point.
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.maxParticles = 2000;
            var emission = ps.emission; emission.enabled = false;
            var shape = ps.shape; shape.enabled = true;
            shape.shapeType = ParticleSystemShapeType.Cone; shape.angle = 40f; shape.radius = 0.04f;
            var r = go.GetComponent<ParticleSystemRenderer>();
            r.sharedMaterial = mat;
            if (mesh != null) { r.renderMode = ParticleSystemRenderMode.Mesh; r.mesh = mesh; }
            else r.renderMode = ParticleSystemRenderMode.Billboard;
            r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            return ps;
        }

        static void Emit(ParticleSystem ps, Vector3 pos, Vector3 dir, int count)
        {
            ps.transform.position = pos;
            // A zero vector gives LookRotation no direction, so a near-zero one falls back to
            // identity and the cone points along +Z.
            ps.transform.rotation = dir.sqrMagnitude > 0.0001f ? Quaternion.LookRotation(dir) : Quaternion.identity;
            ps.Emit(count);
        }

        public static void Blood(Vector3 pos, Vector3 normal, int count = 18)
        {
            Root();
            if (_blood == null)
                _blood = Particles("FX_Blood", new Color(0.55f, 0.03f, 0.03f), 0.06f, 3.5f, 0.55f, 1f,
                    Mats.Get("BloodParticle"));
            Emit(_blood, pos, normal, count);
        }

        public static void Gibs(Vector3 pos, float scale = 1f)
        {
            Root();
            if (_gibs == null)
            {
                var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                var m = cube.GetComponent<MeshFilter>().sharedMesh;
                // Only the cube's built-in mesh is kept; the temporary object is discarded.
                Object.Destroy(cube);
                _gibs = Particles("FX_Gibs", new Color(0.7f, 0.2f, 0.2f), 0.12f, 4.5f, 1.2f, 1.2f, Mats.Get("FishBase"), m);
                var rot = _gibs.rotationOverLifetime; rot.enabled = true;
                // Each gib gets a random z spin between -6 and 6 radians per second.
                rot.z = new ParticleSystem.MinMaxCurve(-6f, 6f);
            }
            var main = _gibs.main;
            // The system is shared, so size is set on every call and affects only newly emitted
            // gibs. At scale 1 that gives size 0.08 and 12 gibs; at scale 0.5 it gives 0.04 and 9
            // gibs.
            main.startSize = 0.08f * scale;
            Emit(_gibs, pos, Vector3.up, Mathf.RoundToInt(6 + 6 * scale));
            Blood(pos, Vector3.up, 30);
        }

        public static void Splash(Vector3 pos, int count = 14)
        {
            Root();
            if (_splash == null)
                _splash = Particles("FX_Splash", new Color(0.85f, 0.95f, 1f, 0.9f), 0.07f, 2.5f, 0.7f, 1f,
                    Mats.Get("SplashParticle"));
            Emit(_splash, pos, Vector3.up, count);
        }

        public static void Tracer(Vector3 from, Vector3 to, float life = 0.06f)
        {
            Root();
            // The renderer is reused from the pool when one is free and built only when the pool
            // is empty.
            LineRenderer lr = _tracerPool.Count > 0 ? _tracerPool.Dequeue() : NewTracer();
            lr.enabled = true;
            lr.SetPosition(0, from); lr.SetPosition(1, to);
            // With the default 0.06 s life, the tracer is disabled and pooled on the first Tick at
            // or after that time.
            _liveTracers.Add((lr, Time.time + life));
        }

        static LineRenderer NewTracer()
        {
            var go = new GameObject("Tracer");
            go.transform.SetParent(Root().transform, false);
            var lr = go.AddComponent<LineRenderer>();
            lr.sharedMaterial = Mats.Get("Flash");
            lr.positionCount = 2;
            lr.startWidth = 0.02f; lr.endWidth = 0.005f;
            lr.useWorldSpace = true;
            lr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            return lr;
        }

        public static void MuzzleFlash(Vector3 pos)
        {
            Root();
            if (_flashLight == null)
            {
                var go = new GameObject("MuzzleLight");
                go.transform.SetParent(_root.transform, false);
                _flashLight = go.AddComponent<Light>();
                _flashLight.type = LightType.Point;
                _flashLight.color = new Color(1f, 0.8f, 0.4f);
                _flashLight.intensity = 6f; _flashLight.range = 6f;
                _flashLight.enabled = false;
            }
            _flashLight.transform.position = pos;
            _flashLight.enabled = true;
            _flashOff = Time.time + 0.04f;
        }

        public static void Popup(Vector3 pos, string text, Color color, float size = 6f)
        {
            Root();
            TextMeshPro tmp = _popupPool.Count > 0 ? _popupPool.Dequeue() : NewPopup();
            // Pooled popups were deactivated by Tick, so they have to be switched back on.
            tmp.gameObject.SetActive(true);
            tmp.text = text; tmp.color = color; tmp.fontSize = size;
            tmp.transform.position = pos;
            // The spawn position is stored because Tick rewrites the transform from it every
            // frame.
            _livePopups.Add((tmp, Time.time, pos));
        }

        static TextMeshPro NewPopup()
        {
            var go = new GameObject("Popup");
            go.transform.SetParent(Root().transform, false);
            var tmp = go.AddComponent<TextMeshPro>();
            tmp.alignment = TextAlignmentOptions.Center;
            tmp.fontStyle = FontStyles.Bold;
            tmp.outlineWidth = 0.2f; tmp.outlineColor = new Color32(0, 0, 0, 200);
            tmp.rectTransform.sizeDelta = new Vector2(8f, 2f);
            return tmp;
        }

        internal static void Tick()
        {
            float t = Time.time;
            // Iterating backwards lets RemoveAt run without skipping the entry that shifts into
            // the freed slot.
            for (int i = _liveTracers.Count - 1; i >= 0; i--)
            {
                if (t >= _liveTracers[i].dieAt)
                {
                    _liveTracers[i].lr.enabled = false;
                    _tracerPool.Enqueue(_liveTracers[i].lr);
                    _liveTracers.RemoveAt(i);
                }
            }
            if (_flashLight != null && _flashLight.enabled && t >= _flashOff) _flashLight.enabled = false;

            var cam = Camera.main;
            for (int i = _livePopups.Count - 1; i >= 0; i--)
            {
                var (tmp, born, from) = _livePopups[i];
                float age = t - born;
                // Popups live 1.6 s before returning to the pool.
                if (age >= 1.6f)
                {
                    tmp.gameObject.SetActive(false);
                    _popupPool.Enqueue(tmp);
                    _livePopups.RemoveAt(i);
                    continue;
                }
                float p = age / 1.6f;
                // The popup rises 1.2 m over its life; at age 0.8 s, p is 0.5, so it sits 0.6 m
                // above its start.
                tmp.transform.position = from + Vector3.up * (1.2f * p);
                // The popup starts at 1.4 times its size and shrinks to 1 over the first 0.25 s;
                // at age 0.125 s the scale is 1.2.
                float pop = Mathf.Lerp(1.4f, 1f, Mathf.Clamp01(age / 0.25f));
                tmp.transform.localScale = Vector3.one * pop;
                if (cam != null)
                    tmp.transform.rotation = Quaternion.LookRotation(tmp.transform.position - cam.transform.position);
                // Alpha holds at 1 until p reaches 0.6 (age 0.96 s), then eases to 0 at p = 1; at
                // p = 0.8 the input is 0.5, giving alpha 0.5.
                Color c = tmp.color; c.a = 1f - Mathf.SmoothStep(0f, 1f, Mathf.Clamp01((p - 0.6f) / 0.4f));
                tmp.color = c;
            }
        }
    }
}
