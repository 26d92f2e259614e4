// Stand-in for UnityEngine.AssetBundle, in its plainest form. A bundle is either a folder (each file is
// an asset named after the file, without its extension) or a JSON manifest, as a file or as bytes:
//   { "name": "bundle name",
//     "assets": { "AssetName": { "type": "TypeName", "json": { ... } },   // a ScriptableObject's fields
//                 "Other":     { "text": "..." },                          // a TextAsset
//                 "File":      { "file": "relative/path.json", "type": "TypeName" },
//                 "Prefab":    { "resource": "Resources/path" } } }       // an object registered with Resources
//                 "AssetBundleManifest": { "type": "AssetBundleManifest", "json": { "bundle": "hash" } }
// A "file" is relative to the manifest's folder (to streamingAssetsPath for a bundle read from bytes).
// An asset asked for without a type is read as its "type", else as a TextAsset. A bundle with the same
// name as one already loaded fails to load, as in Unity. Async loads complete on a following frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private class Entry { public string type, text, file, resource; public JToken json; }

        private static readonly List<AssetBundle> _loadedBundles = new List<AssetBundle>();
        private readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Object> _objects = new Dictionary<string, Object>();
        private string _folder;

        private AssetBundle() { }

        public static AssetBundle LoadFromMemory(byte[] binary) { return LoadFromMemory(binary, 0); }
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc) { return Parse(binary, Application.streamingAssetsPath, "Memory"); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return AssetBundleCreateRequest.Start(() => LoadFromMemory(binary)); }

        private static AssetBundle Parse(byte[] data, string folder, string fallbackName)
        {
            JObject manifest;
            try { manifest = JObject.Parse(Encoding.UTF8.GetString(data ?? new byte[0]).TrimStart('\uFEFF')); }
            catch (Exception) { manifest = null; }
            if (manifest == null || !(manifest["assets"] is JObject assets))
            {
                Debug.LogError("Failed to decompress data for the AssetBundle '" + fallbackName + "'.");
                return null;
            }
            var bundle = new AssetBundle { name = (string)manifest["name"] ?? fallbackName, _folder = folder };
            foreach (JProperty p in assets.Properties())
            {
                JObject e = p.Value as JObject;
                bundle._entries[p.Name] = e == null
                    ? new Entry { text = p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString() }
                    : new Entry { type = (string)e["type"], text = (string)e["text"], file = (string)e["file"], resource = (string)e["resource"], json = e["json"] };
            }
            return Register(bundle);
        }

        private static AssetBundle Register(AssetBundle bundle)
        {
            if (_loadedBundles.Any(b => b.name == bundle.name))
            {
                Debug.LogError("The AssetBundle '" + bundle.name + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            _loadedBundles.Add(bundle);
            return bundle;
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type)
        {
            if (destroyed) { Debug.LogError("AssetBundle has been unloaded."); return null; }
            Entry e;
            if (!_entries.TryGetValue(name, out e)) return null;
            string key = name + ":" + type.FullName;
            Object cached;
            if (_objects.TryGetValue(key, out cached) && cached) return cached;
            Object asset = Read(e, type);
            if (asset == null) return null;
            if (e.resource == null) asset.name = name;
            _objects[key] = asset;
            return asset;
        }

        /// <summary>Unloads the bundle; with true, the objects loaded from it are destroyed as well.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object o in _objects.Values) if (o && !(o is GameObject) && !(o is Component)) DestroyImmediate(o);
            _objects.Clear();
            _loadedBundles.Remove(this);
            OnDestroyNow();
        }

        private Object Read(Entry e, Type type)
        {
            if (e.resource != null) return Resources.Load(e.resource, type);
            Type t = e.type != null ? FindType(e.type) : (type == typeof(Object) ? typeof(TextAsset) : type);
            if (t == null) { Debug.LogError("AssetBundle: unknown asset type " + e.type); return null; }
            if (!type.IsAssignableFrom(t)) return null;
            byte[] data = e.file != null ? File.ReadAllBytes(Path.Combine(_folder, e.file))
                : Encoding.UTF8.GetBytes(e.json != null ? e.json.ToString() : e.text ?? "");
            if (typeof(TextAsset).IsAssignableFrom(t)) return new TextAsset(data);
            if (t == typeof(AssetBundleManifest)) return AssetBundleManifest.FromJson(Encoding.UTF8.GetString(data));
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return ScriptableObject.FromJson(Encoding.UTF8.GetString(data).TrimStart('\uFEFF'), t);
            Debug.LogError("AssetBundle: an asset of type " + t.Name + " is not held as data; list it as a \"resource\"");
            return null;
        }

        private static Type FindType(string typeName)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(typeName);
                if (t != null) return t;
            }
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException x) { return x.Types.Where(y => y != null).ToArray(); } })
                .FirstOrDefault(t => t.Name == typeName && typeof(Object).IsAssignableFrom(t));
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        private AssetBundleCreateRequest(Action work) : base(work) { }
        public AssetBundle assetBundle { get; private set; }

        internal static AssetBundleCreateRequest Start(Func<AssetBundle> load)
        {
            AssetBundleCreateRequest r = null;
            r = new AssetBundleCreateRequest(() => r.assetBundle = load());
            return r;
        }
    }
}
