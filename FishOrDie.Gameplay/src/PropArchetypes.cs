/*
 * Builds island props as small hierarchies of Unity primitives under an empty root, placing,
 * scaling and optionally rotating each child in the root's local space through one shared helper.
 * Trunks, rocks, planks and posts keep their colliders, while leaf tiers, bush puffs and palm
 * fronds lose theirs. Pier length grows in 6 m modules, and PropSet groups four prop GameObjects
 * with two materials.
 */
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// The island props, built from Unity primitives: trees, bushes, rocks and jetties.
    /// </summary>
    public static class PropArchetypes
    {
        /// <summary>
        /// Parents without keeping world position, so localPos and localScale are relative to the
        /// parent. It assigns sharedMaterial, so no per-object material copy is made. Colliders are
        /// removed through World.SafeDestroy, which uses DestroyImmediate outside Play. The object
        /// is returned so callers can adjust it further.
        /// </summary>
        static GameObject Primitive(PrimitiveType type, Transform parent, string name,
            Vector3 localPos, Vector3 localScale, Material mat, bool keepCollider,
            Vector3? euler = null)
        {
            var go = GameObject.CreatePrimitive(type);
            go.name = name;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPos;
            go.transform.localScale = localScale;
            if (euler.HasValue) go.transform.localRotation = Quaternion.Euler(euler.Value);
            go.GetComponent<Renderer>().sharedMaterial = mat;
            if (!keepCollider) World.SafeDestroy(go.GetComponent<Collider>());
            return go;
        }

        /// <summary>Island pine: slim trunk, stacked tiers of leaves.</summary>
        public static GameObject Pine(Material bark, Material leaves)
        {
            var root = new GameObject("Tree_Pine");
            // Unity's cylinder is 2 units tall at scale 1, so a Y scale of 1.6 gives a 3.2 m
            // trunk, and centring it at 1.6 puts its base at the root.
            Primitive(PrimitiveType.Cylinder, root.transform, "Trunk", new Vector3(0, 1.6f, 0), new Vector3(0.36f, 1.6f, 0.36f), bark, true);
            Primitive(PrimitiveType.Sphere, root.transform, "Tier1", new Vector3(0, 3.2f, 0), new Vector3(2.8f, 1.5f, 2.8f), leaves, false);
            Primitive(PrimitiveType.Sphere, root.transform, "Tier2", new Vector3(0, 4.4f, 0), new Vector3(2.1f, 1.3f, 2.1f), leaves, false);
            Primitive(PrimitiveType.Sphere, root.transform, "Tier3", new Vector3(0, 5.4f, 0), new Vector3(1.3f, 1.2f, 1.3f), leaves, false);
            return root;
        }

        /// <summary>Tropical palm: leaning trunk, fan of tilted fronds at the crown.</summary>
        public static GameObject Palm(Material bark, Material fronds)
        {
            var root = new GameObject("Tree_Palm");
            // A +8° roll about Z tips the trunk top toward −X, which is why the crown below sits
            // at x = −0.7 rather than on the axis.
            Primitive(PrimitiveType.Cylinder, root.transform, "Trunk", new Vector3(0, 2.6f, 0), new Vector3(0.30f, 2.6f, 0.30f), bark, true,
                new Vector3(0f, 0f, 8f));
            var crown = new GameObject("Crown").transform;
            crown.SetParent(root.transform, false);
            crown.localPosition = new Vector3(-0.7f, 5.1f, 0);
            // There are six fronds, 60° apart in yaw, each pitched 70° and moved 1.3 m outward
            // along its own yaw and 0.25 m below the crown. For example, i = 1 gives a yaw of 60°
            // and a position of about (1.13, −0.25, 0.65).
            for (int i = 0; i < 6; i++)
            {
                float yaw = i * 60f;
                var blade = Primitive(PrimitiveType.Capsule, crown, "Frond" + i, Vector3.zero, new Vector3(0.5f, 1.6f, 0.16f), fronds, false,
                    new Vector3(70f, yaw, 0f));
                // The position is set here because the helper was given Vector3.zero, and the
                // offset depends on the yaw of this frond.
                blade.transform.localPosition = Quaternion.Euler(0, yaw, 0) * new Vector3(0, -0.25f, 1.3f);
            }
            return root;
        }

        /// <summary>Bush: three off-centre puffs.</summary>
        public static GameObject Bush(Material leaves)
        {
            var root = new GameObject("Bush");
            Primitive(PrimitiveType.Sphere, root.transform, "A", new Vector3(0, 0.5f, 0), new Vector3(1.3f, 1.0f, 1.3f), leaves, false);
            Primitive(PrimitiveType.Sphere, root.transform, "B", new Vector3(0.5f, 0.4f, 0.3f), new Vector3(1f, 0.8f, 1f), leaves, false);
            Primitive(PrimitiveType.Sphere, root.transform, "C", new Vector3(-0.45f, 0.35f, -0.25f), new Vector3(0.9f, 0.7f, 0.9f), leaves, false);
            return root;
        }

        /// <summary>Rock: one squashed sphere that keeps its collider.</summary>
        public static GameObject Rock(Material rock)
        {
            var root = new GameObject("Rock");
            Primitive(PrimitiveType.Sphere, root.transform, "Body", new Vector3(0, 0.35f, 0),
                new Vector3(1.6f, 0.9f, 1.3f), rock, true, new Vector3(0f, 20f, 8f));
            return root;
        }

        /// <summary>Wooden jetty: plank over posts, +6 m per extra module.</summary>
        public static GameObject Pier(Material wood, int extraModules = 0)
        {
            var root = new GameObject("Pier");
            // The plank is 7 + len long and centred at 1 + len/2, so its quay end stays at z =
            // −2.5. With one extra module, it spans −2.5 to 10.5.
            float len = 6f * extraModules;
            Primitive(PrimitiveType.Cube, root.transform, "Plank", new Vector3(0, 0.45f, 1f + len * 0.5f),
                new Vector3(1.4f, 0.15f, 7f + len), wood, true);
            // Modules run from 0 to extraModules inclusive, each shifting the four post offsets by
            // 6 m. With one extra module, posts stand at −1.5, 0.5, 2.5, 4.2, then 6.5, 8.5, 10.2.
            // A negative count gives no posts and a shortened plank.
            for (int m = 0; m <= extraModules; m++)
            {
                foreach (float z in new[] { -1.5f, 0.5f, 2.5f, 4.2f })
                {
                    float zz = z + 6f * m;
                    if (m > 0 && z < 0) continue;   // quay end belongs to module 0
                    float h = 0.9f;
                    Primitive(PrimitiveType.Cylinder, root.transform, "PostL", new Vector3(-0.55f, -0.4f, zz), new Vector3(0.16f, h, 0.16f), wood, true);
                    Primitive(PrimitiveType.Cylinder, root.transform, "PostR", new Vector3(0.55f, -0.4f, zz), new Vector3(0.16f, h, 0.16f), wood, true);
                }
            }
            return root;
        }
    }

    /// <summary>The prop set one world carries — built once, placed N times.</summary>
    public sealed class PropSet
    {
        public GameObject Pine, Palm, Bush, Rock;
        public Material Leaves, Fronds;
    }
}
