// Stand-in for Unity's Shader and Material: a named shader and a material that keeps its properties and keywords in dictionaries.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        /// <summary>
        /// Any non-empty name yields a shader, created and cached on its first request, whereas
        /// Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Shaders)
            {
                if (!s_Shaders.TryGetValue(name, out var s)) s_Shaders[name] = s = new Shader { name = name };
                return s;
            }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();
        int m_RenderQueue = -1;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader; m_RenderQueue = source.m_RenderQueue;
            foreach (var p in source.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (var p in source.m_Colors) m_Colors[p.Key] = p.Value;
            foreach (var p in source.m_Textures) m_Textures[p.Key] = p.Value;
            foreach (var p in source.m_Offsets) m_Offsets[p.Key] = p.Value;
            foreach (var p in source.m_Scales) m_Scales[p.Key] = p.Value;
            m_Keywords.UnionWith(source.m_Keywords);
        }

        public Shader shader { get; set; }
        /// <summary>
        /// Falls back to 2000 while no queue has been set; Unity then reports the shader's own
        /// queue.
        /// </summary>
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : 2000; set => m_RenderQueue = value; }

        /// <summary>
        /// True only for names set through SetFloat, SetInt, SetColor or SetTexture, whereas Unity
        /// asks the shader.
        /// </summary>
        public bool HasProperty(string n) => m_Floats.ContainsKey(n) || m_Colors.ContainsKey(n) || m_Textures.ContainsKey(n);
        public void SetFloat(string n, float v) => m_Floats[n] = v;
        public float GetFloat(string n) => m_Floats.TryGetValue(n, out var v) ? v : 0f;
        public void SetInt(string n, int v) => m_Floats[n] = v;
        public void SetColor(string n, Color v) => m_Colors[n] = v;
        public Color GetColor(string n) => m_Colors.TryGetValue(n, out var v) ? v : default;
        public void SetTexture(string n, Texture t) => m_Textures[n] = t;
        public Texture GetTexture(string n) => m_Textures.TryGetValue(n, out var t) ? t : null;
        public void SetTextureOffset(string n, Vector2 v) => m_Offsets[n] = v;
        public Vector2 GetTextureOffset(string n) => m_Offsets.TryGetValue(n, out var v) ? v : Vector2.zero;
        public void SetTextureScale(string n, Vector2 v) => m_Scales[n] = v;
        public Vector2 GetTextureScale(string n) => m_Scales.TryGetValue(n, out var v) ? v : Vector2.one;
        public void EnableKeyword(string k) => m_Keywords.Add(k);
        public void DisableKeyword(string k) => m_Keywords.Remove(k);
    }
}
