using System.Collections.Generic;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>Materials built at edit time by the FishOrDie menu and shipped in Resources/FOD.
    /// Runtime code must NEVER construct a shader: every exported build lost its whole terrain
    /// that way, because URP only INCLUDES a shader whose material the build can find.</summary>
    public static class Mats
    {
        public const string ResourceDir = "FOD";
        public const string TextureDir  = "FOD/Tex";

        static readonly Dictionary<string, Material> Cache = new Dictionary<string, Material>();
        static readonly Dictionary<string, Texture2D> TexCache = new Dictionary<string, Texture2D>();

        public static Material Get(string name)
        {
            // A cached entry that Unity has destroyed compares equal to null and is loaded again.
            if (Cache.TryGetValue(name, out var m) && m != null) return m;
            m = Resources.Load<Material>(ResourceDir + "/" + name);
            if (m == null)
            {
                // A missing material means the project was not built from this checkout.
                // Fall back to a SHADER LOOKUP rather than `new Shader(...)`: a runtime
                // shader constructed from source can never be included in a build.
                var sh = Shader.Find(name == "Line" ? "Universal Render Pipeline/Unlit" : "Universal Render Pipeline/Lit");
                if (sh == null) sh = Shader.Find("Standard");
                m = new Material(sh) { name = "fallback_" + name };
                Debug.LogWarning("[FOD] runtime material missing from Resources: " + name + " (run Fish or Die/Build/Everything)");
            }
            // The fallback is cached as well, so the warning is logged once per name rather than
            // every call.
            Cache[name] = m;
            return m;
        }

        public static Texture2D Texture(string name)
        {
            if (TexCache.TryGetValue(name, out var t) && t != null) return t;
            t = Resources.Load<Texture2D>(TextureDir + "/" + name);
            if (t == null)
            {
                Debug.LogWarning("[FOD] runtime texture missing from Resources: " + name + " (run Fish or Die/Build/Everything)");
                // Missing textures become Unity's shared white texture.
                t = Texture2D.whiteTexture;
            }
            TexCache[name] = t;
            return t;
        }

        public static Material Clone(string name, Color? baseColor = null)
        {
            // Returns a new instance the caller owns, so changing its color never touches the
            // shared cached material.
            var m = new Material(Get(name));
            if (baseColor.HasValue) m.SetColor("_BaseColor", baseColor.Value);
            return m;
        }
    }
}
