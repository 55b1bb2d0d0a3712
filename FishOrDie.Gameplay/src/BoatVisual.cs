using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// Builds the boat's in-world body: the catalogue model when it is available,
    /// primitives otherwise.
    ///
    /// Coordinates (hull root local space): x = starboard, y = up, z = bow.
    /// One unit = one metre.
    public static class BoatVisual
    {
        public const float HullWidthM  = 2.5f;   // beam
        public const float HullHeightM = 0.6f;   // freeboard top above centre
        public const float HullLengthM = 5.6f;   // stern to bow, before the bow taper
        public const float HullCentreY = 0.25f;  // sinkage offset
        /// <summary>
        /// 0.25 + 0.6 * 0.5 = 0.55 m, the top face of a hull box centred at HullCentreY with height
        /// HullHeightM.
        /// </summary>
        public const float DeckY       = HullCentreY + HullHeightM * 0.5f;

        /// Builds a fresh hull under <paramref name="parent"/> and returns its root.
        public static GameObject Build(Transform parent, int layer, bool withCollider)
        {
            var root = new GameObject("BoatHull");
            root.transform.SetParent(parent, false);

            // The boat is the centre-console model (console + helm wheel); primitives
            // stand in when it is missing.
            var art = FodArt.Prefab("center_console");
            // Instantiating with worldPositionStays false keeps the prefab's local pose relative
            // to the hull root, so the parent's placement carries over.
            if (art != null) Object.Instantiate(art, root.transform, false);
            else             Greybox(root.transform);

            // The collider is sized from the constants, not from the model, so it is the same box
            // whichever body was built.
            if (withCollider)
            {
                var col = root.AddComponent<BoxCollider>();
                col.center = new Vector3(0f, HullCentreY, 0f);
                col.size   = new Vector3(HullWidthM, HullHeightM, HullLengthM);
            }

            // Runs after the model or greybox is in place so every child, inactive ones included,
            // ends up on the requested layer.
            foreach (var t in root.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = layer;

            // Hull renderers don't receive shadows.
            var mpb = new MaterialPropertyBlock();
            // One shared property block is applied to every renderer, including inactive ones, so
            // each hull renderer is set once with no per-renderer material copies.
            mpb.SetFloat("_ReceiveShadows", 0f);
            foreach (var r in root.GetComponentsInChildren<Renderer>(true)) r.SetPropertyBlock(mpb);
            return root;
        }

        /// The helm wheel's transform (child "Wheel"), or null if the model has none.
        public static Transform Wheel(GameObject hull)
        {
            // Depth-first search including inactive children; the first transform named "Wheel"
            // wins if there are several.
            foreach (var t in hull.GetComponentsInChildren<Transform>(true))
                if (t.name == "Wheel") return t;
            return null;
        }

        /// <summary>
        /// Greybox dimensions are in hull-local metres. The hull box runs z -2.5 to 1.4 and the
        /// rotated bow square adds the taper out to the front.
        /// </summary>
        private static void Greybox(Transform root)
        {
            var wood = Mats.Get("Wood");
            var metal = Mats.Get("Metal");

            // Hull body — a wide flat box sitting in the water.
            Part(root, PrimitiveType.Cube, "Hull",
                new Vector3(0f, HullCentreY, -0.55f),
                new Vector3(HullWidthM, HullHeightM, 3.9f), wood);

            // Bow — a narrow tapered section so the boat has a distinct front.
            Part(root, PrimitiveType.Cube, "Bow",
                new Vector3(0f, HullCentreY, 1.4f),
                new Vector3(1.556f, HullHeightM, 1.556f), wood,
                new Vector3(0f, 45f, 0f));

            // Gunwales — raised lips along the port and starboard edges.
            Part(root, PrimitiveType.Cube, "GunwaleL",
                new Vector3(-1.03f, 0.66f, -0.4f),
                new Vector3(0.16f, 0.32f, 4.2f), wood);
            // Mirrors GunwaleL across x = 0. The 1.03 offset plus half of the 0.16 width sits just
            // inside the 1.25 half-beam.
            Part(root, PrimitiveType.Cube, "GunwaleR",
                new Vector3(1.03f, 0.66f, -0.4f),
                new Vector3(0.16f, 0.32f, 4.2f), wood);

            // Stern transom.
            Part(root, PrimitiveType.Cube, "Transom",
                new Vector3(0f, 0.6f, -2.44f),
                new Vector3(HullWidthM, HullHeightM + 0.12f, 0.16f), wood);

            // Helm console — just aft of amidships.
            Part(root, PrimitiveType.Cube, "Helm",
                new Vector3(0f, DeckY + 0.2f, -0.15f),
                new Vector3(0.7f, 0.4f, 0.42f), metal);
            // Tiller arm at the stern.
            Part(root, PrimitiveType.Cylinder, "Tiller",
                new Vector3(0f, DeckY + 0.4f, -2.02f),
                new Vector3(0.06f, 0.45f, 0.06f), metal, new Vector3(-50f, 0f, 0f));
        }

        private static void Part(Transform parent, PrimitiveType type, string name,
            Vector3 pos, Vector3 scale, Material mat, Vector3? euler = null)
        {
            // CreatePrimitive always adds a collider, which is stripped below.
            var go = GameObject.CreatePrimitive(type);
            go.name             = name;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = pos;
            go.transform.localScale    = scale;
            if (euler.HasValue) go.transform.localRotation = Quaternion.Euler(euler.Value);
            go.GetComponent<Renderer>().sharedMaterial = mat;
            // Greybox pieces don't keep their own colliders.
            var col = go.GetComponent<Collider>();
            if (col == null) return;
            // Destroy is deferred and only valid in play mode. Outside play mode the collider has
            // to be removed with DestroyImmediate.
            if (Application.isPlaying) Object.Destroy(col);
            else                                        Object.DestroyImmediate(col);
        }

        public static readonly Vector3 HelmWheelLocal = new Vector3(0f, -0.27f, 0.45f);
    }
}
