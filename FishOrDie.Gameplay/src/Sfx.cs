using System;
using System.Collections.Generic;
using UnityEngine;
using FishOrDie.Core.Sim;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// Sound effects. Clips load from Resources/Audio/Sfx/{name}_01.wav, {name}_02.wav, …;
    /// anything missing falls back to a clip synthesised by Synth, else to silence.
    /// </summary>
    public static class Sfx
    {
        static readonly Dictionary<string, AudioClip> Clips = new();
        /// <summary>Named pools ("swing_01".."swing_NN") that Clip() picks among at random, so a
        /// hammer blow or a footfall doesn't play the same exact sample every time.</summary>
        static readonly Dictionary<string, AudioClip[]> Takes = new();

        public static AudioClip Clip(string name)
        {
            var takes = TakesOf(name);
            // Exported takes win over the cache and the synth, so dropping a wav into Resources
            // replaces the generated sound with no code change.
            if (takes.Length > 0) return takes[UnityEngine.Random.Range(0, takes.Length)];
            // The null check matters because a Unity object can compare equal to null after it has
            // been destroyed, and a destroyed clip is then rebuilt.
            if (Clips.TryGetValue(name, out var c) && c != null) return c;
            if (!Generators.TryGetValue(name, out var f)) return null;
            var samples = f();
            // Synthesised fallbacks are mono at 22050 Hz, so a generator's sample count sets the
            // length: 22050 samples is one second.
            c = AudioClip.Create("sfx_" + name, samples.Length, 1, 22050, false);
            c.SetData(samples, 0);
            Clips[name] = c;
            return c;
        }

        /// <summary>Every variant exported as Resources/Audio/Sfx/{name}_01.wav, {name}_02.wav, …</summary>
        static AudioClip[] TakesOf(string name)
        {
            if (Takes.TryGetValue(name, out var t)) return t;
            var list = new List<AudioClip>();
            // Numbering must run 01, 02, … without gaps; the scan stops at the first missing
            // index, so takes after a gap are never loaded.
            for (var i = 1; ; i++)
            {
                var c = Resources.Load<AudioClip>($"Audio/Sfx/{name}_{i:00}");
                if (c == null) break;
                list.Add(c);
            }
            // An empty result is cached too, so a name with no exported takes is probed only once,
            // not on every play.
            return Takes[name] = list.ToArray();
        }

        /// <summary>Clip names the boat plays; the engine loops have no synth and need exported takes.</summary>
        public const string Splash = "splash", EngineIdle = "engine_idle", EngineFull = "engine_full";

        static readonly Dictionary<string, Func<float[]>> Generators = new()
        {
            { "splash",       () => Synth.Splash(1) },
            { "bite",         Synth.Bite },
            { "nibble",       Synth.Nibble },
            { "cast",         () => Synth.Cast(2) },
            { "snap",         Synth.Snap },
            { "land",         Synth.Land },
            { "reel",         Synth.ReelLoop },
            { "line_hum",     Synth.LineHum },
            { "bing",         Synth.Bing },
            { "coin",         Synth.Coin },
            { "shot_pistol",  () => Synth.Shot(0.09f, 90f, 3) },
            { "shot_uzi",     () => Synth.Shot(0.06f, 140f, 4) },
            { "shot_ak",      () => Synth.Shot(0.12f, 70f, 5) },
            { "shot_shotgun", () => Synth.Shot(0.20f, 50f, 6) },
            { "hurt",         Synth.Hurt },
            { "death",        Synth.Death },
            { "flop",         () => Synth.Flop(5) },
            { "sea",          () => Synth.Sea(9) },
            { "step",         () => Synth.Step(3) },
            { "swing",        () => Synth.Cast(7) },      // tool swing whoosh
            { "thwack",       () => Synth.Shot(0.07f, 160f, 9) }, // tool hit wood
        };
        static GameObject _root;
        static readonly List<AudioSource> _pool = new();

        static AudioSource Source()
        {
            if (_root == null)
            {
                _root = new GameObject("Sfx");
                UnityEngine.Object.DontDestroyOnLoad(_root);
                // After the root is destroyed its sources are gone with it, so the pool is emptied
                // instead of holding dead entries.
                _pool.Clear();
            }
            // Only sources that are not playing get reused; while all are busy a new one is added,
            // so the pool grows to the peak number of overlapping sounds.
            foreach (var src in _pool)
                if (src != null && !src.isPlaying) return src;
            var go = new GameObject("SfxSource");
            go.transform.SetParent(_root.transform, false);
            var s = go.AddComponent<AudioSource>();
            s.playOnAwake = false;
            s.spatialBlend = 0f;
            _pool.Add(s);
            return s;
        }

        /// <summary>Global volume multiplier (0..1).</summary>
        public static float Volume = 1f;

        /// <summary>2D one-shot.</summary>
        public static void Play(string name, float volume = 1f, float pitch = 1f)
        {
            var clip = Clip(name);
            if (clip == null) return;
            var src = Source();
            // Pooled sources are shared by Play and PlayAt, so each call resets position and blend
            // left over from the last use.
            src.transform.position = Vector3.zero;
            src.spatialBlend = 0f;
            src.pitch = pitch;
            src.PlayOneShot(clip, volume * Volume);
        }

        /// <param name="pitch">Playback rate as a ratio (1.2 ≈ +3 semitones).</param>
        public static void PlayAt(string name, Vector3 position, float volume = 1f, float pitch = 1f)
        {
            var clip = Clip(name);
            if (clip == null) return;
            var src = Source();
            src.transform.position = position;
            src.spatialBlend = 1f;   // 3D: loud underfoot, falloff across the island
            src.minDistance = 3f; src.maxDistance = 60f;
            src.pitch = pitch;
            src.PlayOneShot(clip, volume * Volume);
        }

        /// <summary>Start/stop a looping source attached to the SFX root (e.g. reel hum while
        /// holding). Keep the source in a field and pass it by ref: it is created on first use,
        /// paused when off and resumed when on again.</summary>
        public static void Hold(ref AudioSource src, string name, bool on, float volume, float pitch = 1f)
        {
            if (!on) { if (src != null && src.isPlaying) src.Pause(); return; }
            if (src == null) { src = Loop(name, volume); if (src == null) return; }
            src.volume = volume * Volume;
            src.pitch = pitch;
            // UnPause resumes a paused loop where it stopped; Play is the fallback when there is
            // nothing to resume.
            if (!src.isPlaying) src.UnPause();
            if (!src.isPlaying) src.Play();
        }

        public static AudioSource Loop(string name, float volume = 0.6f)
        {
            var clip = Clip(name);
            if (clip == null) return null;
            var go = new GameObject("SfxLoop_" + name);
            // With no root yet, the loop object stays unparented and is not kept across scene
            // loads.
            if (_root != null) go.transform.SetParent(_root.transform, false);
            var src = go.AddComponent<AudioSource>();
            src.clip = clip; src.loop = true; src.volume = volume * Volume; src.spatialBlend = 0f;
            src.Play();
            return src;
        }
    }
}
