// Stand-in for Unity's Resources (the output's Resources/ folder), TextAsset and AssetBundle (a bundle
// file lists its asset names, one a line).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public class TextAsset : Object {
        public byte[] bytes { get; internal set; }
    }

    public static class Resources {
        /// <summary>Finds the file whose name without its last extension is the path, e.g. "Lua/Main.lua" is
        /// Resources/Lua/Main.lua.bytes, and gives it as an asset of the asked type.</summary>
        public static Object Load(string path, Type type) {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full));
            if (file == null) return null;
            if (type.IsAssignableFrom(typeof(TextAsset))) {
                return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
            }
            return Object.CreateAsset(type, Path.GetFileName(path));
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static void UnloadUnusedAssets() { }
    }

    public class AssetBundle : Object {
        static readonly List<AssetBundle> _loaded = new List<AssetBundle>();
        readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        string[] _names;

        public static AssetBundle LoadFromFile(string path) {
            if (!File.Exists(path)) return null;
            AssetBundle bundle = new AssetBundle { name = Path.GetFileName(path), _names = File.ReadAllLines(path) };
            _loaded.Add(bundle);
            return bundle;
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { return _loaded.ToArray(); }

        public Object LoadAsset(string name, Type type) {
            if (!_names.Contains(name)) return null;
            if (!_assets.TryGetValue(name, out Object asset) || !type.IsInstanceOfType(asset)) {
                asset = _assets[name] = CreateAsset(type, name);
            }
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects) {
            _loaded.Remove(this);
            if (unloadAllLoadedObjects) foreach (Object asset in _assets.Values) asset.destroyed = true;
        }
    }
}
