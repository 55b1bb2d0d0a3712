using System.Collections.Generic;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>The Field of Dreams art, read from its catalogue and its rarity materials.</summary>
    public static class FodArt
    {
        static FodCatalog _catalog;
        // Statics outlive a play session when domain reload is off, so a failed load cached
        // here would hand back null for the rest of the session even after the catalog exists.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() { _catalog = null; _looked = false; _rarity = null; }
        static bool _looked;
        static readonly string[] RarityNames =
        {
            "FOD_Vertex", "FOD_Vertex_Shiny", "FOD_Vertex_Golden", "FOD_Vertex_Cursed",
        };
        static Material[] _rarity;

        public static FodCatalog Catalog
        {
            get
            {
                // Loads only once, so a missing catalog is not searched for again every frame;
                // Invalidate or the reset allows a new try.
                if (_catalog == null && !_looked)
                {
                    _looked = true;
                    _catalog = Resources.Load<FodCatalog>(FodCatalog.ResourcePath);
                }
                return _catalog;
            }
        }

        /// <summary>Drop the cached catalog so the next read reloads it.</summary>
        public static void Invalidate() { _catalog = null; _looked = false; }

        public static FodCatalog.Entry Find(string key)
        {
            return Catalog != null ? Catalog.Find(key) : null;
        }

        public static GameObject Prefab(string key)
        {
            FodCatalog.Entry e = Find(key);
            return e != null ? e.prefab : null;
        }

        static Material _wind;

        /// <summary>One shared copy of the common material with the wind turned on, for
        /// trees, foliage and grass.</summary>
        public static Material Wind
        {
            get
            {
                if (_wind == null)
                {
                    Material src = Rarity(0);
                    if (src == null) return null;
                    // A copy, so turning on wind never changes the shared common material.
                    _wind = new Material(src);
                    _wind.name = src.name + "_Wind";
                    _wind.hideFlags = HideFlags.DontSave;
                    _wind.enableInstancing = true;
                    _wind.SetFloat("_Wind", 1f);
                }
                return _wind;
            }
        }

        /// <summary>rarity is Fish.variant: 0 common, 1 shiny, 2 gold, 3 cursed.</summary>
        public static Material Rarity(byte variant)
        {
            // Loads again if the common material was lost, for example after a reset or an unload.
            if (_rarity == null || _rarity[0] == null)
            {
                _rarity = new Material[RarityNames.Length];
                for (int i = 0; i < RarityNames.Length; i++)
                    _rarity[i] = Resources.Load<Material>("FOD/" + RarityNames[i]);
            }
            // Out-of-range variants clamp to the last one; a missing material falls back to the
            // common one.
            int k = Mathf.Clamp(variant, 0, _rarity.Length - 1);
            return _rarity[k] != null ? _rarity[k] : _rarity[0];
        }
    }

    /// <summary>
    /// A Field of Dreams character: its clips told by name and played through its Animator.
    /// The rest of the game sets PlayerAnim and this class makes it true.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class FodCharacter : MonoBehaviour
    {
        public string[] clips = System.Array.Empty<string>();
        readonly HashSet<string> _states = new HashSet<string>();
        string _current;

        public Animator Animator { get; private set; }
        public FodSockets Sockets { get; private set; }

        void Awake()
        {
            Animator = GetComponent<Animator>();
            Sockets = GetComponent<FodSockets>();
            foreach (string c in clips) _states.Add(c);
        }

        public bool Has(string clip) { return _states.Contains(clip); }

        /// <summary>
        /// Cross-fade to a clip by name, falling back to Idle for any name the asset lacks.
        /// Returns whether a clip is playing. A clip that is already current is not faded
        /// into again, so asking for the same name repeatedly is free.
        /// </summary>
        public bool Play(string clip, float fade = 0.15f)
        {
            if (Animator == null || Animator.runtimeAnimatorController == null) return false;
            // Unknown names become Idle; when Idle is missing as well, nothing plays and false is
            // returned.
            if (!_states.Contains(clip)) clip = _states.Contains("Idle") ? "Idle" : null;
            // Asking again for the current clip skips the cross-fade but still reports true.
            if (clip == null || clip == _current) return clip != null;
            _current = clip;
            Animator.CrossFadeInFixedTime(clip, fade, 0);
            return true;
        }

        /// <summary>Map a network posture onto the rig's clips. Unnamed ones fall back in Play.</summary>
        public void Play(Core.Net.PlayerAnim anim)
        {
            Play(ClipFor(anim));
        }

        /// <summary>
        /// Cross-fade into a clip from its first frame, even when it is already current.
        /// </summary>
        public void Restart(string clip, float fade = 0.05f)
        {
            if (Animator == null || Animator.runtimeAnimatorController == null || !_states.Contains(clip)) return;
            _current = clip;
            // The last argument starts the clip at normalised time 0, which is what sets this
            // apart from Play.
            Animator.CrossFadeInFixedTime(clip, fade, 0, 0f);
        }

        /// <summary>
        /// Carry a prop in the right hand for a pose: sample the pose's clip at its first
        /// frame, then hang the item under a new mount on the hand socket, the mount placed
        /// where the item's parent stands.
        /// </summary>
        public bool MountInHand(Transform item, string pose)
        {
            FodSockets sockets = GetComponentInParent<FodSockets>(true);
            Transform fist = sockets != null ? sockets.handR : null;
            Animator a = GetComponent<Animator>();
            if (fist == null || a == null || a.runtimeAnimatorController == null) return false;
            AnimationClip clip = System.Array.Find(a.runtimeAnimatorController.animationClips,
                c => c.name == pose);
            if (clip == null) return false;
            // The hand is posed at the clip's first frame before the mount is placed, so the mount
            // lands relative to that pose.
            clip.SampleAnimation(a.gameObject, 0f);

            Transform mount = new GameObject("Mount_" + item.name).transform;
            mount.SetParent(fist, false);
            // Assumes the item has a parent; the mount takes over the parent's world pose so the
            // item keeps its local offset.
            mount.SetPositionAndRotation(item.parent.position, item.parent.rotation);

            item.SetParent(mount, false);   // keeps its pose in the mount's frame
            return true;
        }

        /// <summary>
        /// Put an item in the right hand. When the item carries its own hand socket, that
        /// socket is lined up on the hand; otherwise the item sits at the hand's origin.
        /// </summary>
        public bool GripInHand(Transform item)
        {
            FodSockets sockets = GetComponentInParent<FodSockets>(true);
            Transform mount = sockets != null ? sockets.handR : null;
            if (mount == null) return false;

            FodSockets own = item.GetComponent<FodSockets>();
            Transform grip = own != null ? own.handR : null;
            item.SetParent(mount, false);
            item.localPosition = Vector3.zero;
            item.localRotation = Quaternion.identity;
            if (grip != null)
            {
                // Turns the item so its own grip socket's rotation matches the hand's.
                item.rotation = mount.rotation * Quaternion.Inverse(
                    Quaternion.Inverse(item.rotation) * grip.rotation);
                // After the turn, shifts the item so the grip point lands on the hand.
                item.position += mount.position - grip.position;
            }
            return true;
        }

        public static string ClipFor(Core.Net.PlayerAnim a)
        {
            switch (a)
            {
                case Core.Net.PlayerAnim.Walk:      return "Walk";
                case Core.Net.PlayerAnim.Sprint:    return "Sprint";
                case Core.Net.PlayerAnim.Charging:  return "Charging";
                case Core.Net.PlayerAnim.Casting:   return "Casting";
                case Core.Net.PlayerAnim.Soaking:   return "Soaking";
                case Core.Net.PlayerAnim.Fighting:  return "Fighting";
                case Core.Net.PlayerAnim.Reeling:  return "Reeling";
                case Core.Net.PlayerAnim.Landing:  return "Landing";
                case Core.Net.PlayerAnim.Shooting:  return "Shooting";
                case Core.Net.PlayerAnim.Dead:      return "Dead";
                case Core.Net.PlayerAnim.Boating:   return "Boating";
                default:                       return "Idle";
            }
        }

        /// <summary>Playback rate.</summary>
        public void SetSpeed(float speed)
        {
            if (Animator != null) Animator.speed = speed;
        }

        /// <summary>Tint the body, accent and hat parts from 0xRRGGBB colors.</summary>
        public void SetTint(uint body, uint accent, uint hat)
        {
            FodTintPart.ApplySkin(gameObject, body, accent, hat);
        }

        /// <summary>0xRRGGBB.</summary>
        public static Color Rgb(uint c)
        {
            return FodTintPart.Rgb(c);
        }
    }
}
