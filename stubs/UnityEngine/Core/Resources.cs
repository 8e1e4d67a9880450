// Stand-in for the Unity engine: Resources (files under the build's Resources folder and host-registered prefabs), TextAsset, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".csv", ".json", ".xml", ".bytes" };
        internal static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        static string Root { get { return EngineHost.ResourcesRoot ?? Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            path = path.Replace('\\', '/').Trim('/');
            bool sceneObjectType = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if ((sceneObjectType || type == typeof(Object)) && prefabBuilders.TryGetValue(path, out var build))
            {
                if (!cache.TryGetValue("prefab|" + path, out var prefab) || prefab == null) cache["prefab|" + path] = prefab = BuildPrefab(prefabBuilders.Keys.First(key => string.Equals(key, path, StringComparison.OrdinalIgnoreCase)), build);
                return typeof(Component).IsAssignableFrom(type) ? ((GameObject)prefab).GetComponent(type) : prefab;
            }
            // GameObjects and components come only from builders registered with RegisterPrefab,
            // and for them no file is read, so an unregistered path gives null, unlike Unity,
            // which loads prefab assets from Resources folders.
            if (sceneObjectType) return null;
            var files = FindFiles(path);
            var textFile = files.FirstOrDefault(file => textExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()));
            var jsonFile = files.FirstOrDefault(file => Path.GetExtension(file).ToLowerInvariant() == ".json");
            if (files.Count == 0) return null;
            Type concrete = textFile != null && type.IsAssignableFrom(typeof(TextAsset)) && (type == typeof(TextAsset) || type == typeof(Object) || jsonFile == null)
                ? typeof(TextAsset) : Concrete(type);
            if (concrete == null) return null;
            string key = concrete.FullName + "|" + path;
            if (cache.TryGetValue(key, out var loaded) && loaded != null) return loaded;
            Object asset;
            if (concrete == typeof(TextAsset)) asset = new TextAsset(File.ReadAllBytes(textFile));
            else asset = typeof(ScriptableObject).IsAssignableFrom(concrete) ? ScriptableObject.CreateRaw(concrete) : (Object)Activator.CreateInstance(concrete, true);
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            cache[key] = asset;
            // A non-text asset gets its fields from a .json file of the same name through
            // JsonAssets, unlike Unity, which loads assets serialized by the Editor.
            if (jsonFile != null && concrete != typeof(TextAsset)) JsonAssets.Populate(asset, JObject.Parse(File.ReadAllText(jsonFile)));
            if (asset is ScriptableObject) Cloner.FillNulls(asset);
            if (asset is ScriptableObject) { Engine.Send(asset, "Awake"); Engine.Send(asset, "OnEnable"); }
            return asset;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>
        /// This loads at once and hands back a finished request, unlike Unity, where loading runs
        /// in the background and asset is null until isDone.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest(Load(path, type)); }

        static GameObject BuildPrefab(string path, Func<GameObject> build)
        {
            Engine.assetDepth++;
            try
            {
                var prefab = build();
                prefab.name = path.Substring(path.LastIndexOf('/') + 1);
                return prefab;
            }
            finally { Engine.assetDepth--; }
        }

        /// <summary>For an abstract type asked for, the concrete one named like it (Texture -> Texture2D).</summary>
        static Type Concrete(Type type)
        {
            if (!type.IsAbstract) return type;
            return type.Assembly.GetTypes().Where(t => type.IsAssignableFrom(t) && !t.IsAbstract)
                .OrderBy(t => t.Name.StartsWith(type.Name) ? 0 : 1).ThenBy(t => t.Name.Length).ThenBy(t => t.Name, StringComparer.Ordinal).FirstOrDefault();
        }

        /// <summary>Files named like the last path segment (any extension); paths are case-insensitive as in Unity.</summary>
        static List<string> FindFiles(string path)
        {
            var parts = path.Split('/');
            var directory = Root;
            for (int i = 0; i < parts.Length - 1 && directory != null; i++)
                directory = Directory.Exists(directory) ? Directory.GetDirectories(directory).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) : null;
            if (directory == null || !Directory.Exists(directory)) return new List<string>();
            return Directory.GetFiles(directory).Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal).ToList();
        }

        internal static void RegisterPrefab(string path, Func<GameObject> build)
        {
            path = path.Replace('\\', '/').Trim('/');
            prefabBuilders.Remove(path);
            prefabBuilders[path] = build;
            cache.Remove("prefab|" + path);
        }

        internal static void Reset()
        {
            cache.Clear();
            prefabBuilders.Clear();
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        readonly Object loaded;
        internal ResourceRequest(Object asset) { loaded = asset; }
        public Object asset { get { return loaded; } }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = CreateRaw(type);
            Engine.Send(instance, "Awake");
            Engine.Send(instance, "OnEnable");
            return instance;
        }

        internal static ScriptableObject CreateRaw(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    /// <summary>Fills an asset's serialized fields from JSON; an Object-typed field holds a Resources path.</summary>
    internal static class JsonAssets
    {
        internal static void Populate(object target, JObject json)
        {
            foreach (var property in json.Properties())
            {
                var field = FindField(target.GetType(), property.Name);
                if (field == null) Debug.LogWarning("JSON asset key '" + property.Name + "' is not a field of " + target.GetType().Name);
                else field.SetValue(target, Convert(property.Value, field.FieldType));
            }
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.Name == name || field.GetCustomAttributes<Serialization.FormerlySerializedAsAttribute>().Any(a => a.oldName == name)) return field;
            return null;
        }

        static object Convert(JToken token, Type type)
        {
            if (token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) return token.Type == JTokenType.String ? Resources.Load((string)token, type) : null;
            if (type.IsEnum) return token.Type == JTokenType.String ? Enum.Parse(type, (string)token, true) : Enum.ToObject(type, token.Value<long>());
            if (type.IsArray && token is JArray items)
            {
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(Convert(items[i], type.GetElementType()), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && token is JArray listItems)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in listItems) list.Add(Convert(item, type.GetGenericArguments()[0]));
                return list;
            }
            if (token is JObject fields && !typeof(IDictionary).IsAssignableFrom(type))
            {
                var instance = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                    ? (type.IsValueType ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type)) : Activator.CreateInstance(type, true);
                Populate(instance, fields);
                return instance;
            }
            return token.ToObject(type);
        }
    }
}
