// Stand-in for UnityEngine.Resources: data files under the resources folder are TextAssets, a JSON file
// asked for as a ScriptableObject type is read into it, and objects that the player registers (prefabs,
// placeholders) are answered by path. Art that is asked for and missing is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
        private static readonly string[] DataExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml", ".html", ".yaml", ".asset" };

        /// <summary>The folder that holds the project's Resources (src/Resources).</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Makes an object loadable under a path, as an asset in a Resources folder would be.</summary>
        public static void Register(string path, Object asset) { _registered[path] = asset; }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            Object registered;
            if (_registered.TryGetValue(path, out registered) && registered && type.IsInstanceOfType(registered)) return registered;
            string key = type.FullName + ":" + path;
            Object cached;
            if (_loaded.TryGetValue(key, out cached) && cached) return cached;
            string file = FindFile(path);
            if (file == null) return null;
            Object asset = ReadAsset(file, type);
            if (asset != null) { asset.name = Path.GetFileNameWithoutExtension(file); _loaded[key] = asset; }
            return asset;
        }

        private static string FindFile(string path)
        {
            string basePath = Path.Combine(Root, path);
            if (File.Exists(basePath)) return basePath;
            return DataExtensions.Select(e => basePath + e).FirstOrDefault(File.Exists);
        }

        /// <summary>A JSON asset naming its script type ("$script") is that ScriptableObject, as Unity keeps an asset's type.</summary>
        private static Type ScriptType(string file)
        {
            if (!file.EndsWith(".json") && !file.EndsWith(".asset")) return null;
            string name;
            try { name = (string)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file))["$script"]; }
            catch (JsonException) { return null; }
            if (name == null) return null;
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
        }

        internal static Object ReadAsset(string file, Type type)
        {
            Type script = ScriptType(file);
            if (script != null && type.IsAssignableFrom(script)) return ScriptableObject.FromJson(File.ReadAllText(file), script);
            if (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type)) return new TextAsset(File.ReadAllBytes(file));
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return ScriptableObject.FromJson(File.ReadAllText(file), type);
            // Any other type, such as Texture2D or Sprite, gives null in this stub unless it was
            // registered, unlike Unity, which loads the imported asset of that type.
            return null;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text
        {
            get
            {
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return System.Text.Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Engine.CreateInstance(type);
            Engine.Call(so, "Awake");
            Engine.Call(so, "OnEnable");
            return so;
        }

        internal static ScriptableObject FromJson(string json, Type type)
        {
            var so = (ScriptableObject)Engine.CreateInstance(type);
            JsonConvert.PopulateObject(json, so, new JsonSerializerSettings { ContractResolver = UnityContractResolver.Instance });
            Engine.Call(so, "OnEnable");
            return so;
        }
    }
}
