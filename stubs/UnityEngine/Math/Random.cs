// Stands in for the engine: the shared random number generator.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random s_Rng = new System.Random();

        public static float value => (float)s_Rng.NextDouble();

        /// <summary>Float in [min, max].</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>Int in [min, max), or min when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? s_Rng.Next(minInclusive, maxExclusive) : minInclusive;

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 p;
                do p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (p.sqrMagnitude > 1f);
                return p;
            }
        }

        public static Quaternion rotation
        {
            get
            {
                Quaternion q;
                do q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (Quaternion.Dot(q, q) > 1f || Quaternion.Dot(q, q) < 1e-4f);
                return q.normalized;
            }
        }
    }
}
