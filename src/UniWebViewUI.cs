/*
 * Hosts an embedded UniWebView driven by messages: 15009 opens a URL, 15011 closes the view and
 * 15012 navigates back. The component is created lazily on the first open and destroyed on close,
 * so the next open builds a fresh one. Page events toggle isloading, and an error shows a panel
 * whose button clears the cache and reloads the last URL. After each finished page the view's rect
 * is resized, and message 15013 reports 1 or 0 for whether back navigation is possible.
 */
using ObdaZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UniWebViewUI :UIControllerBase
{
    UniWebView webview;
    bool isloading;
    string curUrl;
    /// <summary>
    /// Height of the reference rect, captured once in init and used to restore or extend the view's
    /// size.
    /// </summary>
    float _height;
    private void Awake()
    {
        msgids = new ushort[]
        {
            15009,15011,15012
        };
        RegisterSelf(this, msgids);
    }
    // Start is called before the first frame update
    void Start()
    {
        GetUI("error/Button").GetComponent<Button>().onClick.AddListener(()=> {
            webview.CleanCache();
            openUrl(curUrl);
        });
    }

    private void init()
    {
        webview = gameObject.AddComponent<UniWebView>();
        webview.ReferenceRectTransform= GetComponent<RectTransform>();
        _height = webview.ReferenceRectTransform.rect.height;
        webview.SetImmersiveModeEnabled(false);
        webview.OnMessageReceived += OnReceivedMessage;
        webview.SetBackButtonEnabled(true);
        webview.OnShouldClose += Webview_OnShouldClose;
        webview.OnPageStarted += Webview_OnPageStarted;
        webview.OnPageFinished += Webview_OnPageFinished;
        webview.OnPageErrorReceived += Webview_OnPageErrorReceived;
    }

    private void Webview_OnPageFinished(UniWebView webView, int statusCode, string url)
    {
        webview.Show();
        isloading = false;
        StartCoroutine(_CanGoBack());
    }

    IEnumerator _CanGoBack()
    {
        // Waits one frame after the page-finished callback before reading CanGoBack.
        yield return null;
        if (webview.CanGoBack)
        {
            // With history, the view is extended 150 units past the bottom edge: a 1000-high rect
            // becomes 1150 high at inset -150. Without history it goes back to inset 0 and the
            // captured height.
            webview.ReferenceRectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, -150, _height+150);
            SendMsg(new IntegerMessage(15013,1));
        }
        else
        {
            webview.ReferenceRectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, _height);
            SendMsg(new IntegerMessage(15013,0));
        }

    }

    private void Webview_OnPageStarted(UniWebView webView, string url)
    {
        isloading = true;
    }

    private bool Webview_OnShouldClose(UniWebView webView)
    {
        // Returning false keeps the web view from closing itself; closing only goes through
        // closeWebView.
        return false;
    }
    private void Webview_OnPageErrorReceived(UniWebView webView, int errcode, string errormsg)
    {
        isloading = false;
        Debug.Log("WebView errorcode=" + errcode + "  errormsg =" + errormsg);
        webview.Hide();
        webview.Stop();
        GetUI("error").show();
    }

    // Update is called once per frame
    void Update()
    {
        if (webview!=null)
        {
            webview.UpdateFrame();
        }
    }
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case 15009:
                string url = ((StringMessage)msg).value;
                openUrl(url);
                break;
            case 15011:
                closeWebView();
                break;
            case 15012:
                webview.GoBack();
                break;
            default:
                break;
        }
        return true;
    }
    void openUrl(string url)
    {
        curUrl = url;
        Debug.Log("UniWebView url = " + url);
        GetUI("error").hide();
        // After closeWebView destroys the component, Unity's null comparison treats the field as
        // null, so a reopen runs init again.
        if(webview==null)
        {
            init();
        }
        // While a page is still loading, a new URL is only recorded in curUrl and is not loaded.
        if (!isloading)
        {
            webview.Load(url);
        }
        webview.SetBackButtonEnabled(true);
    }
    void closeWebView()
    {
        isloading = false;
        webview.SetBackButtonEnabled(false);
        GetUI("error").hide();
        webview.Stop();
        webview.ReferenceRectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, _height);
        // Only the component is destroyed, not its game object. The 15013 with 0 that follows
        // tells listeners back navigation is gone.
        Destroy(webview);
        SendMsg(new IntegerMessage(15013,0));
    }

    private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        // A page message whose path is close closes the view the same way message 15011 does.
        if (message.Path == "close")
        {
            closeWebView();
        }
    }
}
