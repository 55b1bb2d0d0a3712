using FishOrDie.Core.Sim;
using UnityEngine;
using SVector3 = System.Numerics.Vector3;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// Funções da linha de pesca sobre o motor de corda RopeSim (Core/Sim).
    /// </summary>
    public static class FishingLine
    {
        public const float TipWidth = 0.008f;
        public const float LureWidth = 0.03f;

        public static readonly SVector3 Gravity = new SVector3(0, -9.81f, 0);

        /// <summary>Comprimento de repouso da corda até a isca (tension 0..1): folga em repouso, alinha ao repuxo.</summary>
        public static float RestLength(float dist, float tension01)
        {
            // Slack shrinks as tension rises and is gone from tension 0.5 up; e.g. dist 10 gives
            // 10.8 at tension 0, 10.4 at 0.25 and 10 at 0.5 or more. Never shorter than 0.5 so a
            // lure at the tip still has a rope.
            return Mathf.Max(0.5f, dist * Mathf.Lerp(1.08f, 1.0f, Mathf.Clamp01(Mathf.Clamp01(tension01) * 2f)));
        }

        /// <summary>Aproxima o comprimento de repouso da corda no tempo: alvo = RestLength.</summary>
        public static void Ease(RopeSim rope, float dist, float tension01, float dt)
        {
            // The 6 is the easing rate passed to RopeSim, so the length approaches the target over
            // several frames instead of jumping.
            rope.EaseLength(RestLength(dist, tension01), dt, 6f);
        }

        /// <summary>Carga em repouso conforme a tensão da linha.</summary>
        public static float IdleLoad(float tension01) => 0.06f + 0.6f * tension01;

        /// <summary>Direção da puxada: do primeiro nó da corda ao segundo.</summary>
        public static Vector3 PullAt(RopeSim rope)
        {
            // Needs a rope of at least two nodes. The result is not normalized, so its length is
            // the first segment length.
            var a = rope[1] - rope[0];
            return new Vector3(a.X, a.Y, a.Z);
        }

        /// <summary>
        /// Shared scratch buffer, grown but never shrunk, so LayAlong does not allocate per call;
        /// not safe for concurrent use.
        /// </summary>
        private static SVector3[] _lay = new SVector3[128];
        public static SVector3 ToS(Vector3 v) => new SVector3(v.x, v.y, v.z);

        /// <summary>Reposiciona a corda ao longo dos pontos dados.</summary>
        public static void LayAlong(RopeSim rope, Vector3[] pts, int count)
        {
            // pts must hold at least count points; only the first count entries of _lay are
            // meaningful after the call.
            if (_lay.Length < count) _lay = new SVector3[count];
            for (int i = 0; i < count; i++) _lay[i] = ToS(pts[i]);
            rope.ResetAlong(_lay, count);
        }

        /// <summary>Nível da água na posição (x, z).</summary>
        public static float WaterAt(float x, float z) => WaterSurface.HeightAt(new Vector3(x, 0, z));
    }

    /// <summary>Desenha os nós do RopeSim como segmentos de LineRenderer.</summary>
    public class LineRendererBridge : MonoBehaviour
    {
        LineRenderer _lr;
        Vector3[] _buf;
        public float Hum;                  // vibração do fio sob tração

        public static LineRendererBridge Create(string name = "FishingLine")
        {
            var go = new GameObject(name);
            var lr = go.AddComponent<LineRenderer>();
            lr.sharedMaterial = Mats.Get("Line");
            // Thin at the rod tip, thicker at the lure end.
            lr.startWidth = FishingLine.TipWidth;
            lr.endWidth = FishingLine.LureWidth;
            lr.useWorldSpace = true;
            lr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            lr.receiveShadows = false;
            lr.positionCount = 0;
            var b = go.AddComponent<LineRendererBridge>();
            b._lr = lr;
            return b;
        }

        public void Apply(RopeSim rope)
        {
            // The buffer is reallocated only when the node count changes, so a steady rope reuses
            // it every frame.
            if (_buf == null || _buf.Length != rope.Count) _buf = new Vector3[rope.Count];
            int N = rope.Count; float t = Time.time * 70f;
            for (int i = 0; i < N; i++)
            {
                var p = rope[i];
                // vibração: seno ao longo da corda, zerado nas duas pontas
                float j = Hum > 0f ? Hum * Mathf.Sin(Mathf.PI * i / (N - 1)) * Mathf.Sin(t + i * 1.3f) : 0f;
                _buf[i] = new Vector3(p.X, p.Y + j, p.Z);
            }
            _lr.positionCount = _buf.Length;
            _lr.SetPositions(_buf);
        }

        /// <summary>
        /// Draws a two-point line, for when no rope simulation is being shown.
        /// </summary>
        public void SetStraight(Vector3 a, Vector3 b)
        {
            _lr.positionCount = 2; _lr.SetPosition(0, a); _lr.SetPosition(1, b);
        }

        public void Show(bool on) { if (_lr != null) _lr.enabled = on; }
    }

    /// <summary>Onde a isca está: na mão, voando, boiando ou presa no terreno.</summary>
    public enum LureState { Held, Flying, Floating, Grounded }

    /// <summary>
    /// A isca: voa ao ser arremessada, boia na superfície da água e para onde bater no terreno.
    /// </summary>
    public class LureBody : MonoBehaviour
    {
        public LureState State { get; private set; }
        public event System.Action<Vector3> Splashed;   // caiu na água pela primeira vez
        public event System.Action<Vector3> Snagged;    // bateu no terreno/obstáculo

        Rigidbody _rb;
        float _bob;

        public static LureBody Create()
        {
            var go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            go.name = "Lure";
            go.transform.localScale = Vector3.one * 0.12f;
            // If the "Lure" layer is missing this gets -1, which is not a valid layer, so the
            // project must define it.
            go.layer = LayerMask.NameToLayer("Lure"); // nunca pesca a si mesma
            go.GetComponent<Renderer>().sharedMaterial = Mats.Get("Lure");
            var rb = go.AddComponent<Rigidbody>();
            rb.mass = 0.03f; rb.linearDamping = 0.1f;
            // Continuous detection stops a small fast lure from passing through thin ground during
            // a cast.
            rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            rb.interpolation = RigidbodyInterpolation.Interpolate; // suaviza o movimento entre atualizações de física
            // Starts kinematic and inactive; only Launch turns physics on.
            rb.isKinematic = true;
            var lure = go.AddComponent<LureBody>();
            go.SetActive(false);
            return lure;
        }

        void Awake() { _rb = GetComponent<Rigidbody>(); }

        /// <summary>Solta a isca no ar com a velocidade dada.</summary>
        public void Launch(Vector3 position, Vector3 velocity)
        {
            gameObject.SetActive(true);
            transform.position = position;
            // Both the transform and the body are set, so an interpolated body does not blend from
            // its old position on the first step.
            _rb.position = position;
            _rb.isKinematic = false;
            _rb.linearVelocity = velocity;
            _rb.angularVelocity = Vector3.zero;
            State = LureState.Flying;
        }

        public void Place(Vector3 position)
        {
            gameObject.SetActive(true);
            _rb.isKinematic = true;
            transform.position = position;
            State = LureState.Floating;
        }

        public void Hold()
        {
            State = LureState.Held;
            _rb.isKinematic = true;
            // Deactivation also stops FixedUpdate and collisions while the lure is in hand.
            gameObject.SetActive(false);
        }

        /// <summary>Sendo puxada: segue a posição dada livremente, mesmo sobre o terreno.</summary>
        public void MoveTo(Vector3 position)
        {
            // Pulling a grounded lure sets it back to Floating, so FixedUpdate snaps it to water
            // height on the next step even over land.
            if (State == LureState.Grounded) State = LureState.Floating; // puxou de volta: voltou a ser puxável
            _rb.isKinematic = true;
            transform.position = position;
        }

        void FixedUpdate()
        {
            if (State == LureState.Flying)
            {
                // bateu na água (ou caiu fundo demais): assenta na superfície
                bool wet = WaterSurface.DepthAt(transform.position) > 0f;
                // The -20 floor ends a flight that never meets water or ground, so the lure cannot
                // fall forever.
                if (wet || transform.position.y < -20f)
                {
                    State = LureState.Floating;
                    _rb.isKinematic = true;
                    // Snaps to the surface height at the impact (x, z); Splashed gets that
                    // position, not where the body was.
                    Vector3 p = transform.position; p.y = WaterSurface.HeightAt(p); transform.position = p;
                    Splashed?.Invoke(p);
                }
            }
            else if (State == LureState.Floating)
            {
                _bob += Time.fixedDeltaTime * 3f;
                Vector3 p = transform.position;
                // Floats 0.02 below the surface, rising to the surface and falling to 0.04 below,
                // with a period of about 2.1 s (3 rad/s).
                p.y = WaterSurface.HeightAt(p) - 0.02f + Mathf.Sin(_bob) * 0.02f; // boia sobre a água
                transform.position = p;
            }
        }

        void OnCollisionEnter(Collision c)
        {
            // Only the first contact of a flight counts; once kinematic, later contacts change
            // nothing.
            if (State != LureState.Flying) return;
            // Keeps a water collider from turning the hit into Grounded; water is handled by
            // FixedUpdate.
            if (c.gameObject.layer == LayerMask.NameToLayer("Water")) return; // água = Floating, não Grounded
            State = LureState.Grounded; // bateu no terreno
            _rb.isKinematic = true;
            Snagged?.Invoke(transform.position);
        }
    }
}
