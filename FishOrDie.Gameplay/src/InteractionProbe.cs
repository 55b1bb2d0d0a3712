using UnityEngine;
using FishOrDie.Core;
using FishOrDie.Core.Net;

namespace FishOrDie.Gameplay
{
    // Sphere cast from the eye: fish first (close enough to catch), then Interactables. Failing
    // that, the nearest grabbable fish close by, and last a spot to launch a boat.
    public class InteractionProbe : MonoBehaviour
    {
        public const float GrabRange = 3.5f;

        public static InteractionProbe Local { get; private set; }

        PlayerAvatar _avatar;
        PlayerInputReader _input;
        FishAgent _fish;
        Interactable _target;
        int _mask, _groundMask;

        // Set in Update, reported by HasTarget: asking for the water again there would be another
        // collider query.
        bool _launch;

        // Where the boat will arrive, and facing what — fixed the moment the hint appears, so what
        // the player is reaching for is what the player gets.
        Vector3 _launchPos;
        Quaternion _launchRot;

        // True when E would do something this frame.
        public bool HasTarget => _fish != null || _target != null || _launch;

        // What the player presses for any of what the prompts promise.
        public static string Key => Controls.Prompt(Control.Interact, "");

        // Via the session, which may not have a server.
        static IGameServer Server => GameSession.I != null ? GameSession.I.Server : null;

        void Awake()
        {
            Local = this;
            _avatar = GetComponent<PlayerAvatar>();
            _input = GetComponent<PlayerInputReader>();
            // The player's own body, the lure, remote players and water are excluded, so the cast
            // doesn't stop on them.
            _mask = ~LayerMask.GetMask("Player", "Lure", "Remote", "Water");
            _groundMask = BoatController.GroundMask();
        }

        void Update()
        {
            _fish = null;
            _target = null;
            _launch = false;
            // Clearing the prompt here keeps a stale hint off screen while a menu is open, before
            // a camera exists or while dead.
            if (Hud.IsUiOpen || _avatar.cam == null || (PlayerHealth.Local != null && !PlayerHealth.Local.Alive))
            {
                Hud.Interact("");
                return;
            }

            var tf = _avatar.cam.transform;
            string prompt = "";
            // A 0.35m radius forgives slightly off aim; triggers are included so trigger colliders
            // on fish or props still register.
            if (Physics.SphereCast(tf.position, 0.35f, tf.forward, out var hit, GrabRange,
                    _mask, QueryTriggerInteraction.Collide))
            {
                var fish = hit.collider.GetComponentInParent<FishAgent>();
                if (fish != null && fish.CanGrab)
                {
                    _fish = fish;
                    prompt = $"{Key}grab   +{fish.Info.ValueCoins} fish";
                }
                else
                {
                    var it = hit.collider.GetComponentInParent<Interactable>();
                    // An Interactable closer than 3.5m but with a smaller Range is ignored even
                    // though the cast hit it.
                    if (it != null && hit.distance <= it.Range) { _target = it; prompt = it.Prompt; }
                }
            }

            // Generous once you're close: the nearest grabbable fish counts even when not aimed at.
            if (_fish == null && _target == null && FishSpawner.I != null)
            {
                // Only fish within 2.2m of the player's feet qualify, not the eye; the nearest one
                // wins.
                float best = 2.2f;
                foreach (var kv in FishSpawner.I.Agents)
                {
                    var fish = kv.Value;
                    if (fish == null || !fish.CanGrab) continue;
                    float d = Vector3.Distance(fish.transform.position, transform.position);
                    if (d < best) { best = d; _fish = fish; }
                }
                if (_fish != null) prompt = $"{Key}grab   +{_fish.Info.ValueCoins} fish";
            }

            // Checked last: a boat is only offered when nothing else is.
            if (_fish == null && _target == null && prompt.Length == 0 && TryLaunchSpot(tf))
                prompt = Key + "launch boat";

            Hud.Interact(prompt);
            // Only one action fires per press, in the same priority the prompt was chosen: fish,
            // then object, then boat.
            if (_input != null && _input.InteractPressed)
            {
                if (_fish != null)
                {
                    // The grab is applied locally first, so it still happens when there is no
                    // server session.
                    _fish.OnGrabRequested();

                    // The server hears of the grab too.
                    Server?.GrabFish(_fish.FishId);
                }
                else if (_target != null)
                {
                    _target.Interact(_avatar);
                }
                else if (_launch)
                    LaunchBoat();
            }
        }

        // Where a boat would sit if E were pressed now — in front, in water the hull fits, facing the
        // player. The whole footprint has to be clear at the waterline, because LaunchBoat lands the
        // boat on its keel: anything standing there is inside the hull when it drops.
        bool TryLaunchSpot(Transform cam)
        {
            // The player has to be standing in shallow water.
            float under = WaterSurface.DepthAt(transform.position);
            // Shallow means 0.15m to 1.5m deep at the player's position; dry land and deep water
            // both refuse.
            if (under < BoatController.FeetDepthMinM || under > BoatController.FeetDepthMaxM) return false;

            var fwd = cam.forward;
            fwd.y = 0f;
            // Looking straight up or down leaves no horizontal direction to launch along.
            if (fwd.sqrMagnitude < 0.0001f) return false;
            fwd.Normalize();

            // Out past the hull, and every step short of it has to be water too: this is what catches
            // the near bank, where 4m out is deep and the hull isn't.
            var spot = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                // The samples sit at 3m, 5.5m and 8m; the middle one is where the boat goes.
                float d = Mathf.Lerp(BoatController.LaunchNearM, BoatController.LaunchFarM, i * 0.5f);
                var p = transform.position + fwd * d;
                if (!BoatController.WaterDeeperThan(p, BoatController.LaunchWaterM, _groundMask)) return false;
                if (i == 1) spot = p;
            }

            // The hull's Y comes from its rest height on the water, not from the sampled point.
            var at = new Vector3(spot.x, BoatController.RestHeightAt(spot), spot.z);
            var rot = Quaternion.LookRotation(fwd, Vector3.up);

            // Nothing on the ground layers may stand inside the hull's footprint.
            if (Physics.CheckBox(at + rot * new Vector3(0, 0.8f, 0),
                    new Vector3(1.3f, 0.6f, 3.1f), rot,
                    _groundMask, QueryTriggerInteraction.Ignore)) return false;

            _launch = true;
            _launchPos = at;
            _launchRot = rot;
            return true;
        }

        /// <summary>
        /// Clears targets so HasTarget reads false while the probe is disabled.
        /// </summary>
        void OnDisable()
        {
            _fish = null;
            _target = null;
            _launch = false;
        }

        void OnDestroy()
        {
            if (Local == this) Local = null;
        }

        void LaunchBoat()
        {
            // One boat per player: the old one goes before the new one is launched.
            if (BoatController.Local != null) Destroy(BoatController.Local.gameObject);
            // Uses the spot stored by the last TryLaunchSpot, so the boat appears exactly where
            // the hint promised.
            BoatController.Spawn(_launchPos, _launchRot).Board(_avatar);
        }
    }
}
