using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>View-model arms per held weapon - the weapon you hold, drawn on screen.
    /// Not combatants: children of the camera, built on demand, kept off all collision and combat.
    /// A catalogued weapon (bolt rifle, Wardenheart Bow) uses its art prefab - arms + held weapon in one, so
    /// the draw clip moves both rigidly and the muzzle a child rides with the gun; anything else gets the old
    /// shape-composite under an indestructible muzzle.</summary>
    public static class WeaponViewModel
    {
        /// <summary>
        /// Builds one collider-free primitive so the view model never touches physics or combat;
        /// euler is optional and leaves the default rotation when null.
        /// </summary>
        private static GameObject Part(Transform parent, PrimitiveType type, Vector3 pos, Vector3 scale, Material mat, Vector3? euler = null)
        {
            var go = GameObject.CreatePrimitive(type);
            // Destroy is deferred to frame end, but the collider is gone before the model can ever
            // be shown, since callers get it inactive.
            Object.Destroy(go.GetComponent<Collider>());
            go.transform.SetParent(parent, false);
            go.transform.localPosition = pos;
            go.transform.localScale = scale;
            if (euler != null) go.transform.localRotation = Quaternion.Euler(euler.Value);
            go.GetComponent<Renderer>().sharedMaterial = mat;
            return go;
        }

        /// <summary>
        /// Returns an inactive root that always holds a child named "Muzzle"; the caller activates
        /// it when the weapon is drawn.
        /// </summary>
        public static GameObject Build(ushort itemId, Transform parent)
        {
            // A weapon with no Key, or whose art has no prefab, falls through to the shape model.
            if (Rules.Weapons.TryGet(itemId, out var def) && def.Key != null)
            {
                var prefab = FodArt.Prefab(def.Key);
                if (prefab != null)
                {
                    var go = Object.Instantiate(prefab, parent, false);
                    go.name = "VM_" + itemId;
                    // Same offset as the shape model, so both kinds sit alike in front of the
                    // camera.
                    go.transform.localPosition = new Vector3(0.02f, -0.04f, 0.05f);
                    // gameplay's muzzle rides with the gun the rig already drew
                    var sockets = go.GetComponent<FodSockets>();
                    var m = new GameObject("Muzzle");
                    // Parenting to the muzzle socket keeps the muzzle on the barrel while the
                    // rig's clips move it; with no socket it sits at the prefab root.
                    m.transform.SetParent(sockets != null && sockets.muzzle != null ? sockets.muzzle : go.transform, false);
                    // Kept hidden so a freshly built model never flashes on screen before it is
                    // equipped.
                    go.SetActive(false);
                    return go;
                }
            }
            return BuildPrimitive(itemId, parent);
        }

        /// <summary>Restarts a clip on the gun's animator, if it has one with a controller.</summary>
        public static void Play(GameObject gun, string clip)
        {
            if (gun == null) return;
            var anim = gun.GetComponentInChildren<Animator>();
            if (anim != null && anim.runtimeAnimatorController != null)
                anim.Play(clip, 0, 0f);
        }

        private static GameObject BuildPrimitive(ushort itemId, Transform parent)
        {
            var gunMat = Mats.Get("Gun");
            var woodMat = Mats.Get("RodWood");
            var root = new GameObject("VM_" + itemId);
            root.transform.SetParent(parent, false);
            root.transform.localPosition = new Vector3(0.02f, -0.04f, 0.05f);
            Vector3 muzzle;
            switch (itemId)
            {
                // bolt rifle: stock + receiver + barrel
                case 601:
                    Part(root.transform, PrimitiveType.Cube, new Vector3(0f, 0f, 0.12f), new Vector3(0.06f, 0.07f, 0.28f), gunMat);
                    Part(root.transform, PrimitiveType.Cube, new Vector3(0f, -0.11f, 0.02f), new Vector3(0.04f, 0.16f, 0.05f), gunMat);
                    // A Unity cylinder is 2 units tall along Y, so Y scale 0.08 gives a 0.16
                    // barrel; rotated 90° on X it runs along Z from 0.24 to 0.40, with the muzzle
                    // just past it at 0.41.
                    Part(root.transform, PrimitiveType.Cylinder, new Vector3(0f, 0.01f, 0.32f), new Vector3(0.03f, 0.08f, 0.03f), gunMat, new Vector3(90, 0, 0));
                    muzzle = new Vector3(0f, 0.01f, 0.41f);
                    break;
                // crossbow: riser + stock, prod + nut, stirrup, bolt-to-be
                case 602:
                    Part(root.transform, PrimitiveType.Cube, new Vector3(0f, 0f, 0.16f), new Vector3(0.05f, 0.08f, 0.38f), gunMat);
                    Part(root.transform, PrimitiveType.Cube, new Vector3(0f, -0.02f, -0.16f), new Vector3(0.05f, 0.09f, 0.22f), woodMat);
                    Part(root.transform, PrimitiveType.Cube, new Vector3(0f, -0.12f, 0.08f), new Vector3(0.04f, 0.16f, 0.07f), gunMat, new Vector3(15, 0, 0));
                    // Y scale 0.14 gives a 0.28 prod along Z from 0.31 to 0.59, so the muzzle at
                    // 0.60 sits at its tip.
                    Part(root.transform, PrimitiveType.Cylinder, new Vector3(0f, 0.02f, 0.45f), new Vector3(0.025f, 0.14f, 0.025f), gunMat, new Vector3(90, 0, 0));
                    Part(root.transform, PrimitiveType.Cube, new Vector3(0f, 0.06f, 0.30f), new Vector3(0.015f, 0.03f, 0.015f), gunMat);
                    muzzle = new Vector3(0f, 0.02f, 0.60f);
                    break;
                // rod: straight stick reading weapon-like (grip is where the hand holds it, butt just below)
                case 603:
                    // Y scale 0.30 gives a 0.60 stick along Z from -0.02 to 0.58, just behind the
                    // muzzle at 0.60.
                    Part(root.transform, PrimitiveType.Cylinder, new Vector3(0f, 0.01f, 0.28f), new Vector3(0.035f, 0.30f, 0.035f), gunMat, new Vector3(90, 0, 0));
                    Part(root.transform, PrimitiveType.Cylinder, new Vector3(0f, -0.03f, 0.20f), new Vector3(0.035f, 0.18f, 0.035f), gunMat, new Vector3(90, 0, 0));
                    Part(root.transform, PrimitiveType.Cube, new Vector3(0f, -0.02f, -0.12f), new Vector3(0.05f, 0.08f, 0.30f), woodMat);
                    muzzle = new Vector3(0f, 0.01f, 0.60f);
                    break;
                default: // anything unknown: a generic short gun
                    Part(root.transform, PrimitiveType.Cube, new Vector3(0f, 0f, 0.08f), new Vector3(0.04f, 0.05f, 0.20f), gunMat);
                    Part(root.transform, PrimitiveType.Cube, new Vector3(0f, -0.07f, -0.01f), new Vector3(0.035f, 0.10f, 0.05f), gunMat, new Vector3(12, 0, 0));
                    muzzle = new Vector3(0f, 0.005f, 0.19f);
                    break;
            }
            // Every item id gets a muzzle here, so callers can always look one up.
            var m = new GameObject("Muzzle").transform;
            m.SetParent(root.transform, false);
            m.localPosition = muzzle;
            root.SetActive(false);
            return root;
        }
    }
}
