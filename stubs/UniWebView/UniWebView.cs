// Stand-in for UniWebView (v2 API): Load completes on the next frame, Show prints the address, and the Back key
// (Escape) asks OnWebViewShouldClose before the view closes.
using System;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
    None = 0,
    Top,
    Left,
    Bottom,
    Right
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public event LoadCompleteDelegate OnLoadComplete;

    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    private bool loading;
    private bool shown;
    private Action shownAction;

    public string url { get; set; }

    public bool openLinksInExternalBrowser { get; set; }

    public bool toolBarShow { get; set; }

    public void Load()
    {
        loading = true;
    }

    public void Show(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        shown = true;
        shownAction = finishAction;
        Debug.Log("UniWebView: showing " + url);
    }

    public void Stop()
    {
        loading = false;
    }

    private void Update()
    {
        if (loading)
        {
            loading = false;
            if (OnLoadComplete != null)
            {
                OnLoadComplete(this, true, null);
            }
        }
        if (shownAction != null)
        {
            Action action = shownAction;
            shownAction = null;
            action();
        }
        if (shown && Input.GetKeyDown(KeyCode.Escape))
        {
            bool close = OnWebViewShouldClose == null || OnWebViewShouldClose(this);
            if (close)
            {
                shown = false;
                Destroy(this);
            }
        }
    }
}
