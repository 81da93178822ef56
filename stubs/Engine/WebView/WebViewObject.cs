// Stand-in for the unity-webview plug-in's WebViewObject: no page is opened or drawn; the settings (callbacks, margins, URL,
// visibility) are kept so they read back.
using System;

public class WebViewObject : UnityEngine.MonoBehaviour
{
    Action<string> _onMessage;
    Action<string> _onError;
    Action<string> _onLoaded;

    public bool transparent { get; private set; }
    public string userAgent { get; private set; }
    public string url { get; private set; }
    public bool visibility { get; private set; }
    public int marginLeft { get; private set; }
    public int marginTop { get; private set; }
    public int marginRight { get; private set; }
    public int marginBottom { get; private set; }

    public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null,
        Action<string> ld = null, bool enableWKWebView = false)
    {
        _onMessage = cb;
        _onError = err;
        _onLoaded = ld;
        this.transparent = transparent;
        userAgent = ua;
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        marginLeft = left;
        marginTop = top;
        marginRight = right;
        marginBottom = bottom;
    }

    // Nothing is fetched: the page neither loads nor fails, so no callback runs.
    public void LoadURL(string url)
    {
        this.url = url;
    }

    public void SetVisibility(bool v)
    {
        visibility = v;
    }
}
