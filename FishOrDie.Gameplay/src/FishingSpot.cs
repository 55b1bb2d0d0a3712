using System.Collections.Generic;
using FishOrDie.Rules;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// A place to cast. Enabled spots are kept in a registry for nearest-spot lookups.
    public class FishingSpot : MonoBehaviour
    {
        public ushort spotId;
        public float radius = 6f;

        /// The island this spot sits on.
        [System.NonSerialized] public Island Island;

        public static IReadOnlyList<FishingSpot> All => Registry;
        static readonly List<FishingSpot> Registry = new List<FishingSpot>();

        void OnEnable()
        {
            // The Contains check stops a duplicate entry, so a spot is never counted twice after
            // repeated enables.
            if (!Registry.Contains(this)) Registry.Add(this);
        }

        void OnDisable()
        {
            // Removing on disable means disabled or destroyed spots drop out of every lookup.
            Registry.Remove(this);
        }

        public static FishingSpot Nearest(Vector3 pos, float maxDist)
        {
            FishingSpot best = null;
            // Comparing squared distances avoids a square root per spot. The strict < means a spot
            // exactly at maxDist is never returned, and the first of two equal-distance spots
            // wins.
            float bestSq = maxDist * maxDist;
            for (int i = 0; i < Registry.Count; i++)
            {
                var s = Registry[i];
                // Destroyed Unity objects compare equal to null, so stale entries are skipped
                // rather than dereferenced.
                if (s == null) continue;
                float sq = (s.transform.position - pos).sqrMagnitude;
                if (sq < bestSq) { bestSq = sq; best = s; }
            }
            return best;
        }

        /// Nearest spot that belongs to a specific island, or null. With no island,
        /// any spot is considered.
        ///
        /// Spots are only registered while enabled, so this only finds spots that are
        /// currently active.
        public static FishingSpot Nearest(Island island, Vector3 pos, float maxDist)
        {
            // A null island falls back to the unfiltered search over all registered spots.
            if (island == null) return Nearest(pos, maxDist);
            FishingSpot best = null;
            float bestSq = maxDist * maxDist;
            for (int i = 0; i < Registry.Count; i++)
            {
                var s = Registry[i];
                // Spots whose Island was never assigned are skipped whenever an island is given.
                if (s == null || s.Island != island) continue;
                float sq = (s.transform.position - pos).sqrMagnitude;
                if (sq < bestSq) { bestSq = sq; best = s; }
            }
            return best;
        }

        void OnDrawGizmos()
        {
            Gizmos.color = new Color(0.2f, 0.6f, 1f, 0.6f);
            Gizmos.DrawWireSphere(transform.position, radius);
        }
    }
}
