// Stand-in for the UniWebView plug-in: no browser; Load records the url, reports the page started, then loads it for real
// (HTTP GET, or a file: url read) and reports it finished with its status code, or an error when it can't be reached; with a back history.
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class UniWebViewMessage
{
    public string RawMessage, Scheme, Path;
    public Dictionary<string, string> Args = new Dictionary<string, string>();

    // Parses "scheme://path?key=value&...".
    public UniWebViewMessage(string raw)
    {
        RawMessage = raw;
        int s = raw.IndexOf("://");
        Scheme = s >= 0 ? raw.Substring(0, s) : "";
        string rest = s >= 0 ? raw.Substring(s + 3) : raw;
        int q = rest.IndexOf('?');
        Path = System.Uri.UnescapeDataString(q >= 0 ? rest.Substring(0, q) : rest);
        if (q >= 0)
            foreach (var pair in rest.Substring(q + 1).Split('&'))
            {
                int e = pair.IndexOf('=');
                if (e > 0) Args[System.Uri.UnescapeDataString(pair.Substring(0, e))] = System.Uri.UnescapeDataString(pair.Substring(e + 1));
            }
    }
}

public class UniWebView : MonoBehaviour
{
    public delegate void PageStartedDelegate(UniWebView webView, string url);
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate void PageErrorReceivedDelegate(UniWebView webView, int errorCode, string errorMessage);
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate bool ShouldCloseDelegate(UniWebView webView);

    public event PageStartedDelegate OnPageStarted;
    public event PageFinishedDelegate OnPageFinished;
    public event PageErrorReceivedDelegate OnPageErrorReceived;
    public event MessageReceivedDelegate OnMessageReceived;
    public event ShouldCloseDelegate OnShouldClose;

    public RectTransform ReferenceRectTransform;
    public bool Visible { get; private set; }
    public string Url => history.Count > 0 ? history[history.Count - 1] : null;
    public bool CanGoBack => history.Count > 1;

    readonly List<string> history = new List<string>();
    bool backButtonEnabled, immersive;

    // A "uniwebview://" url is a message from the page, as on a device.
    public void Load(string url)
    {
        if (url != null && url.StartsWith("uniwebview://")) { OnMessageReceived?.Invoke(this, new UniWebViewMessage(url)); return; }
        history.Add(url);
        Debug.Log("UniWebView: load " + url);
        OnPageStarted?.Invoke(this, url);
        StartCoroutine(Finish(url));
    }

    static readonly HttpClient client = new HttpClient();

    IEnumerator Finish(string url)
    {
        var page = Fetch(url);
        yield return new WaitUntil(() => page.IsCompleted);
        string error = page.IsCompletedSuccessfully ? null : page.Exception?.GetBaseException().Message ?? "timed out";
        Debug.Log("UniWebView: " + (error == null ? "finished " + page.Result : "error " + error) + " " + url);
        if (error == null) OnPageFinished?.Invoke(this, page.Result, url);
        else OnPageErrorReceived?.Invoke(this, -1, error);
    }

    // The page's status code: a file: url is read (200), any other is fetched.
    static async Task<int> Fetch(string url)
    {
        var uri = new System.Uri(url);
        if (uri.IsFile) { await System.IO.File.ReadAllBytesAsync(uri.LocalPath); return 200; }
        using (var res = await client.GetAsync(uri)) return (int)res.StatusCode;
    }

    public void GoBack()
    {
        if (!CanGoBack) return;
        history.RemoveAt(history.Count - 1);
        string url = history[history.Count - 1];
        OnPageStarted?.Invoke(this, url);
        StartCoroutine(Finish(url));
    }

    public void Stop() => StopAllCoroutines();
    public void Show() => Visible = true;
    public void Hide() => Visible = false;
    /// <summary>
    /// CleanCache and UpdateFrame do nothing in this stub, and Show and Hide only flip Visible. In
    /// UniWebView, CleanCache clears the web view's cache, UpdateFrame re-lays the native view out
    /// to its frame or reference rect, and Show and Hide put a real view on or off the screen.
    /// </summary>
    public void CleanCache() { }
    public void UpdateFrame() { }
    public void SetBackButtonEnabled(bool enabled) => backButtonEnabled = enabled;
    public void SetImmersiveModeEnabled(bool enabled) => immersive = enabled;
}
