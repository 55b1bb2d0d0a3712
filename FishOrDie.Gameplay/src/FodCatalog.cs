using System;
using System.Collections.Generic;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// Everything imported from the art exports, by role. The prefabs carry the whole
    /// asset (mesh, materials). Stored as an asset under Resources and read through FodArt.
    /// </summary>
    public class FodCatalog : ScriptableObject
    {
        public const string ResourcePath = "FOD/FodCatalog";

        [Serializable]
        public class Entry
        {
            public string key;
            public string category;
            public GameObject prefab;

            [Tooltip("All the prefab's static parts merged, in prefab-root space, for instanced scatter.")]
            public Mesh scatterMesh;

            [Tooltip("Collider-only copy of the prefab, for scattered props that block.")]
            public GameObject colliders;

            [Tooltip("Animation clips (Animator state names) an animated asset carries.")]
            public string[] clips = Array.Empty<string>();
        }

        public List<Entry> entries = new List<Entry>();

        Dictionary<string, Entry> _byKey;

        /// <summary>Keyed lookup, rebuilt on first use and whenever the entry count changes.</summary>
        public Entry Find(string key)
        {
            if (string.IsNullOrEmpty(key)) return null;
            // Comparing counts catches entries added or removed at runtime, but not a key edited
            // in place; OnValidate covers edits made in the Inspector.
            if (_byKey == null || _byKey.Count != entries.Count)
            {
                _byKey = new Dictionary<string, Entry>(StringComparer.Ordinal);
                foreach (Entry e in entries)
                    if (e != null && !string.IsNullOrEmpty(e.key)) _byKey[e.key] = e;
            }
            return _byKey.TryGetValue(key, out Entry hit) ? hit : null;
        }

        void OnValidate() { _byKey = null; }
    }
}
