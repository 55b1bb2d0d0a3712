using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// A vara em primeira pessoa: usa o modelo do artigo (clipe "Bend") ou um fallback primitivo com uma junta
    /// na ponta (TipPivot), e verga conforme a carga da linha (0..1.5).
    /// </summary>
    public class RodViewModel : MonoBehaviour
    {
        public Transform Tip { get; private set; }

        Transform _tipSegment;  // junta da ponta — só no fallback primitivo
        GameObject _model;      // rig do artigo: a flexão é o clipe "Bend" amostrado, sem Animator no loop de render
        AnimationClip _bendClip;
        Transform[] _joints;    // juntas que podem ser giradas em torno do eixo longo da vara
        Vector3 _long, _curl;   // eixo longo da vara (parent local) e direção do arqueamento de teste
        Vector3 _pull;          // repuxada da corda no mundo: o arqueamento segue a direção da puxada
        float _charge;   // 0..1 — levanta enquanto carrega o arremesso
        float _bend;     // 0..1.5 — arqueia com a tensão da linha
        float _twitch;   // pico do tremor (decai)
        const float RestPitch = -18f;

        /// <summary>Levantamento base do artigo sobre o punho (0 = alinhado com a mira).</summary>
        public const float FirstPersonLiftDeg = 0f;

        /// <summary>Expoente que atenua a curva pela fração lateral da tração.</summary>
        const float AcrossExponent = 0.5f;

        /// <summary>Cria a vara sob o viewModelRoot: o modelo do artigo ou, sem ele, um fallback primitivo.</summary>
        public static RodViewModel Create(Transform viewModelRoot)
        {
            var vm = new GameObject("Rod");
            vm.transform.SetParent(viewModelRoot, false);
            vm.transform.localPosition = new Vector3(0.05f, -0.05f, 0f);
            var rod = vm.AddComponent<RodViewModel>();

            var prefab = FodArt.Prefab("rod_spinning");
            if (prefab != null)
            {
                var model = Object.Instantiate(prefab, vm.transform, false);
                model.name = "Model";
                var animator = model.GetComponentInChildren<Animator>();
                if (animator != null && animator.runtimeAnimatorController != null)
                {
                    // os clipes são amostrados direto, sem loop de update do Animator: o controle vem do RodViewModel
                    animator.enabled = false;
                    rod._model = animator.gameObject;
                    rod._bendClip = System.Array.Find(animator.runtimeAnimatorController.animationClips,
                        c => c.name == "Bend");
                }

                var sockets = model.GetComponent<FodSockets>();
                // Without sockets or a rodTip the model root is the tip, and the _Seg chain below
                // stays empty.
                rod.Tip = sockets != null && sockets.rodTip != null ? sockets.rodTip : model.transform;
                // cadeia de juntas "_Seg" acima da ponta, até o modelo
                var path = new System.Collections.Generic.List<Transform>();
                // Walks up from the tip's parent while names contain "_Seg" and stops at the model
                // root. Insert(0) orders the chain from base to tip.
                for (Transform t = rod.Tip.parent; t != null && t != model.transform && t.name.Contains("_Seg"); t = t.parent)
                    path.Insert(0, t);
                // A single joint is not used for curl on the model path, while the primitive
                // fallback passes one pivot on purpose.
                if (path.Count > 1) rod.FindCurl(path.ToArray());
                rod.Apply();
                return rod;
            }

            var mWood = Mats.Get("RodWood");
            var mCarbon = Mats.Get("RodCarbon");

            var butt = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            butt.name = "Butt";
            Object.Destroy(butt.GetComponent<Collider>());
            butt.transform.SetParent(vm.transform, false);
            butt.transform.localRotation = Quaternion.Euler(90f, 0, 0);
            butt.transform.localPosition = new Vector3(0, 0, 0.2f);
            butt.transform.localScale = new Vector3(0.035f, 0.2f, 0.035f);
            butt.GetComponent<Renderer>().sharedMaterial = mWood;

            var pivot = new GameObject("TipPivot").transform;
            pivot.SetParent(vm.transform, false);
            pivot.localPosition = new Vector3(0, 0, 0.4f);
            rod._tipSegment = pivot;

            var seg = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            seg.name = "TipSegment";
            Object.Destroy(seg.GetComponent<Collider>());
            seg.transform.SetParent(pivot, false);
            seg.transform.localRotation = Quaternion.Euler(90f, 0, 0);
            seg.transform.localPosition = new Vector3(0, 0, 0.6f);
            seg.transform.localScale = new Vector3(0.018f, 0.6f, 0.018f);
            seg.GetComponent<Renderer>().sharedMaterial = mCarbon;

            var tip = new GameObject("RodTip").transform;
            tip.SetParent(pivot, false);
            tip.localPosition = new Vector3(0, 0, 1.2f);
            rod.Tip = tip;

            // o primitivo também arqueia
            rod.FindCurl(new[] { pivot });
            rod.Apply();
            return rod;
        }

        /// <summary>
        /// Descobre o plano de flexão da cadeia de juntas: compara a ponta em repouso com a ponta na flexão
        /// máxima; a diferença perpendicular ao eixo longo é a direção do arqueamento.
        /// </summary>
        void FindCurl(Transform[] joints)
        {
            Transform parent = joints[0].parent;
            // Samples the pose at bend 0 and at bend 1.5 through Apply, and must run before
            // _joints is set, so the re-orientation in Apply cannot skew the measurement.
            _bend = 0f; Apply();
            Vector3 restBase = parent.InverseTransformPoint(joints[0].position);
            Vector3 restTip = parent.InverseTransformPoint(Tip.position);
            _bend = 1.5f; Apply();
            Vector3 bentTip = parent.InverseTransformPoint(Tip.position);
            _bend = 0f;
            _long = (restTip - restBase).normalized;
            _curl = Vector3.ProjectOnPlane(bentTip - restTip, _long).normalized;
            // _joints stays null when the bend moves the tip less than a sideways unit vector
            // would, such as a clip with no visible bend; then Apply never turns the bend toward
            // the pull.
            if (_curl.sqrMagnitude > 0.5f) _joints = joints;
        }

        /// <summary>Monta a vara na mão do rig.</summary>
        public bool MountIn(FodCharacter arms, string pose) => arms != null && arms.MountInHand(transform, pose);

        /// <summary>
        /// Prende a vara num nó "RodGrip" na mão direita do rig: amostra a pose, levanta o eixo em liftDeg
        /// e recua o nó em gripBack.
        /// </summary>
        public bool GripIn(FodCharacter arms, string pose, float gripBack, float liftDeg)
        {
            if (arms == null) return false;
            // nó de pega filho da mão direita do rig
            var sockets = arms.GetComponentInParent<FodSockets>(true);
            Transform hand = sockets != null ? sockets.handR : null;
            var animator = arms.GetComponent<Animator>();
            if (hand == null || hand.parent == null || animator == null || animator.runtimeAnimatorController == null)
                return false;
            var clip = System.Array.Find(animator.runtimeAnimatorController.animationClips, c => c.name == pose);
            // The pose is sampled at time 0 so the hand and its parent bone are in the grip pose
            // before the axis is measured.
            if (clip != null) clip.SampleAnimation(animator.gameObject, 0f);
            // 3D: levanta o nó no plano vertical e recua a posição pelo eixo real
            Transform bone = hand.parent;
            Vector3 fwd = (hand.position - bone.position).normalized;
            Vector3 side = Vector3.Cross(Vector3.up, fwd);
            // When the forearm points straight up or down, the cross product with up is near zero
            // and no lift can be applied.
            Vector3 aim = side.sqrMagnitude > 1e-6f
                ? Quaternion.AngleAxis(-liftDeg, side.normalized) * fwd
                : fwd;
            var grip = new GameObject("RodGrip").transform;
            grip.SetParent(hand, false);
            Quaternion restRot = Quaternion.Euler(RestPitch, -6f, 0f);
            // Undoes the rest rotation Apply puts on the rod, so at rest the rod's axis lines up
            // with aim.
            grip.rotation = Quaternion.LookRotation(aim, Vector3.up) * Quaternion.Inverse(restRot);
            // Subtracts the rod's local offset, (0.05, -0.05, 0) here and in Create, so the rod
            // itself and not its parent node sits gripBack behind the hand.
            grip.position = hand.position - aim * gripBack - grip.rotation * new Vector3(0.05f, -0.05f, 0f);
            transform.SetParent(grip, false);
            transform.localPosition = new Vector3(0.05f, -0.05f, 0f);
            Apply();
            return true;
        }

        /// <summary>0 em repouso → 1 no ápice do arremesso.</summary>
        public void SetCharge(float power01) { _charge = Mathf.Clamp01(power01); Apply(); }

        /// <summary>0 com a linha frouxa → 1.5 à beira de quebrar.</summary>
        public void SetBend(float load01) => SetBend(load01, Vector3.zero);

        /// <summary>
        /// Arqueia a vara com a carga dada, na direção da tração.
        /// </summary>
        /// <param name="pullWorld">Direção da repuxada da corda no mundo: vara virada de lado de uma mira
        /// lateral arqueia de lado, não pra baixo (tração ao longo da vara não a verga).</param>
        public void SetBend(float load01, Vector3 pullWorld)
        {
            _bend = Mathf.Clamp(load01, 0f, 1.5f);
            _pull = pullWorld;
            Apply();
        }

        /// <summary>Tremor da vara (decai com o tempo).</summary>
        public void Twitch() => _twitch = 1f;

        /// <summary>Mostra/esconde a vara.</summary>
        public void SetVisible(bool on) => gameObject.SetActive(on);

        void Update()
        {
            if (_twitch > 0f)
            {
                // At 4 per second a full twitch fades out in 0.25 s; Apply runs only while the
                // twitch is still fading.
                _twitch = Mathf.MoveTowards(_twitch, 0f, Time.deltaTime * 4f);
                Apply();
            }
        }

        void Apply()
        {
            // carregando: levanta; tremor: chacoalha com o twitch
            float pitch = RestPitch - 55f * _charge;
            transform.localRotation = Quaternion.Euler(pitch, -6f, 0f);

            // tremor
            float shake = Mathf.Sin(Time.time * 40f) * 6f * _twitch;

            // arqueia pela projeção da tração sobre o plano perpendicular ao eixo longo:
            // tração ao longo da vara a deixa reta
            float curve = _bend;
            Quaternion curlSign = Quaternion.identity;
            if (_joints != null && _pull.sqrMagnitude > 1e-8f)
            {
                Vector3 along = _joints[0].parent.InverseTransformDirection(_pull.normalized);
                Vector3 across = Vector3.ProjectOnPlane(along, _long);
                // atenua a curva pela fração lateral da tração
                curve *= Mathf.Pow(Mathf.Clamp01(across.magnitude), AcrossExponent);
                if (across.sqrMagnitude > 1e-6f)
                    curlSign = Quaternion.AngleAxis(Vector3.SignedAngle(_curl, across, _long), _long);
            }

            if (_bendClip != null)
                _bendClip.SampleAnimation(_model, _bendClip.length * Mathf.Clamp01(curve / 1.5f + shake / 60f));
            if (_tipSegment != null)
                _tipSegment.localRotation = Quaternion.Euler(35f * curve + shake, 0f, 0f);
            if (_joints != null && curlSign != Quaternion.identity)
                foreach (var j in _joints)
                    j.localRotation = curlSign * j.localRotation * Quaternion.Inverse(curlSign);
        }
    }

    /// <summary>
    /// Tremor de câmera por trauma: desloca a posição local com ruído Perlin, decaindo com o tempo.
    /// </summary>
    public class CameraShake : MonoBehaviour
    {
        public static CameraShake I { get; private set; }

        float _trauma;
        Vector3 _basePos;

        void Awake()
        {
            I = this;
            _basePos = transform.localPosition;
        }

        void OnDestroy() { if (I == this) I = null; }

        /// <summary>Soma trauma em 0..1 (clipa).</summary>
        public static void Add(float amount)
        {
            // Buzz fires even when no CameraShake exists.
            if (amount >= 0.3f) GameSettings.Buzz(); // impactos fortes vibram o controle junto
            if (I != null) I._trauma = Mathf.Clamp01(I._trauma + amount);
        }

        void LateUpdate()
        {
            if (_trauma <= 0f)
            {
                transform.localPosition = _basePos;
                return;
            }
            // Squaring makes small trauma faint: 0.5 trauma gives a quarter of the full 0.12
            // offset.
            float t = Time.time * 25f, a = _trauma * _trauma;
            transform.localPosition = _basePos + new Vector3(
                Mathf.PerlinNoise(t, 0.3f) - 0.5f,
                Mathf.PerlinNoise(0.7f, t) - 0.5f, 0f) * (0.12f * a);
            // Fades at 2 per second, so full trauma lasts 0.5 s.
            _trauma = Mathf.MoveTowards(_trauma, 0f, Time.deltaTime * 2f);
        }
    }
}
