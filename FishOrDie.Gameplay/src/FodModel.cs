using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>The fish model's identity: species, length and segment count.</summary>
    public class FodModel : MonoBehaviour
    {
        public string species;
        public float lengthM;
        public int segments;
    }

    /// <summary>
    /// One segment of a segmented fish. Metadata only.
    /// </summary>
    public class FodSegment : MonoBehaviour
    {
        public int index;
        public float length;
        public float radius;
    }

    /// <summary>
    /// Named attachment points on an exported asset: hands, hat, eye, muzzle, rod tip, head.
    /// </summary>
    public class FodSockets : MonoBehaviour
    {
        public Transform handR;
        public Transform handL;

        public Transform hat;
        public Transform eye;
        public Transform muzzle;
        public Transform rodTip;

        /// <summary>
        /// The head socket, or nothing when the rig has none.
        /// </summary>
        public Transform head;

        public Transform Find(string name)
        {
            // Child names carry a socket_ prefix; inactive children are searched too, and the
            // first match wins.
            foreach (Transform t in GetComponentsInChildren<Transform>(true))
                if (t.name == "socket_" + name) return t;
            return null;
        }
    }
}
