using UnityEngine;

namespace FishOrDie.Net
{
    /// <summary>
    /// Remote-player view interpolation. The server hands down motion
    /// snapshots; firing them straight at the transform is what makes other
    /// players judder. We buffer and sample slightly in the past.
    /// </summary>
    public sealed class RemoteEntityInterpolator
    {
        /// <param name="t">Server timestamp (seconds), so the clock class
        /// cannot matter between peers.</param>
        public void Push(float t, Vector3 pos, float yaw, float pitch,
                         Vector3 vel)
        {
            // Only a non-empty buffer has a previous pose to compare against; the first push is
            // taken as is.
            if (_buf.Count > 0)
            {
                var last = _buf[_buf.Count - 1];
                // Nudging a stale or equal timestamp 1 ms past the last keeps every span positive,
                // so Sample never divides by zero or walks backwards.
                if (t <= last.T) t = last.T + 0.001f;    // keep monotonic
                // A large jump means a teleport / respawn: do not slide
                // through it, cut to the new place.
                var jump = pos - last.Pos;
                // Compared squared to skip a square root; with SnapDistance 10, a jump longer than
                // 10 units clears history.
                if (jump.sqrMagnitude > SnapDistance * SnapDistance)
                { _buf.Clear(); }
            }
            _buf.Add(new Pose
            {
                T = t, Pos = pos, Yaw = yaw, Pitch = pitch, Vel = vel
            });
            // Caps memory at 32 poses by discarding the oldest; Sample normally trims well before
            // this.
            while (_buf.Count > 32) { _buf.RemoveAt(0); }
        }

        /// <summary>
        /// Returns false only when nothing was ever pushed or the buffer was cleared; outputs are
        /// then zeroed.
        /// </summary>
        public bool Sample(float now, out Vector3 pos,
                           out float yaw, out float pitch)
        {
            pos = default(Vector3); yaw = 0f; pitch = 0f;
            if (_buf.Count == 0) return false;
            // Render Delay seconds behind now so a later snapshot usually exists to interpolate
            // towards. At now 5.00 and Delay 0.12, it samples 4.88.
            float t = now - Delay;

            // Past the newest sample: extrapolate a little on velocity, then
            // hold. Extrapolating longer invents motion that never happens.
            var newest = _buf[_buf.Count - 1];
            if (t >= newest.T)
            {
                // With MaxExtrapolation 0.2 and newest.T 4.80, sampling at 5.10 moves only 0.2 s
                // along Vel, then holds there.
                float ahead = UnityEngine.Mathf.Clamp(t - newest.T,
                                                      0f, MaxExtrapolation);
                pos = newest.Pos + newest.Vel * ahead;
                yaw = newest.Yaw; pitch = newest.Pitch;
                // Everything older than the newest is useless once time has passed it, so only the
                // newest is kept.
                if (_buf.Count > 1) _buf.RemoveRange(0, _buf.Count - 1);
                return true;
            }

            // Find the bracketing pair: A.T <= t < B.T.
            int i = _buf.Count - 1;
            while (i > 0 && _buf[i - 1].T > t) i--;
            // The sample time precedes every buffered pose, so the oldest pose is held rather than
            // extrapolated backwards.
            if (i == 0)                      // before the buffer: clamp
            { pos = _buf[0].Pos; yaw = _buf[0].Yaw; pitch = _buf[0].Pitch;
              return true; }

            var a = _buf[i - 1];
            var b = _buf[i];
            float span = b.T - a.T;
            // Push keeps spans positive, so the zero-span branch only guards poses added another
            // way; k is clamped so LerpUnclamped stays between A and B.
            float k = span > 0f ? UnityEngine.Mathf.Clamp01((t - a.T) / span)
                                : 1f;
            pos = UnityEngine.Vector3.LerpUnclamped(a.Pos, b.Pos, k);
            // LerpAngle takes the short way round, so 350 to 10 degrees turns 20, not 340.
            yaw = UnityEngine.Mathf.LerpAngle(a.Yaw, b.Yaw, k);
            // Pitch uses plain Lerp, unlike yaw, so it gets no wrap-around handling.
            pitch = UnityEngine.Mathf.Lerp(a.Pitch, b.Pitch, k);

            // Drop what is now well behind.
            if (i - 1 > 0) _buf.RemoveRange(0, i - 1);
            return true;
        }

        public void Clear() { _buf.Clear(); }
        public int Count { get { return _buf.Count; } }
        public bool HasSamples { get { return _buf.Count > 0; } }

        /// <summary>
        /// Throws when the buffer is empty; check HasSamples first.
        /// </summary>
        public Pose Latest { get { return _buf[_buf.Count - 1]; } }

        /// <summary>
        /// Seconds behind real time; larger hides more jitter but shows remote players later.
        /// </summary>
        public float Delay = 0.12f;
        public float MaxExtrapolation = 0.2f;
        public float SnapDistance = 10f;

        public struct Pose { public float T; public Vector3 Pos;
                             public float Yaw; public float Pitch;
                             public Vector3 Vel; }
        private readonly System.Collections.Generic.List<Pose> _buf
            = new System.Collections.Generic.List<Pose>(16);
    }
}
