/*
 * Pop-up that loads a URL into a UniWebView component. That component sits on a "WebView"
 * GameObject created on the first Show and reused afterwards. The message label reads "Loading"
 * until OnLoadComplete either shows the native view and clears the label, or prints the error.
 * Closing the web view itself or cancelling destroys the component and runs the base cancel path.
 * Both callbacks compare the sender with the current uniWebView, so events from an older component
 * are ignored.
 */
using UnityEngine;

/// <summary>
/// Okno z wyświetlaniem zawartości strony
/// </summary>
public class WebViewPopUpWindow : PopUpWindow
{
    public static WebViewPopUpWindow Instance { get; private set; }

    private GameObject uniWebViewGameObject;
    private UniWebView uniWebView;

    protected override void Start()
    {
        base.Start();
        WebViewPopUpWindow.Instance = this;
    }

    public void Show(string urlToLoad, OnCloseWindowWithConfirmOptionHandler closeWindowWithConfirmOptionHandler = null)
    {
        if (closeWindowWithConfirmOptionHandler != null)
        {
            OnCloseWindowWithConfirmOption += closeWindowWithConfirmOptionHandler;
        }

        if (object.ReferenceEquals(uniWebViewGameObject, null))
        {
            uniWebViewGameObject = new GameObject("WebView");
        }

        MessageLabel.text = Localization.Get("Loading");

        // A new component is added on each Show and is destroyed again when the window closes.
        uniWebView = uniWebViewGameObject.AddComponent<UniWebView>();
        uniWebView.OnLoadComplete += OnLoadComplete;
        uniWebView.OnWebViewShouldClose += OnWebViewShouldClose;

        uniWebView.url = urlToLoad;
        uniWebView.openLinksInExternalBrowser = false;
        uniWebView.toolBarShow = true;
        uniWebView.Load();

        showWindow();
    }

    private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        if (object.ReferenceEquals(webView, uniWebView))
        {
            if (success)
            {
                MessageLabel.text = string.Empty;
                webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
                // The pop-up's own controls are switched off while the native web view is shown.
                popUpCanvasGroup.interactable = false;
            }
            else
            {
                MessageLabel.text = "Error: " + errorMessage;
            }
        }
    }

    private bool OnWebViewShouldClose(UniWebView webView)
    {
        if (object.ReferenceEquals(uniWebView, webView))
        {
            GameObject.Destroy(uniWebView);
            uniWebView = null;
            // The base cancel is called directly, so the override's Stop is skipped for the
            // component just destroyed.
            base.OnCancelButtonClicked();
        }

        return true;
    }

    protected override void OnCancelButtonClicked()
    {
        if (uniWebView != null)
        {
            // Loading is stopped before the component is destroyed, then the pop-up closes through
            // the base cancel.
            uniWebView.Stop();
            GameObject.Destroy(uniWebView);
            uniWebView = null;
        }

        base.OnCancelButtonClicked();
    }
}
