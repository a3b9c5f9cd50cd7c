// Stand-in of the app's servers on 127.0.0.1: a CDN serving a folder (with HTTP Range; requests logged), the app API's
// two list calls answered from <root>/api/apps.json, and the three WeChat OAuth calls (a sign-in stand-in:
// codes good once, refresh tokens that expire 30 days after their issue).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Server
{
    public class StubServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public string Root { get; }
        public int Port { get; }
        // Each file request as "<path> <Range header>", in arrival order (tests check resumed ranges).
        public readonly System.Collections.Concurrent.ConcurrentQueue<string> Requests = new System.Collections.Concurrent.ConcurrentQueue<string>();
        // A refresh token lives 30 days from its issue; a code is good once.
        const long RefreshTokenLife = 30 * 24 * 3600;
        readonly System.Collections.Concurrent.ConcurrentDictionary<string, byte> usedCodes = new System.Collections.Concurrent.ConcurrentDictionary<string, byte>();

        public StubServer(string root, int port)
        {
            Root = Path.GetFullPath(root);
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "StubServer" }.Start();
        }

        public void Stop() { if (listener.IsListening) listener.Stop(); }
        public void Dispose() { Stop(); listener.Close(); }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            try
            {
                string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/');
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                if (path == "api/weixin/allUserApp" || path == "api/weixin/free") Json(res, AppList(path, body));
                else if (path.StartsWith("sns/")) Json(res, WeChat(path, ctx.Request.QueryString));
                else ServeFile(ctx, Path.GetFullPath(Path.Combine(Root, path)));
            }
            catch (Exception e)
            {
                // The listener may already be closed (server stopped mid-request): then there is no one to answer.
                try { res.StatusCode = 500; Write(res, Encoding.UTF8.GetBytes(e.Message)); } catch { }
            }
            finally { try { res.Close(); } catch { } }
        }

        // The two list calls: a WeChat user's paid apps (by mid and union_id) and the free apps (by mid).
        JObject AppList(string path, string body)
        {
            var req = string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body);
            string file = Path.Combine(Root, "api", "apps.json");
            var data = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
            string mid = (string)req["mid"] ?? "";
            JArray list;
            if (path.EndsWith("free")) list = data["free"]?[mid] as JArray ?? new JArray();
            else
            {
                string union = (string)req["union_id"] ?? "";
                list = new JArray((data["users"]?[union] as JArray ?? new JArray()).Where(a => (string)a["mid"] == mid));
            }
            return new JObject { ["code"] = 0, ["data"] = list };
        }

        // WeChat OAuth: access_token by code (good once), refresh_token, userinfo. Answers are made from what is sent.
        // A refresh token carries its issue time; a refresh answers with the same one and does not renew it.
        JObject WeChat(string path, System.Collections.Specialized.NameValueCollection q)
        {
            if (path == "sns/oauth2/access_token")
            {
                string code = q["code"];
                // Only the code and appid are checked here; WeChat's access_token call also needs
                // the app secret and grant_type=authorization_code, which this stub ignores.
                if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(q["appid"]))
                    return new JObject { ["errcode"] = 40029, ["errmsg"] = "invalid code" };
                if (!usedCodes.TryAdd(code, 0))
                    return new JObject { ["errcode"] = 40163, ["errmsg"] = "code been used" };
                return Token(code, RefreshToken(code, DateTime.UtcNow));
            }
            if (path == "sns/oauth2/refresh_token")
            {
                string rt = q["refresh_token"] ?? "";
                int at = rt.LastIndexOf('-');
                if (!rt.StartsWith("rt-") || at < 4 || !long.TryParse(rt.Substring(at + 1), out long issued))
                    return new JObject { ["errcode"] = 40030, ["errmsg"] = "invalid refresh_token" };
                if (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - issued > RefreshTokenLife)
                    return new JObject { ["errcode"] = 42002, ["errmsg"] = "refresh_token expired" };
                var t = Token(rt.Substring(3, at - 3), rt);
                t["scope"] = "snsapi_userinfo";
                return t;
            }
            if (path == "sns/userinfo")
            {
                string at = q["access_token"], openid = q["openid"];
                // Unlike WeChat, which rejects an access token once its expires_in of 7200 seconds
                // has passed, this stub never checks a token's age: any "at-<code>" is accepted
                // when the openid sent is "openid-<code>".
                if (string.IsNullOrEmpty(at) || !at.StartsWith("at-") || "openid-" + at.Substring(3) != openid)
                    return new JObject { ["errcode"] = 40014, ["errmsg"] = "invalid access_token" };
                string code = at.Substring(3);
                return new JObject
                {
                    ["openid"] = openid, ["unionid"] = "union-" + code, ["nickname"] = "user-" + code,
                    ["sex"] = 1, ["province"] = "", ["city"] = "", ["country"] = "CN",
                    ["headimgurl"] = "http://127.0.0.1:" + Port + "/config/appicon.png", ["privilege"] = new JArray("chinaunicom")
                };
            }
            return new JObject { ["errcode"] = 40001, ["errmsg"] = "unknown call " + path };
        }

        // A refresh token as issued for a code at a time: "rt-<code>-<Unix seconds>".
        public static string RefreshToken(string code, DateTime issued) => "rt-" + code + "-" + new DateTimeOffset(issued).ToUnixTimeSeconds();

        /// <summary>
        /// Every token is built from the code ("at-&lt;code&gt;", "openid-&lt;code&gt;",
        /// "union-&lt;code&gt;"), so the same code always gives the same user, where WeChat issues
        /// opaque tokens.
        /// </summary>
        static JObject Token(string code, string refreshToken) => new JObject
        {
            ["access_token"] = "at-" + code, ["openid"] = "openid-" + code,
            ["refresh_token"] = refreshToken, ["unionid"] = "union-" + code, ["expires_in"] = 7200
        };

        void ServeFile(HttpListenerContext ctx, string file)
        {
            var res = ctx.Response;
            Requests.Enqueue(file.Substring(Math.Min(file.Length, Root.Length)).Replace('\\', '/').TrimStart('/') + " " + ctx.Request.Headers["Range"]);
            if (!file.StartsWith(Root) || !File.Exists(file))
            {
                res.StatusCode = 404;
                Write(res, Encoding.UTF8.GetBytes("404 Not Found"));
                return;
            }
            byte[] all = File.ReadAllBytes(file);
            long from = 0, to = all.Length - 1;
            string range = ctx.Request.Headers["Range"];
            res.AddHeader("Accept-Ranges", "bytes");
            if (!string.IsNullOrEmpty(range) && range.StartsWith("bytes="))
            {
                string[] p = range.Substring(6).Split('-');
                from = long.Parse(p[0]);
                if (p.Length > 1 && p[1] != "") to = Math.Min(long.Parse(p[1]), all.Length - 1);
                if (from >= all.Length)
                {
                    res.StatusCode = 416;
                    res.AddHeader("Content-Range", "bytes */" + all.Length);
                    return;
                }
                res.StatusCode = 206;
                res.AddHeader("Content-Range", "bytes " + from + "-" + to + "/" + all.Length);
            }
            if (ctx.Request.HttpMethod == "HEAD") { res.ContentLength64 = to - from + 1; return; }
            Write(res, all.AsSpan((int)from, (int)(to - from + 1)).ToArray());
        }

        static void Json(HttpListenerResponse res, JObject o)
        {
            res.ContentType = "application/json";
            Write(res, Encoding.UTF8.GetBytes(o.ToString(Newtonsoft.Json.Formatting.None)));
        }

        static void Write(HttpListenerResponse res, byte[] data)
        {
            res.ContentLength64 = data.Length;
            res.OutputStream.Write(data, 0, data.Length);
        }
    }
}
