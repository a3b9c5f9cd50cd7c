// Stand-in for Unity's Resources and TextAsset: prefabs registered by the host (kept as unwoken templates) or files under Assets/Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes; }
        public string text => Encoding.UTF8.GetString(m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? m_bytes.Skip(3).ToArray() : m_bytes);
        public byte[] bytes => m_bytes;
        public override string ToString() => text;
        internal static readonly string[] Extensions = { ".txt", ".bytes", ".json", ".xml", ".csv", ".lua", ".html", ".htm", ".yaml", ".fnt" };
        internal static string AssetName(string file) { var n = Path.GetFileName(file); int i = n.LastIndexOf('.'); return i > 0 ? n.Substring(0, i) : n; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Func<Object>> s_factories = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        public static void Register(string path, Func<Object> factory) { s_factories[path] = factory; s_cache.Remove(path); }
        internal static void Reset() => s_cache.Clear();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            var o = LoadRaw(path, systemTypeInstance);
            if (o == null) return null;
            if (systemTypeInstance.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return null;
        }
        static Object LoadRaw(string path, Type type)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/');
            if (s_cache.TryGetValue(path, out var c) && c) return c;
            Object o = null;
            if (s_factories.TryGetValue(path, out var f))
            {
                GameObject.s_templateDepth++;
                try { o = f(); } catch (Exception ex) { Debug.LogException(ex); }
                finally { GameObject.s_templateDepth--; }
                if (o != null && string.IsNullOrEmpty(o.name)) o.name = Path.GetFileName(path);
            }
            else if (type.IsAssignableFrom(typeof(TextAsset)) || type == typeof(Object))
            {
                var dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
                var n = Path.GetFileName(path);
                if (Directory.Exists(dir))
                {
                    var file = Directory.GetFiles(dir).FirstOrDefault(p => TextAsset.AssetName(p) == n && TextAsset.Extensions.Contains(Path.GetExtension(p).ToLowerInvariant()));
                    if (file != null) o = new TextAsset(n, File.ReadAllBytes(file));
                }
            }
            if (o != null) s_cache[path] = o;
            return o;
        }
        /// <summary>
        /// Unloads nothing and leaves the load cache as it is, so earlier loads keep being
        /// returned; the operation only completes when EngineLoop runs the posted step, whereas
        /// Unity frees assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            EngineLoop.Post(op.Complete);
            return op;
        }
    }
}
