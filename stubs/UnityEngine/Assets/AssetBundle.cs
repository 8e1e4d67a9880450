// Stand-in for the Unity engine: AssetBundle; a bundle file is a zip whose entries are asset files
// in the forms Resources reads (.json -> populated Object, text file -> TextAsset, other -> blank
// instance; a GameObject/Component asset is the prefab registered under its name). As in Unity, a file
// cannot be loaded again until the bundle loaded from it is unloaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly string[] textExtensions = { ".txt", ".csv", ".json", ".xml", ".bytes" };
        static readonly HashSet<string> loadedFiles = new HashSet<string>();
        Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        string file;

        protected AssetBundle() { }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            if (loadedFiles.Contains(Path.GetFullPath(path)))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            try
            {
                var bundle = new AssetBundle { name = Path.GetFileName(path), file = Path.GetFullPath(path) };
                using (var archive = ZipFile.OpenRead(path))
                    foreach (var entry in archive.Entries)
                    {
                        if (entry.FullName.EndsWith("/"))
                            continue;
                        using (var stream = entry.Open())
                        using (var memory = new MemoryStream())
                        {
                            stream.CopyTo(memory);
                            bundle.entries[entry.FullName] = memory.ToArray();
                        }
                    }
                loadedFiles.Add(bundle.file);
                return bundle;
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to read data for the AssetBundle: " + path);
                return null;
            }
        }

        /// <summary>
        /// The bundle is loaded synchronously before this returns, so the request is already done
        /// with progress 1. In Unity the load runs in the background and isDone stays false until
        /// it finishes.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(LoadFromFile(path)); }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        // An asset is found by its entry path or its file name, with or without extension, in any case.
        public Object LoadAsset(string name, Type type)
        {
            string entryName = FindEntry(name);
            if (entryName == null)
                return null;
            string assetName = Path.GetFileNameWithoutExtension(entryName);
            string extension = Path.GetExtension(entryName).ToLowerInvariant();
            byte[] data = entries[entryName];
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
                return Resources.Load(Path.ChangeExtension(entryName, null), type) ?? Resources.Load(assetName, type);
            if ((type == typeof(TextAsset) || type == typeof(Object) && extension != ".json") && Array.IndexOf(textExtensions, extension) >= 0)
                return new TextAsset(data) { name = assetName };
            if (type.IsAbstract || type == typeof(Object))
                return null;
            // Each call builds a new instance. Unity instead returns the same object when an asset
            // of a still-loaded bundle is loaded again.
            var asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateRaw(type) : (Object)Activator.CreateInstance(type, true);
            asset.name = assetName;
            if (extension == ".json")
                JsonAssets.Populate(asset, JObject.Parse(Encoding.UTF8.GetString(data)));
            if (asset is ScriptableObject)
            {
                Engine.Send(asset, "Awake");
                Engine.Send(asset, "OnEnable");
            }
            return asset;
        }

        /// <summary>
        /// The argument is ignored and no loaded asset is destroyed. In Unity, passing true also
        /// destroys the objects loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { entries.Clear(); loadedFiles.Remove(file); }

        string FindEntry(string name)
        {
            foreach (var key in entries.Keys)
                if (string.Equals(key, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.ChangeExtension(key, null), name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileName(key), name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(key), name, StringComparison.OrdinalIgnoreCase))
                    return key;
            return null;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; }

        public AssetBundle assetBundle { get; }
        public override bool isDone { get { return true; } }
        public override float progress { get { return 1f; } }
    }
}
