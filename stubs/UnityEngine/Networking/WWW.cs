// Stand-in for Unity's legacy WWW: a GET over UnityWebRequest that coroutines can yield on; a local file is read at once.
using System;
using System.IO;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest req;
        readonly string localUrl, localError;
        readonly byte[] local;
        Texture2D tex;
        public WWW(string url)
        {
            Uri u;
            if (Uri.TryCreate(url, UriKind.Absolute, out u) && !u.IsFile) { req = UnityWebRequest.Get(url); req.SendWebRequest(); return; }
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7).Split('?')[0]).TrimStart('/') : url; // the query is not part of the file
            if (path != url) path = path.Length > 1 && path[1] == ':' ? path : "/" + path; // "file:////abs" is read as "/abs", as Unity does
            localUrl = url;
            if (File.Exists(path)) local = File.ReadAllBytes(path); else localError = "HTTP/1.1 404 Not Found";
        }
        public string url { get { return req != null ? req.url : localUrl; } }
        public bool isDone { get { return req == null || req.isDone; } }
        public override bool keepWaiting { get { return !isDone; } }
        public float progress { get { if (req == null) return 1; float p = req.downloadProgress; return p < 0 ? 0 : p; } }
        public string error { get { return req != null ? req.error : localError; } }
        public byte[] bytes { get { return (req != null ? req.downloadHandler.data : local) ?? new byte[0]; } }
        public string text { get { return req != null ? req.downloadHandler.text ?? "" : local != null ? System.Text.Encoding.UTF8.GetString(local) : ""; } }
        /// <summary>
        /// The texture is built once and cached here; Unity's WWW allocates a new Texture2D on
        /// every read.
        /// </summary>
        public Texture2D texture { get { if (tex == null) { tex = new Texture2D(2, 2); LoadImageIntoTexture(tex); } return tex; } }
        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }
        public AssetBundle assetBundle { get { return AssetBundle.LoadFromMemory(bytes); } }
        public void Dispose() { if (req != null) req.Dispose(); }
    }
}
