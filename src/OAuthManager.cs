/*
 * Runs one persistent web view that opens an authorization page and watches its navigation for a
 * URL starting with URL_SCHEME. RequestAuthCode resets the per-request flags, creates and wires
 * the UniWebView if needed, clears cookies and cache, then loads the page. OnWebpageBeginLoad
 * records a matching URL, and OnWebpageLoaded hides the view and hands that URL to
 * receivedAuthCode. The _open flag lets OnApplicationPause hide and reshow the view.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class OAuthManager : MonoBehaviour
{
    public UniWebView WebView;
    private bool _customScheme;
    private bool _open = false;
    private string _customUrl;
    public string URL_SCHEME = "atft://";
    private bool _firstLoad = true;

    private static OAuthManager Instance = null;

    public static event Action<string> receivedAuthCode;

    private void Awake()
    {
        // Keeps the first instance across scene loads and destroys later copies, so the static
        // methods act on one object.
        if(Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            SetupWebviewEvents();
        }
        else
            Destroy(gameObject);
    }

    private void OnApplicationPause(bool pause)
    {
        if(_open)
        {
            if(pause)
                WebView.Hide();
            else
                WebView.Show();
        }
    }

    private void OnDestroy()
    {
        if(WebView != null)
        {
            WebView.OnLoadComplete -= OnWebpageLoaded;
            WebView.OnLoadBegin -= OnWebpageBeginLoad;
            WebView.OnWebViewShouldClose -= WebViewShouldClose;
        }
    }

    public static void RequestAuthCode(string url)
    {
        LoadAlert.Instance.StartLoad("Loading Webpage");
        // Resets flags from any earlier request so a previous redirect is not reported again.
        Instance._firstLoad = true;
        Instance._customScheme = false;
        Instance._customUrl = string.Empty;
        if(Instance.WebView == null)
        {
            Instance.WebView = Instance.gameObject.AddComponent<UniWebView>();
            Instance.SetupWebviewEvents();
        }
        Instance.WebView.CleanCookie();
        Instance.WebView.CleanCache();
        Instance.WebView.url = url;
        Instance.WebView.Load();

    }



    public static void AddListener(Action<string> listener)
    {
        // Drops every earlier subscriber, so only this listener gets the next redirect URL.
        receivedAuthCode = null;
        receivedAuthCode += listener;
    }

    private void SetupWebviewEvents()
    {
        WebView.OnLoadComplete += OnWebpageLoaded;
        WebView.OnLoadBegin += OnWebpageBeginLoad;
        WebView.OnEvalJavaScriptFinished += EvaluateJavascript;
        WebView.OnWebViewShouldClose += WebViewShouldClose;

    }

    private void ReceivedAuthenticationCode(string response)
    {
        if(receivedAuthCode != null)
            receivedAuthCode(response);
    }

    void OnWebpageBeginLoad(UniWebView view, string url)
    {
        if(url.StartsWith(URL_SCHEME))
        {
            _customScheme = true;
            _customUrl = url;
        }
    }

    void OnWebpageLoaded(UniWebView view, bool success, string error)
    {
        // Only the first completed load closes the loading alert and marks the view as open.
        if(_firstLoad)
        {
            LoadAlert.Instance.Done();
            Instance.WebView.SetShowSpinnerWhenLoading(true);
            _firstLoad = false;
            Instance._open = true;
        }

        // Listeners receive the whole redirect URL string, not a parsed part of it.
        if(_customScheme)
        {
            Instance._open = false;
            view.Hide();
            Instance.WebView.SetShowSpinnerWhenLoading(false);
            if(receivedAuthCode != null)
                receivedAuthCode(_customUrl);

        }
        else if(success)
        {
            view.Show();
        }
    }

    void EvaluateJavascript(UniWebView view, string result)
    {
        Debug.Log(result);
    } 

    bool WebViewShouldClose(UniWebView view)
    {
        _open = false;
        return true;
    }
}
