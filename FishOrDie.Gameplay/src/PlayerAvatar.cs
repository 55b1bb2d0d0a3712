/*
 * PlayerFactory.Build assembles the local player entirely in code: a root on the Player layer with
 * a CharacterController, then the input reader, motor, look and PlayerAvatar components, an eye
 * carrying the main camera, an overlay camera for the ViewModel layer, hands with a view-model
 * root and optional arms, and finally the gameplay components. Each AddComponent runs that
 * component's Awake at once, so the order of adds decides what each Awake can find with
 * GetComponent. PlayerAvatar is the hub that other components reach through Local or GetComponent
 * to get the camera, the eye and the motor, look and input.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using FishOrDie.Core;
using FishOrDie.Core.Net;
using UI = UnityEngine.UI;

namespace FishOrDie.Gameplay
{
    // The local player: CharacterController + camera + input.
    public class PlayerAvatar : MonoBehaviour
    {
        /// <summary>
        /// Only the latest avatar to wake is Local; OnDestroy clears it only while it still points
        /// here, so tearing down an older avatar cannot wipe a newer one.
        /// </summary>
        public static PlayerAvatar Local { get; private set; }

        public Transform eye;
        public Camera cam;
        public Transform viewModelRoot;
        public FodCharacter Arms;   // WeaponController drives the reload animation

        public PlayerMotor Motor { get; private set; }
        public PlayerLook Look { get; private set; }
        public PlayerInputReader Input { get; private set; }

        void Awake()
        {
            Local = this;
            // These lookups succeed because Build adds PlayerInputReader, PlayerMotor and
            // PlayerLook before PlayerAvatar; eye, cam and viewModelRoot are still null at this
            // point and are filled in later by Build.
            Motor = GetComponent<PlayerMotor>();
            Look = GetComponent<PlayerLook>();
            Input = GetComponent<PlayerInputReader>();
        }

        void OnDestroy()
        {
            if (Local == this) Local = null;
        }

        public static void ToViewModelLayer(GameObject go)
        {
            // Passing true reaches inactive children as well; without a ViewModel layer, nothing
            // is moved.
            int vm = LayerMask.NameToLayer("ViewModel");
            if (vm < 0 || go == null) return;
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
                t.gameObject.layer = vm;
        }
    }

    public static class PlayerFactory
    {
        public static GameObject Build(InputActionAsset actions = null)
        {
            var root = new GameObject("Player");
            root.layer = LayerMask.NameToLayer("Player");
            root.tag = "Player";

            var cc = root.AddComponent<CharacterController>();
            cc.radius = 0.35f;
            cc.height = 1.8f;
            // A 1.8m capsule centred 0.9m up has its bottom at the root's origin, so the root sits
            // at the feet and the 1.65m eye is measured from the ground.
            cc.center = new Vector3(0f, 0.9f, 0f);
            cc.slopeLimit = 50f;
            cc.stepOffset = 0.5f;
            // Clearance CC::Move enforces around a desired move beyond the skin — 0.002 is
            // float-epsilon slop and a terrain edge in the desired path turns into zero
            // horizontal movement.
            cc.skinWidth = 0.02f;
            // Zero means even tiny per-frame moves are applied rather than dropped.
            cc.minMoveDistance = 0f;

            var input = root.AddComponent<PlayerInputReader>();
            input.SetActionsAsset(actions);
            var motor = root.AddComponent<PlayerMotor>();
            var look = root.AddComponent<PlayerLook>();
            var avatar = root.AddComponent<PlayerAvatar>();

            var eyeT = new GameObject("Eye").transform;
            eyeT.SetParent(root.transform, false);
            eyeT.localPosition = new Vector3(0f, 1.65f, 0f);
            look.eye = eyeT;

            var camGo = new GameObject("MainCamera");
            camGo.tag = "MainCamera";
            camGo.transform.SetParent(eyeT, false);
            var cam = camGo.AddComponent<Camera>();
            cam.fieldOfView = 65f;
            cam.nearClipPlane = 0.05f;
            cam.farClipPlane = 1600f;

            // Props are culled past 450m; every other layer goes out to the far plane.
            var dist = new float[32];
            int props = LayerMask.NameToLayer("Props");
            if (props >= 0) dist[props] = 450f;
            cam.layerCullDistances = dist;
            cam.layerCullSpherical = true;

            int vmLayer = LayerMask.NameToLayer("ViewModel");
            // The main camera skips the ViewModel layer so the arms are drawn only by the overlay
            // camera, on top of the world.
            if (vmLayer >= 0) cam.cullingMask &= ~(1 << vmLayer);

            // Weapon camera: an overlay camera stacked on the main one, rendering only the
            // ViewModel layer on top of the world. Near plane 2cm so the arms never clip, far 4m.
            if (vmLayer >= 0)
            {
                var wepGo = new GameObject("ViewModelCamera");
                wepGo.transform.SetParent(camGo.transform, false);
                var wepCam = wepGo.AddComponent<Camera>();
                // Matching the main FOV keeps the arms in the same perspective as the world behind
                // them.
                wepCam.fieldOfView = cam.fieldOfView;
                wepCam.nearClipPlane = 0.02f;
                wepCam.farClipPlane = 4f;
                wepCam.cullingMask = 1 << vmLayer;
                var wepData = wepCam.GetUniversalAdditionalCameraData();
                wepData.renderType = UnityEngine.Rendering.Universal.CameraRenderType.Overlay;
                cam.GetUniversalAdditionalCameraData().cameraStack.Add(wepCam);
            }

            camGo.AddComponent<AudioListener>();
            camGo.AddComponent<CameraShake>();
            cam.GetUniversalAdditionalCameraData().renderPostProcessing = true;

            var hands = new GameObject("Hands").transform;
            hands.SetParent(camGo.transform, false);
            var vm = new GameObject("ViewModelRoot").transform;
            vm.SetParent(hands, false);
            // Offset right, down and forward of the camera, where held items sit in view.
            vm.localPosition = new Vector3(0.28f, -0.25f, 0.5f);

            // FP arms: a prefab from the art kit, under the hands and on the ViewModel layer.
            var armsPrefab = FodArt.Prefab("fp_arms");
            if (armsPrefab != null)
            {
                var arms = Object.Instantiate(armsPrefab, hands, false);
                arms.name = "Arms";
                avatar.Arms = arms.GetComponentInChildren<FodCharacter>();
                PlayerAvatar.ToViewModelLayer(arms);
            }

            // Assigned after PlayerAvatar.Awake, so code that reads these must run later, as
            // InteractionProbe.Update does.
            avatar.eye = eyeT;
            avatar.cam = cam;
            avatar.viewModelRoot = vm;

            root.AddComponent<FishingController>();
            var weapon = root.AddComponent<WeaponController>();
            // Sway follows the motor, the input and the weapon.
            hands.gameObject.AddComponent<ViewModelSway>().Bind(root.GetComponent<PlayerMotor>(), input, weapon, eyeT);
            root.AddComponent<PlayerHealth>();
            // Its Awake reads PlayerAvatar and PlayerInputReader from this object, which is why it
            // comes after both.
            root.AddComponent<InteractionProbe>();
            root.AddComponent<PlayerPresence>();
            root.AddComponent<DebugCheats>();
            root.AddComponent<AutoAngler>();

            AddSkin(root);
            return root;
        }

        static void AddSkin(GameObject root)
        {
            root.AddComponent<PlayerSkin>();
        }
    }
}
