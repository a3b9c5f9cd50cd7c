// Stand-in for Unity's AssetBundle: a zip archive of files; text files are TextAssets, .unity files are scene paths, .prefab files name registered prefabs (else blank placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset => allAssets.FirstOrDefault();
        public Object[] allAssets { get; internal set; } = new Object[0];
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, TextAsset> m_loaded = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);
        AssetBundle() { }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var b = FromZip(binary);
            if (b == null) Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
            return b;
        }
        static AssetBundle FromZip(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return null;
            try
            {
                var b = new AssetBundle { name = "Memory" };
                using (var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
                    foreach (var e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        using var s = e.Open(); var ms = new MemoryStream(); s.CopyTo(ms);
                        b.m_files[e.FullName.Replace('\\', '/')] = ms.ToArray();
                    }
                return b.Opened();
            }
            catch (InvalidDataException) { return null; }
        }
        AssetBundle Opened() { foreach (var s in GetAllScenePaths()) SceneManagement.SceneManager.s_bundleScenes[Path.GetFileNameWithoutExtension(s)] = System.Text.Encoding.UTF8.GetString(m_files[s]).TrimStart('\uFEFF'); return this; }

        static bool IsScene(string k) => k.EndsWith(".unity", StringComparison.OrdinalIgnoreCase);
        static bool IsText(string k) => TextAsset.Extensions.Contains(Path.GetExtension(k).ToLowerInvariant());
        public string[] GetAllScenePaths() => m_files.Keys.Where(IsScene).ToArray();

        TextAsset Asset(string key)
        {
            if (!m_loaded.TryGetValue(key, out var t)) m_loaded[key] = t = new TextAsset(TextAsset.AssetName(key), m_files[key]);
            return t;
        }

        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();
        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
        /// <summary>
        /// Only TextAsset and GameObject entries are returned, text files first and then prefabs,
        /// each group sorted by path; any other requested type, such as Texture2D, gives an empty
        /// array, whereas Unity returns every asset of that type the bundle holds.
        /// </summary>
        public Object[] LoadAllAssets(Type type) => (type.IsAssignableFrom(typeof(TextAsset)) ? m_files.Keys.Where(IsText).OrderBy(k => k).Select(k => (Object)Asset(k)) : new Object[0])
            .Concat(type.IsAssignableFrom(typeof(GameObject)) ? m_files.Keys.Where(IsPrefab).OrderBy(k => k).Select(k => (Object)Prefab(Path.GetFileNameWithoutExtension(k))) : new Object[0]).ToArray();
        // A ".prefab" entry stands for the prefab of that name that the host registered (Resources.Register); with none, a blank placeholder of that name.
        static bool IsPrefab(string k) => k.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase);
        static GameObject Prefab(string name)
        {
            var registered = Resources.Load<GameObject>(name);
            if (registered != null) return registered;
            GameObject.s_templateDepth++;
            try { return new GameObject(name); } finally { GameObject.s_templateDepth--; }
        }
        /// <summary>
        /// The assets are built synchronously here and only the completion is posted to the next
        /// EngineLoop.RunFrame, so allAssets is filled before isDone turns true.
        /// </summary>
        public AssetBundleRequest LoadAllAssetsAsync(Type type) { var r = new AssetBundleRequest { allAssets = LoadAllAssets(type) }; EngineLoop.Post(r.Complete); return r; }
        public AssetBundleRequest LoadAllAssetsAsync() => LoadAllAssetsAsync(typeof(Object));

        public void Unload(bool unloadAllLoadedObjects)
        {
            foreach (var s in GetAllScenePaths()) SceneManagement.SceneManager.s_bundleScenes.Remove(Path.GetFileNameWithoutExtension(s));
            if (unloadAllLoadedObjects) foreach (var t in m_loaded.Values) t.m_destroyed = true;
            m_files.Clear(); m_loaded.Clear();
            m_destroyed = true;
        }
    }
}
