using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// One ocean loop. Its volume follows the player's height above the water: loudest near
    /// the surface, quieter higher up, and low when there is no local player.
    /// </summary>
    public class Ambience : MonoBehaviour
    {
        public static Ambience I { get; private set; }
        AudioSource _sea;
        float _target;

        public static Ambience Ensure()
        {
            if (I != null) return I;
            var go = new GameObject("Ambience");
            DontDestroyOnLoad(go);
            return go.AddComponent<Ambience>();
        }

        void Awake()
        {
            // A second instance removes its whole GameObject so only one loop plays.
            if (I != null && I != this) { Destroy(gameObject); return; }
            I = this;
            _sea = gameObject.AddComponent<AudioSource>();
            _sea.clip = Sfx.Clip("sea");
            _sea.loop = true;
            _sea.spatialBlend = 0f;
            _sea.volume = 0f;
            _sea.playOnAwake = false;
            if (_sea.clip != null) _sea.Play();
            // Pushes the saved volumes to the listener and the effects as soon as the sound object
            // exists.
            Mix.Apply();
        }

        void OnDestroy() { if (I == this) I = null; }

        // Kept for callers. The ocean loop drifts toward its target on its own timer.
        public void Refresh() { }

        public float CurrentVolume => _sea != null ? _sea.volume : 0f;

        void Update()
        {
            if (_sea == null) return;
            var p = PlayerAvatar.Local;
            // Height of the player above the water surface; with no local player this is 2 m.
            float height = p != null ? p.transform.position.y - WaterSurface.HeightAt(p.transform.position) : 2f;
            // Full volume up to 1 m above the water, fading out by 9 m; being below the surface
            // counts as full.
            float wet = Mathf.Clamp01(1f - Mathf.Max(0f, height - 1f) / 8f);
            bool alone = p == null;
            _target = Mix.Ambient * (alone ? 0.25f : Mathf.Lerp(0.15f, 0.5f, wet));
            // Unscaled time keeps the fade running while the game is paused; it moves at most 0.4
            // volume per second.
            _sea.volume = Mathf.MoveTowards(_sea.volume, _target, Time.unscaledDeltaTime * 0.4f);
        }
    }

    /// <summary>The Settings page's three volume sliders, saved in PlayerPrefs.</summary>
    public static class Mix
    {
        const string MasterKey = "fod.vol.master";
        const string SfxKey = "fod.vol.sfx";
        const string AmbientKey = "fod.vol.ambient";
        static bool _loaded;
        /// <summary>
        /// Defaults used until Load reads saved values; they match the PlayerPrefs fallbacks.
        /// </summary>
        static float _master = 0.8f, _sfx = 1f, _ambient = 0.6f;

        /// <summary>
        /// Each setter saves and applies at once, so the sliders take effect immediately.
        /// </summary>
        public static float Master { get { Load(); return _master; } set { _master = Mathf.Clamp01(value); Save(); Apply(); } }
        public static float Sfx { get { Load(); return _sfx; } set { _sfx = Mathf.Clamp01(value); Save(); Apply(); } }
        public static float Ambient { get { Load(); return _ambient; } set { _ambient = Mathf.Clamp01(value); Save(); Apply(); } }

        static void Load()
        {
            if (_loaded) return;
            _loaded = true;
            _master = Mathf.Clamp01(PlayerPrefs.GetFloat(MasterKey, 0.8f));
            _sfx = Mathf.Clamp01(PlayerPrefs.GetFloat(SfxKey, 1f));
            _ambient = Mathf.Clamp01(PlayerPrefs.GetFloat(AmbientKey, 0.6f));
        }

        static void Save()
        {
            PlayerPrefs.SetFloat(MasterKey, _master);
            PlayerPrefs.SetFloat(SfxKey, _sfx);
            PlayerPrefs.SetFloat(AmbientKey, _ambient);
        }

        public static void Apply()
        {
            Load();
            // The master slider is the listener's global gain, so every source obeys it.
            AudioListener.volume = _master;
            FishOrDie.Gameplay.Sfx.Volume = _sfx;
            // Ambience reads Mix.Ambient every frame, so the ambient slider needs no push here.
            if (Ambience.I != null) Ambience.I.Refresh();
        }

        /// <summary>Re-read the keys, e.g. after another scene wrote them.</summary>
        public static void Reload() { _loaded = false; }
    }
}
