// Stand-in for Unity's legacy WWW: a GET over UnityWebRequest that coroutines can yield on.
using System;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest req;
        Texture2D tex;
        public WWW(string url) { req = UnityWebRequest.Get(url); req.SendWebRequest(); }
        public string url { get { return req.url; } }
        public bool isDone { get { return req.isDone; } }
        public override bool keepWaiting { get { return !req.isDone; } }
        public float progress { get { float p = req.downloadProgress; return p < 0 ? 0 : p; } }
        public string error { get { return req.error; } }
        public byte[] bytes { get { return req.downloadHandler.data ?? new byte[0]; } }
        public string text { get { return req.downloadHandler.text ?? ""; } }
        public Texture2D texture { get { if (tex == null) { tex = new Texture2D(2, 2); LoadImageIntoTexture(tex); } return tex; } }
        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }
        public AssetBundle assetBundle { get { return AssetBundle.LoadFromMemory(bytes); } }
        public void Dispose() { req.Dispose(); }
    }
}
