// Stand-in for the UniWebView plug-in: no browser; Load records the url, reports the page started, and finished on the next frame, with a back history.
using System.Collections;
using System.Collections.Generic;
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

    IEnumerator Finish(string url)
    {
        yield return null;
        OnPageFinished?.Invoke(this, 200, url);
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
    public void CleanCache() { }
    public void UpdateFrame() { }
    public void SetBackButtonEnabled(bool enabled) => backButtonEnabled = enabled;
    public void SetImmersiveModeEnabled(bool enabled) => immersive = enabled;
}
