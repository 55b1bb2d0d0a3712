/*
 * Spawn points add themselves to a static list while enabled. Get searches it in order of
 * preference: an exact index match on the given island, any point on that island, an exact index
 * match on an unassigned point, any index match, and finally a point picked by slot modulo the
 * count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// A place to put the player on an island. Hand-authored props on each island.
    /// </summary>
    public class SpawnPoint : MonoBehaviour
    {
        public int index;

        [System.NonSerialized] public Island Island;

        static readonly List<SpawnPoint> All = new List<SpawnPoint>();

        public static IReadOnlyList<SpawnPoint> Registry => All;

        void OnEnable() { if (!All.Contains(this)) All.Add(this); }
        void OnDisable() => All.Remove(this);

        /// <summary>Pick a spawn for a given seat/slot.</summary>
        public static SpawnPoint Get(Island island, int slot)
        {
            if (All.Count == 0) return null;
            if (island != null)
            {
                foreach (var s in All)
                    if (s != null && s.Island == island && s.index == slot) return s;
                foreach (var s in All)
                    if (s != null && s.Island == island) return s;
            }
            foreach (var s in All)
                if (s != null && s.Island == null && s.index == slot) return s;
            foreach (var s in All)
                if (s != null && s.index == slot) return s;
            // For example, slot −3 with two registered points picks All[1].
            return All[Mathf.Abs(slot) % All.Count];
        }

        /// <summary>
        /// If both Current and Home are null, the island-specific passes are skipped.
        /// </summary>
        public static SpawnPoint Get(int seat) => Get(World.Current ?? World.Home, seat);

        void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(transform.position, 0.4f);
            Gizmos.DrawRay(transform.position, transform.forward * 1.5f);
        }
    }
}
