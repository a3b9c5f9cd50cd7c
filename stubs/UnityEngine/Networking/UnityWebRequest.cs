// Stand-in for Unity's UnityWebRequest: real HTTP (one shared HttpClient) and file reads on a worker thread; handler callbacks and completion run on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        internal void Progress(float p) { SetProgress(p); }
        internal void Done() { Complete(); }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity exposes this as the public result property, and its enum also has
        /// DataProcessingError. Here it is private and has no such value, so callers can only read
        /// isNetworkError and isHttpError.
        /// </summary>
        enum Result { InProgress, Success, ConnectionError, ProtocolError }
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT";
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false, AutomaticDecompression = DecompressionMethods.None }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> responseHeaders;
        CancellationTokenSource cts;
        UnityWebRequestAsyncOperation op;
        volatile bool aborted;
        bool sent, disposed;
        long received, expected = -1;

        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }
        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var body = formData.data;
            var up = new UploadHandlerRaw(body.Length > 0 ? body : null) { contentType = formData.headers["Content-Type"] };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
        }
        public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData)); }

        /// <summary>
        /// Unity throws InvalidOperationException when url, method or a handler is set after
        /// SendWebRequest. These setters accept changes at any time, while Run reads url, method
        /// and uploadHandler on the worker thread.
        /// </summary>
        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        Result result;
        public bool isDone { get { return sent && result != Result.InProgress; } }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }
        public float downloadProgress
        {
            get
            {
                if (downloadHandler != null && downloadHandler.UsesScriptProgress) return downloadHandler.Progress();
                if (!sent) return -1;
                return isDone ? 1 : expected > 0 ? (float)received / expected : 0;
            }
        }

        /// <summary>
        /// This stub makes no checks. Unity's SetRequestHeader throws for a null or empty name and
        /// once the request has been sent.
        /// </summary>
        public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }
        public string GetRequestHeader(string name) { string v; return requestHeaders.TryGetValue(name, out v) ? v : null; }
        public string GetResponseHeader(string name) { string v; return responseHeaders != null && responseHeaders.TryGetValue(name, out v) ? v : null; }
        public Dictionary<string, string> GetResponseHeaders() { return responseHeaders; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be changed");
            sent = true;
            op = new UnityWebRequestAsyncOperation { webRequest = this };
            cts = new CancellationTokenSource();
            if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            var ct = cts.Token; var dh = downloadHandler;
            Task.Run(() => Run(dh, ct));
            return op;
        }

        public void Abort()
        {
            if (!sent || isDone) return;
            aborted = true; cts.Cancel();
            Finish(Result.ConnectionError, "Request aborted", null);
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Abort();
            if (downloadHandler != null) downloadHandler.Dispose();
            if (uploadHandler != null) uploadHandler.Dispose();
        }

        async Task Run(DownloadHandler dh, CancellationToken ct)
        {
            try
            {
                Uri u;
                if (!Uri.TryCreate(url, UriKind.Absolute, out u) || u.IsFile) { await RunFile(u != null && u.IsFile ? u.LocalPath : url, dh, ct); return; }
                using (var msg = new HttpRequestMessage(new HttpMethod(method), u))
                {
                    var body = uploadHandler != null ? uploadHandler.data : null;
                    if (body != null)
                    {
                        msg.Content = new ByteArrayContent(body);
                        if (uploadHandler.contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                    }
                    foreach (var h in requestHeaders)
                        if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null) { msg.Content.Headers.Remove(h.Key); msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                    using (var resp = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, ct))
                    {
                        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (var h in resp.Headers) headers[h.Key] = string.Join(", ", h.Value);
                        foreach (var h in resp.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                        int code = (int)resp.StatusCode;
                        string err = code >= 400 ? string.Format("HTTP/{0}.{1} {2} {3}", resp.Version.Major, resp.Version.Minor, code, resp.ReasonPhrase) : null;
                        using (var s = await resp.Content.ReadAsStreamAsync(ct))
                            await Pump(s, long.MaxValue, code, headers, resp.Content.Headers.ContentLength ?? -1, err, dh, ct);
                    }
                }
            }
            catch (Exception e)
            {
                string msg;
                var se = e as SocketException ?? e.InnerException as SocketException;
                if (e is OperationCanceledException && ct.IsCancellationRequested) msg = aborted ? "Request aborted" : "Request timeout";
                else if (se != null) msg = se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData || se.SocketErrorCode == SocketError.TryAgain ? "Cannot resolve destination host" : "Cannot connect to destination host";
                else msg = e is HttpRequestException && e.InnerException != null ? e.InnerException.Message : e.Message;
                EngineLoop.Post(() => Finish(Result.ConnectionError, msg, null));
            }
        }

        async Task RunFile(string path, DownloadHandler dh, CancellationToken ct)
        {
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(path))
            {
                EngineLoop.Post(() => { if (isDone) return; responseCode = 404; responseHeaders = headers; Finish(Result.ProtocolError, "HTTP/1.1 404 Not Found", dh); });
                return;
            }
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 65536, true))
            {
                long total = fs.Length, first = 0, last = total - 1; int code = 200;
                var range = GetRequestHeader("Range");
                if (!string.IsNullOrEmpty(range) && range.StartsWith("bytes=") && !range.Contains(","))
                {
                    var p = range.Substring(6).Split('-');
                    if (p[0].Length > 0) { first = long.Parse(p[0]); if (p[1].Length > 0) last = Math.Min(long.Parse(p[1]), total - 1); }
                    else if (p[1].Length > 0) first = Math.Max(0, total - long.Parse(p[1]));
                    if (first >= total || first > last)
                    {
                        headers["Content-Range"] = "bytes */" + total;
                        EngineLoop.Post(() => { if (isDone) return; responseCode = 416; responseHeaders = headers; Finish(Result.ProtocolError, "HTTP/1.1 416 Range Not Satisfiable", dh); });
                        return;
                    }
                    code = 206; headers["Content-Range"] = string.Format("bytes {0}-{1}/{2}", first, last, total);
                    fs.Seek(first, SeekOrigin.Begin);
                }
                long len = last - first + 1;
                headers["Content-Length"] = len.ToString(); headers["Accept-Ranges"] = "bytes";
                await Pump(fs, len, code, headers, len, null, dh, ct);
            }
        }

        async Task Pump(Stream s, long limit, int code, Dictionary<string, string> headers, long length, string err, DownloadHandler dh, CancellationToken ct)
        {
            EngineLoop.Post(() =>
            {
                if (isDone) return;
                responseCode = code; responseHeaders = headers; expected = length;
                if (length >= 0 && dh != null) dh.OnLength(length);
            });
            var buf = new byte[65536];
            while (limit > 0)
            {
                int n = await s.ReadAsync(buf, 0, (int)Math.Min(buf.Length, limit), ct);
                if (n <= 0) break;
                limit -= n;
                var chunk = new byte[n]; Buffer.BlockCopy(buf, 0, chunk, 0, n);
                EngineLoop.Post(() =>
                {
                    if (isDone) return;
                    received += chunk.Length;
                    if (dh != null && !dh.OnData(chunk, chunk.Length)) { aborted = true; cts.Cancel(); Finish(Result.ConnectionError, "Request aborted", null); return; }
                    if (expected > 0) op.Progress(Math.Min(1f, (float)received / expected));
                });
            }
            EngineLoop.Post(() => Finish(err != null ? Result.ProtocolError : Result.Success, err, dh));
        }

        void Finish(Result r, string err, DownloadHandler dh)
        {
            if (isDone) return;
            result = r; error = err;
            if (dh != null) dh.OnComplete();
            op.Done();
        }
    }
}
