using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// The Fisherman's Hut — the catalogue model when it is available, otherwise a
    /// floor, four walls, a pitched roof and a front doorway built from Unity
    /// primitives — plus the roulette table, the vending machine and the old man.
    ///
    /// Local space: origin at the floor centre, +X east, +Z south, so the door
    /// opening faces south.
    public static class HutBuilder
    {
        /// <summary>
        /// These sizes are used only by the primitive shell.
        /// </summary>
        public const float WidthM = 14f;
        public const float DepthM = 12f;
        public const float HeightM = 3.2f;
        public const float ThicknessM = 0.3f;

        /// Returns the root so the island can own it.
        ///
        /// `worldCenter` / `yawDeg` place and turn the whole hut in the world.
        public static GameObject Build(Transform parent, Vector3 worldCenter, float yawDeg)
        {
            var wood  = Mats.Get("Wood");
            var roofM = Mats.Get("Roof");
            var felt  = Mats.Get("Felt");
            var metal = Mats.Get("Metal");
            // Materials for the primitive fallbacks of the NPC and the machine's front.
            var cloth = Mats.Get("Cloth");
            var skin  = Mats.Get("Skin");
            var screen= Mats.Get("Screen");

            var landmark = new GameObject("Hut");
            landmark.transform.SetParent(parent, false);
            landmark.transform.position = worldCenter;
            landmark.transform.rotation = Quaternion.Euler(0f, yawDeg, 0f);
            var t = landmark.transform;

            // Everything below is local to the landmark, so the yaw turns the whole
            // hut.
            float floorTop = 0f;
            // floorTop stays 0 for the primitive shell and becomes 0.2 for the model. Every
            // fixture below is lifted by it.
            var shell = FodArt.Prefab("fisherman_hut");
            if (shell != null)
            {
                // The source model runs the other way round the landmark; turn it so
                // the doorway still faces the right way.
                var body = Object.Instantiate(shell, t, false);
                body.name = "Shell";
                body.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
                floorTop = IslandArt.HutFloorM;  // the model's floor stands 0.2 m up
            }
            else
            {
                BuildShell(t, wood, roofM);
            }

            // Returns -1 if the layer is not defined, and assigning -1 as a layer is an error.
            int iLayer = LayerMask.NameToLayer("Interactable");

            // Roulette table.
            var tableObj = FodArt.Prefab("roulette_table");
            if (tableObj != null)
            {
                var table = Object.Instantiate(tableObj, t, false);
                table.name = "RouletteTable";
                table.transform.localPosition = new Vector3(3f, floorTop, -1.5f);
                WorldAssets.SetLayerRecursive(table, iLayer);
                // The model path adds the RouletteTable component but no collider, so the model
                // has to bring its own to be clicked.
                table.AddComponent<RouletteTable>();
            }
            else
            {
                // Cylinder primitives are 2 units tall at scale 1, so a y scale of 0.9 gives 1.8
                // m, centred 0.45 m up.
                var table = Box(t, "RouletteTable", new Vector3(3f, floorTop + 0.45f, -1.5f),
                    new Vector3(2.2f, 0.9f, 2.2f), felt, type: PrimitiveType.Cylinder);
                table.layer = iLayer;
                table.AddComponent<RouletteTable>();
                // The rim is parented to the scaled table, so its position and size are relative
                // to it. Here 0.5 local is the cylinder's top cap at scale 1.
                Box(table.transform, "Rim", new Vector3(0, 0.5f, 0), new Vector3(1.05f, 0.08f, 1.05f), wood,
                    type: PrimitiveType.Cylinder);
            }

            // Bait & Tackle
            var vendingObj = FodArt.Prefab("vending_machine");
            if (vendingObj != null)
            {
                // The model faces local -Z, so it goes in backwards.
                var vend = Object.Instantiate(vendingObj, t, false);
                vend.name = "VendingMachine";
                vend.transform.localPosition = new Vector3(0f, floorTop, -4.3f);
                vend.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
                WorldAssets.SetLayerRecursive(vend, iLayer);
                vend.AddComponent<VendingMachine>();
            }
            else
            {
                // The centre is 0.95 m up, half of the 1.9 m height, so the base rests on the
                // floor.
                var shop = Box(t, "VendingMachine", new Vector3(0f, floorTop + 0.95f, -4.3f),
                    new Vector3(0.9f, 1.9f, 0.7f), metal, type: PrimitiveType.Cube);
                shop.layer = iLayer;
                shop.AddComponent<VendingMachine>();
                // front panel — cosmetic, not an interaction point; no collider
                World.SafeDestroy(Box(shop.transform, "Front", new Vector3(0, 0.1f, 0.51f),
                    new Vector3(0.8f, 0.6f, 0.02f), screen).GetComponent<Collider>());
            }

            // The old man. His pivot is his feet, so he is raised by the floor height.
            var npc = new GameObject("OldMan");
            npc.transform.SetParent(t, false);
            npc.transform.localPosition = new Vector3(-3.5f, floorTop, -2f);
            npc.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
            npc.layer = iLayer;
            // The component goes on the bare parent before any body exists, so both the model and
            // primitive branches share it.
            npc.AddComponent<OldManNpc>();
            // The rigged model, if it is available — 1.7 m tall with its origin at
            // his feet, the same frame the primitive parts below are built in.
            var elder = FodArt.Prefab("old_man");
            if (elder != null)
            {
                var man = Object.Instantiate(elder, npc.transform, false);
                man.name = "Figure";
                WorldAssets.SetLayerRecursive(man, iLayer);
                var c = npc.AddComponent<CapsuleCollider>();
                c.center = new Vector3(0, 0.85f, 0);
                c.height = 1.7f;
                c.radius = 0.35f;
                // The early return skips the primitive figure. The collider spans 0 to 1.7 m from
                // the feet.
                return landmark;
            }
            // The body capsule keeps its collider and sits on the Interactable layer, so it is the
            // click target. The head and hat lose theirs.
            Box(npc.transform, "Body", new Vector3(0, 0.9f, 0), new Vector3(0.7f, 0.9f, 0.7f),
                cloth, type: PrimitiveType.Capsule).layer = iLayer;
            World.SafeDestroy(Box(npc.transform, "Head", new Vector3(0, 1.95f, 0),
                new Vector3(0.45f, 0.45f, 0.45f), skin, type: PrimitiveType.Sphere).GetComponent<Collider>());
            World.SafeDestroy(Box(npc.transform, "Hat", new Vector3(0, 2.2f, 0),
                new Vector3(0.7f, 0.08f, 0.7f), wood, type: PrimitiveType.Cylinder).GetComponent<Collider>());

            return landmark;
        }

        /// Floor, walls and roof primitives — only when the model didn't load.
        private static void BuildShell(Transform t, Material wood, Material roofM)
        {
            // The floor is centred 0.15 m down, so its top face is at y = 0, matching floorTop 0.
            Box(t, "Floor", new Vector3(0, -0.15f, 0), new Vector3(WidthM, ThicknessM, DepthM), wood);
            // back wall spans the full width at local -Z
            Box(t, "WallN", new Vector3(0, 1.6f, -DepthM / 2), new Vector3(WidthM, HeightM, ThicknessM), wood);
            // east/west walls span the depth
            Box(t, "WallE", new Vector3(WidthM / 2, 1.6f, 0), new Vector3(ThicknessM, HeightM, DepthM), wood);
            Box(t, "WallW", new Vector3(-WidthM / 2, 1.6f, 0), new Vector3(ThicknessM, HeightM, DepthM), wood);
            // south wall: two segments with a doorway in the middle
            float doorW = 1.4f;
            // With WidthM 14 and doorW 1.4: edge = 6.3, and each segment is centred at ±(0.7 +
            // 3.15) = ±3.85.
            float edge = (WidthM - doorW) / 2f;
            Box(t, "WallS_L", new Vector3(-(doorW / 2 + edge / 2), 1.6f, DepthM / 2),
                new Vector3(edge, HeightM, ThicknessM), wood);
            Box(t, "WallS_R", new Vector3(+(doorW / 2 + edge / 2), 1.6f, DepthM / 2),
                new Vector3(edge, HeightM, ThicknessM), wood);
            // header above the door
            Box(t, "Lintel", new Vector3(0, 2.75f, DepthM / 2),
                new Vector3(doorW, HeightM - 2.3f, ThicknessM), wood);

            // pitched roof — two tilted slabs meeting over the centre line
            float ht = 3.7f;                               // slab half-width
            float ang = 30f * Mathf.Deg2Rad;               // incline
            // pitchY = 3.2 + 3.7 * 0.5 - 0.1 = 4.95. The 0.1 drop sinks the slabs so the eaves
            // overlap the wall tops.
            float pitchY = HeightM + ht * Mathf.Sin(ang) - 0.1f;
            // pitchZ = 3.7 * 0.866 - 0.1 ≈ 3.10. The tilt signs have to match these offsets or the
            // slabs open outward.
            float pitchZ = ht * Mathf.Cos(ang) - 0.1f;     // slab centre offset from the ridge
            Box(t, "RoofN", new Vector3(0, pitchY, -pitchZ), new Vector3(WidthM + 0.8f, 0.25f, ht * 2f),
                roofM, new Vector3(-30f, 0f, 0f));
            Box(t, "RoofS", new Vector3(0, pitchY, pitchZ), new Vector3(WidthM + 0.8f, 0.25f, ht * 2f),
                roofM, new Vector3(30f, 0f, 0f));
        }

        private static GameObject Box(Transform parent, string name, Vector3 localPos, Vector3 size, Material mat,
            Vector3? euler = null, PrimitiveType type = PrimitiveType.Cube)
        {
            var go = GameObject.CreatePrimitive(type);
            go.name = name;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPos;
            go.transform.localScale = size;
            if (euler.HasValue) go.transform.localRotation = Quaternion.Euler(euler.Value);
            go.GetComponent<Renderer>().sharedMaterial = mat;
            return go;
        }
    }
}
