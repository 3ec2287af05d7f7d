// Stand-in for UnityEngine.ScriptableObject and Resources: assets are read from the JSON files under the
// Resources/ folder (one asset a file, its type named by "$type", references to other assets by their
// Resources path, art by a name that becomes a blank placeholder); GameObject prefabs are those the host
// registered under a Resources path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.FillNulls(asset);
            asset.Awaken();
            return asset;
        }

        // Unity's messages to a ScriptableObject once its fields are in: Awake, then OnEnable.
        internal void Awaken()
        {
            foreach (string message in new[] { "Awake", "OnEnable" })
                for (Type t = GetType(); t != typeof(ScriptableObject); t = t.BaseType)
                    if (t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) is MethodInfo m)
                    {
                        m.Invoke(this, null);
                        break;
                    }
        }
    }

    public static class Resources
    {
        internal static string _folder;
        static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(Type, string), Object> _placeholders = new Dictionary<(Type, string), Object>();
        internal static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, Type> _types;

        internal static void Reset()
        {
            _assets.Clear(); _placeholders.Clear(); _prefabs.Clear();
        }
        static string Normalize(string path) => path.Replace('\\', '/').Trim('/');

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            path = Normalize(path);
            if (_prefabs.TryGetValue(path, out GameObject prefab))
                return type == typeof(GameObject) || type == typeof(Object) ? prefab : typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
            Object asset = LoadAsset(path);
            return type.IsInstanceOfType(asset) ? asset : null;
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = Normalize(path);
            var found = new List<T>();
            foreach (var pair in _prefabs.OrderBy(p => p.Key, StringComparer.Ordinal))
                if (InFolder(pair.Key, path) && Load(pair.Key, typeof(T)) is T t) found.Add(t);
            string dir = Path.Combine(_folder, path);
            if (Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    if (LoadAsset(Normalize(Path.GetRelativePath(_folder, file)[..^5])) is T asset) found.Add(asset);
            return found.ToArray();
        }
        static bool InFolder(string assetPath, string folder) => folder.Length == 0 || assetPath.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase);

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var all = new List<Object>();
            all.AddRange(_assets.Values.Where(type.IsInstanceOfType));
            all.AddRange(_placeholders.Values.Where(type.IsInstanceOfType));
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (type.IsInstanceOfType(go)) all.Add(go);
                all.AddRange(go._components.Where(type.IsInstanceOfType));
            }
            return all.Distinct().ToArray();
        }
        /// <summary>
        /// Completes at once and unloads nothing in this stub; Unity frees the assets that are no
        /// longer referenced, and the operation finishes later.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        static Object LoadAsset(string path)
        {
            if (_assets.TryGetValue(path, out Object cached)) return cached;
            string file = Path.Combine(_folder, path + ".json");
            if (!File.Exists(file)) return null;
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
            string typeName = doc.RootElement.GetProperty("$type").GetString();
            Type type = FindType(typeName) ?? throw new InvalidDataException($"{file}: unknown type {typeName}");
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileName(path);
            _assets[path] = asset;
            Serializer.Read(asset, doc.RootElement, Resolve);
            Serializer.FillNulls(asset);
            asset.Awaken();
            return asset;
        }
        static Object Resolve(JsonElement value, Type type)
        {
            string name = value.GetString();
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                return Load(name, type);
            if (!_placeholders.TryGetValue((type, name), out Object art))
            {
                art = (Object)Activator.CreateInstance(type, true);
                art.name = name;
                _placeholders[(type, name)] = art;
            }
            return art;
        }
        static Type FindType(string name)
        {
            if (_types is null)
            {
                _types = new Dictionary<string, Type>();
                foreach (var assembly in EngineHost.GameAssemblies())
                    foreach (Type t in assembly.GetTypes())
                        if (typeof(ScriptableObject).IsAssignableFrom(t)) _types[t.FullName] = t;
            }
            return _types.TryGetValue(name, out Type type) ? type : null;
        }
    }
}
