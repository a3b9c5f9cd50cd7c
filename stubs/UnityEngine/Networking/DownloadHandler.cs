// Stand-in for Unity's download/upload handlers: buffers and script callbacks fed by UnityWebRequest on the main thread.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public byte[] data { get { return GetData(); } }
        public string text { get { return GetText(); } }
        protected virtual byte[] GetData() { return null; }
        /// <summary>
        /// This stub always decodes as UTF-8. Unity takes the charset from the Content-Type
        /// response header.
        /// </summary>
        protected virtual string GetText() { var d = GetData(); return d != null ? Encoding.UTF8.GetString(d) : null; }
        protected virtual bool ReceiveData(byte[] data, int dataLength) { return true; }
        protected virtual void ReceiveContentLength(int contentLength) { }
        protected virtual void CompleteContent() { }
        protected virtual float GetProgress() { return 0.5f; }
        public void Dispose() { }
        internal virtual bool UsesScriptProgress { get { return false; } }
        internal bool OnData(byte[] d, int n) { return ReceiveData(d, n); }
        internal void OnLength(long n) { ReceiveContentLength((int)n); }
        internal void OnComplete() { CompleteContent(); }
        internal float Progress() { return GetProgress(); }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream buf = new MemoryStream();
        protected override bool ReceiveData(byte[] data, int dataLength) { buf.Write(data, 0, dataLength); return true; }
        protected override byte[] GetData() { return buf.ToArray(); }
    }

    public abstract class DownloadHandlerScript : DownloadHandler
    {
        protected DownloadHandlerScript() { }
        internal override bool UsesScriptProgress { get { return true; } }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
