using System.Collections.Generic;
using FishOrDie.Rules;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// The world's shared art: terrain layers and materials, the sea material, and the pier and
    /// prop templates. Templates are built once and kept under an inactive root, so only their
    /// copies are ever seen.
    /// </summary>
    public static class WorldAssets
    {
        static GameObject _root;
        static readonly Dictionary<Biome, TerrainLayer[]> _layers = new Dictionary<Biome, TerrainLayer[]>();
        static readonly Dictionary<int, GameObject> _piers = new Dictionary<int, GameObject>();
        static readonly Dictionary<float, PropSet> _props = new Dictionary<float, PropSet>();

        public static Material TerrainLit => Mats.Get("TerrainLit");
        public static Material Water => Mats.Get("Water");

        public static void SetLayerRecursive(GameObject go, int layer)
        {
            go.layer = layer;
            foreach (Transform child in go.transform) SetLayerRecursive(child.gameObject, layer);
        }

        /// <summary>The four splat layers in IslandShape.Splat's order (sand, grass, rock, wet sand), graded per biome.</summary>
        public static TerrainLayer[] Layers(Biome biome)
        {
            if (_layers.TryGetValue(biome, out var have)) return have;
            var art = IslandArt.For(biome);
            var layers = new[] { Layer("Sand", art.Sand), Layer("Grass", art.Grass), Layer("Rock", art.Rock), Layer("WetSand", art.Sand) };
            _layers[biome] = layers;
            return layers;
        }

        static TerrainLayer Layer(string texture, Color grade)
            => new TerrainLayer { name = texture, diffuseTexture = Mats.Texture(texture), diffuseRemapMax = grade };

        /// <summary>A pier of <paramref name="straights"/> straights: the models, or the primitive jetty when they're missing.</summary>
        public static GameObject PierTemplate(int straights)
        {
            if (_piers.TryGetValue(straights, out var have) && have != null) return have;
            var pier = IslandArt.BuildPier(straights) ?? PropArchetypes.Pier(Mats.Get("Wood"), straights - 1);
            pier.transform.SetParent(Root().transform, false);
            _piers[straights] = pier;
            return pier;
        }

        /// <summary>The primitive prop set, its foliage tinted from spring (0) to autumn (1) by <paramref name="leafHue"/>.</summary>
        public static PropSet Props(float leafHue)
        {
            if (_props.TryGetValue(leafHue, out var have) && have.Pine != null) return have;
            var set = new PropSet
            {
                Leaves = Mats.Clone("Leaves", Color.Lerp(new Color(0.30f, 0.62f, 0.22f), new Color(0.62f, 0.55f, 0.20f), leafHue)),
                Fronds = Mats.Clone("Leaves", Color.Lerp(new Color(0.36f, 0.66f, 0.26f), new Color(0.58f, 0.60f, 0.24f), leafHue)),
            };
            var bark = Mats.Get("Wood");
            set.Pine = PropArchetypes.Pine(bark, set.Leaves);
            set.Palm = PropArchetypes.Palm(bark, set.Fronds);
            set.Bush = PropArchetypes.Bush(set.Leaves);
            set.Rock = PropArchetypes.Rock(Mats.Get("Rock"));
            foreach (var go in new[] { set.Pine, set.Palm, set.Bush, set.Rock }) go.transform.SetParent(Root().transform, false);
            _props[leafHue] = set;
            return set;
        }

        static GameObject Root()
        {
            if (_root != null) return _root;
            _root = new GameObject("WorldAssets");
            _root.SetActive(false);
            Object.DontDestroyOnLoad(_root);
            return _root;
        }
    }
}
