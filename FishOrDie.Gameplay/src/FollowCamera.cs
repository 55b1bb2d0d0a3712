/*
 * Keeps one camera trailing a target transform in one of three framings. Follow and Cycle call
 * Snap to jump straight to the new pose. After that, LateUpdate eases position with SmoothDamp
 * toward Desired and turns toward LookPoint. Desired pulls the camera spot in front of blocking
 * geometry and keeps it above ground and water. When a RemotePlayerView is given, its animation
 * state pushes the camera farther back while casting and tilts the aim toward the lure during a
 * catch.
 */
using UnityEngine;
using FishOrDie.Core.Net;

namespace FishOrDie.Gameplay {
    public class FollowCamera : MonoBehaviour {
        public enum Framing { Chase, Shoulder, Orbit }

        public static FollowCamera I { get; private set; }
        public Transform Target { get; private set; }
        public RemotePlayerView View { get; private set; }
        public Framing Current { get; private set; } = Framing.Chase;

        public float smoothTime = 0.22f;
        Vector3 _vel;
        float _yaw, _orbit;
        int _mask;

        void Awake() {
            I = this;
            // The inverted mask makes the camera's sphere cast hit every layer except these, so
            // players, fish, lure and water never push the camera in.
            _mask = ~LayerMask.GetMask("Remote", "Player", "Fish", "Lure", "Water", "Ignore Raycast");
        }
        void OnDestroy() { if (I == this) I = null; }

        public void Follow(Transform target, RemotePlayerView view) { Target = target; View = view; Snap(); }
        public void Clear() { Target = null; View = null; }
        /// <summary>
        /// The modulo wraps Orbit back to Chase, and the orbit angle restarts from the target's
        /// heading.
        /// </summary>
        public void Cycle() { Current = (Framing)(((int)Current + 1) % 3); _orbit = 0; Snap(); }

        void Snap() {
            if (!Target) return;
            _yaw = Target.eulerAngles.y;
            transform.position = Desired();
            Vector3 to = LookPoint() - transform.position;
            if (to.sqrMagnitude > 0.001f) transform.rotation = Quaternion.LookRotation(to);
            // Zeroing the SmoothDamp velocity stops motion left over from the previous target from
            // carrying into the snapped pose.
            _vel = Vector3.zero;
        }

        Vector3 Offset() {
            bool casting = View != null && View.Anim == PlayerAnim.Casting;
            switch (Current) {
                case Framing.Shoulder: return new Vector3(0.6f, 1.75f, -1.6f);
                case Framing.Orbit: return new Vector3(0f, 3f, casting ? -10f : -7f);
                default: return new Vector3(0f, 2.4f, casting ? -8.5f : -5.5f);
            }
        }

        Vector3 LookPoint() {
            Vector3 look = Target.position + Vector3.up * 1.4f;
            // In these states the aim moves 35% of the way from a point 1.4 above the target
            // toward the lure.
            if (View != null && (View.Anim == PlayerAnim.Fighting || View.Anim == PlayerAnim.Reeling || View.Anim == PlayerAnim.Landing))
                look = Vector3.Lerp(look, View.LurePosition, 0.35f);
            return look;
        }

        Vector3 Desired() {
            float targetYaw = Target.eulerAngles.y;
            // Each call advances _yaw and _orbit, so it moves the camera state on by one frame.
            // Orbit turns 6 degrees per second past the target's heading. The other framings close
            // the yaw gap by 1 - e^(-3·dt), about 4.9% per frame at 60 fps.
            if (Current == Framing.Orbit) { _orbit += 6f * Time.deltaTime; _yaw = targetYaw + _orbit; }
            else _yaw = Mathf.LerpAngle(_yaw, targetYaw, 1f - Mathf.Exp(-Time.deltaTime * 3f));

            Vector3 o = Quaternion.Euler(0f, _yaw, 0f) * Offset();
            Vector3 pivot = Target.position + Vector3.up * 1.5f;
            Vector3 d = Target.position + o;
            Vector3 to = d - pivot;
            float len = to.magnitude;
            // The cast runs from a pivot 1.5 above the target out to the wanted spot. On a hit,
            // the camera sits one cast radius (0.25) off the surface along its normal.
            if (len > 0.01f && Physics.SphereCast(pivot, 0.25f, to / len, out RaycastHit hit, len, _mask, QueryTriggerInteraction.Ignore))
                d = hit.point + hit.normal * 0.25f;
            if (World.TryGroundHeight(d, out float ground)) d.y = Mathf.Max(d.y, ground + 0.6f);
            d.y = Mathf.Max(d.y, WaterSurface.HeightAt(d) + 0.5f);
            return d;
        }

        void LateUpdate() {
            if (!Target) return;
            transform.position = Vector3.SmoothDamp(transform.position, Desired(), ref _vel, smoothTime);
            Vector3 look = LookPoint() - transform.position;
            if (look.sqrMagnitude < 0.001f) return;
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(look), 1f - Mathf.Exp(-Time.deltaTime * 8f));
        }
    }
}
