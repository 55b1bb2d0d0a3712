// Stands in for the engine: prefs kept in a file, JSON over public fields, resources (blank materials only) and layers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Kept in memory and written to "prefs" under persistentDataPath by Save (and on quit).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return s_Values;
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    string[] p = line.Split('\t');
                    if (p.Length != 3) continue;
                    string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
                    s_Values[key] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                }
                return s_Values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void Save()
        {
            if (s_Values == null) return;
            var lines = new List<string>();
            foreach (var kv in s_Values)
            {
                string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string text = kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString();
                lines.Add(kind + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(text));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, lines);
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>Fills a new T's public fields from the JSON; unknown fields are skipped.</summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) throw new ArgumentException("JSON parse error: The document is empty.");
            // Public properties with setters are filled here as well, while Unity's JsonUtility
            // fills only fields; private fields marked SerializeField, which Unity fills, stay
            // untouched here.
            return JsonSerializer.Deserialize<T>(json, s_Options);
        }
    }

    /// <summary>Only materials load: a file at Resources/&lt;path&gt;.mat beside the player gives a blank material
    /// named after it; everything else is null. The engine's own primitive meshes are built in.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object =>
            typeof(T) == typeof(Material) && File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".mat"))
                ? (T)(Object)new Material(Shader.Find("Standard")) { name = Path.GetFileName(path) } : null;

        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            foreach (PrimitiveType p in Enum.GetValues(typeof(PrimitiveType)))
                if (path == p + ".fbx" && typeof(T) == typeof(Mesh)) return (T)(Object)Mesh.Primitive(p);
            return null;
        }
    }

    public class ScriptableObject : Object { }

    /// <summary>Layers as the project's settings name them (engine built-ins first, then the project's own).</summary>
    public struct LayerMask
    {
        static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Player", "Fish", "Lure", "Remote", "Interactable", "ViewModel", "Props",
        };

        public static int NameToLayer(string layerName) => Array.IndexOf(s_Names, layerName) is int i && i >= 0 && layerName != "" ? i : -1;

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
                if (NameToLayer(n) is int l && l >= 0) mask |= 1 << l;
            return mask;
        }
    }
}
