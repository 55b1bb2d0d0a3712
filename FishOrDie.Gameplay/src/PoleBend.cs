/*
 * Bends a chain of rod joints according to fishing-line load. Find locates the tip socket, walks
 * up its parents while their names match the segment prefix, and adds this component to the root
 * segment. SetLoad then eases toward a bend angle and spreads it along the joints, and Relax
 * straightens them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// 竿の関節（"{prefix}_SegN" の連なり）を負荷に応じて曲げる。
    /// 先端は "socket_{tipSocket}" のソケットで、その親を根元へ向かって辿って関節列を作る。
    /// </summary>
    public class PoleBend : MonoBehaviour
    {
        public Transform Tip { get; private set; }

        public float FullDeg = 35f;   // 負荷 1 のときの竿全体の曲がり（度）

        private Transform[] _joints;
        private Vector3 _long;
        /// <summary>
        /// Bend axis in the root parent's space. It keeps its last value when the pull has no
        /// sideways part.
        /// </summary>
        private Vector3 _axis = Vector3.right;
        /// <summary>
        /// Current smoothed bend factor that SetLoad eases toward its target.
        /// </summary>
        private float _shown;

        public static PoleBend Find(Transform root, string prefix, string tipSocket)
        {
            Transform tip = null;
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                if (t.name == "socket_" + tipSocket) tip = t;
            if (tip == null) return null;

            var chain = new List<Transform>();
            for (Transform p = tip.parent; p != null && p.name.StartsWith(prefix + "_Seg"); p = p.parent)
                chain.Insert(0, p);
            if (chain.Count < 2) return null;

            PoleBend b = chain[0].gameObject.AddComponent<PoleBend>();
            b.Tip = tip;
            b._joints = chain.ToArray();
            Transform rp = chain[0].parent;
            // Unit vector from the root joint to the tip, in the root's parent space. SetLoad
            // measures pull against it.
            b._long = (rp.InverseTransformPoint(tip.position) - rp.InverseTransformPoint(chain[0].position)).normalized;
            return b;
        }

        public void Relax()
        {
            _shown = 0f;
            foreach (Transform j in _joints)
                j.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// 負荷と引く向きから竿を曲げる。load01 は [0,1.5] に丸め、引く向きのうち竿の長手に垂直な成分が
        /// 大きいほど強く曲がる。曲げ軸は長手と横成分の外積。曲がりは根元ほど小さく先端ほど大きく配分する。
        /// </summary>
        public void SetLoad(float load01, Vector3 pullWorld, float dt)
        {
            // 引く向きを竿の根元の親空間へ
            Vector3 reach = _joints[0].parent.InverseTransformDirection(pullWorld.normalized);
            Vector3 lateral = Vector3.ProjectOnPlane(reach, _long);
            // A sideways pull gives a factor of 1 and a pull along the rod gives 0. For example, a
            // sideways part of 0.25 gives a factor of 0.5.
            float target = Mathf.Clamp(load01, 0f, 1.5f) * Mathf.Sqrt(Mathf.Clamp01(lateral.magnitude));
            if (lateral.sqrMagnitude > 1e-6f)
                _axis = Vector3.Cross(_long, lateral).normalized;

            // Frame-rate-independent easing. At dt = 0.1 it covers about 63% of the gap to the
            // target.
            _shown = Mathf.Lerp(_shown, target, 1f - Mathf.Exp(-10f * dt));

            int n = _joints.Length;
            // denom is 0 + 1 + … + (n−1), so the joint angles add up to FullDeg × _shown. With n =
            // 4 the joints get 0, 1/6, 2/6 and 3/6 of it, and the root joint never turns.
            float denom = n * (n - 1) * 0.5f;
            for (int i = 0; i < n; i++)
                _joints[i].localRotation = Quaternion.AngleAxis(FullDeg * _shown * i / denom, _axis);
        }
    }
}
