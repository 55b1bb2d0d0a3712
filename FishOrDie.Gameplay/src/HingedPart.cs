using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// A swinging part such as a hatch or a door. It turns about a local axis from its
    /// exported (open) pose toward closed. Open sets the pose at once; SwingTo eases
    /// toward open or closed and disables the component on arrival.
    /// </summary>
    public class HingedPart : MonoBehaviour
    {
        [Tooltip("Local hinge axis.")]
        public Vector3 axis = Vector3.up;

        [Tooltip("Degrees about the axis from the exported (open) pose to closed.")]
        public float closeDeg = 90f;
        /// <summary>
        /// The exported open pose; open = 1 is this rotation and open = 0 is closeDeg further about
        /// the axis.
        /// </summary>
        public Quaternion openRotation = Quaternion.identity;

        [Range(0f, 1f)]
        public float open = 1f;

        public float speed = 2.5f;

        float _target = 1f;

        public float Open
        {
            get { return open; }
            set
            {
                open = Mathf.Clamp01(value);
                // Setting Open directly also moves the target, so a swing already running does not
                // drag it back.
                _target = open;
                Apply();
            }
        }

        public void SwingTo(bool isOpen)
        {
            _target = isOpen ? 1f : 0f;
            // Update turns the component off again once it arrives, so an idle hinge costs nothing
            // per frame.
            enabled = true;
        }

        void Update()
        {
            if (Mathf.Approximately(open, _target)) { enabled = false; return; }
            open = Mathf.MoveTowards(open, _target, speed * Time.deltaTime);
            Apply();
        }

        void Apply()
        {
            transform.localRotation = openRotation *
                Quaternion.AngleAxis((1f - open) * closeDeg, axis);
        }
    }
}
