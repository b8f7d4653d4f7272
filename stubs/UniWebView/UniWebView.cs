// Stand-in for UniWebView (native web view plug-in): pages are fetched, nothing is drawn
using System;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void LoadBeginDelegate(UniWebView webView, string loadingUrl);
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public event LoadBeginDelegate OnLoadBegin;
    public event LoadCompleteDelegate OnLoadComplete;
    public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public string url;
    public string currentUrl { get; private set; }

    private HttpClient _client;
    private string _html;
    private bool _visible, _spinner;

    public void Load()
    {
        // Cookies live in the client, so CleanCookie starts a new one.
        if (_client == null)
            _client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() });
        var client = _client;
        var start = url;
        Engine.Async(() => Fetch(client, start));
    }

    // Follows redirects itself so that every navigation raises OnLoadBegin; a URL outside
    // http(s) (the app's own scheme) is handed to the app and not loaded.
    private void Fetch(HttpClient client, string target)
    {
        string html = null, error = null;
        try
        {
            for (int hops = 0; ; hops++)
            {
                var begin = target;
                Engine.Post(() => { if (OnLoadBegin != null) OnLoadBegin(this, begin); });
                if (!target.StartsWith("http://") && !target.StartsWith("https://"))
                {
                    error = "net::ERR_UNKNOWN_URL_SCHEME";
                    break;
                }
                var fetched = Engine.WebUrl(target);
                using (var res = client.GetAsync(fetched).GetAwaiter().GetResult())
                {
                    int code = (int)res.StatusCode;
                    if (code >= 300 && code < 400 && res.Headers.Location != null && hops < 20)
                    {
                        target = Next(target, fetched, res.Headers.Location);
                        continue;
                    }
                    html = res.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!res.IsSuccessStatusCode)
                        error = code + " " + res.ReasonPhrase;
                    break;
                }
            }
        }
        catch (Exception e) { error = e.Message; }
        Engine.Post(() =>
        {
            currentUrl = target;
            _html = html;
            if (OnLoadComplete != null) OnLoadComplete(this, error == null, error);
        });
    }

    // A relative Location is resolved against the address fetched; an address of the web
    // stand-in (LANLEVEXFIT_WEB/HOST/PATH) is turned back into the URL the app would see.
    private static string Next(string target, string fetched, Uri location)
    {
        var next = location.IsAbsoluteUri ? location.OriginalString : new Uri(new Uri(fetched), location).AbsoluteUri;
        var web = Environment.GetEnvironmentVariable("LANLEVEXFIT_WEB");
        if (!string.IsNullOrEmpty(web) && next.StartsWith(web.TrimEnd('/') + "/"))
            next = new Uri(target).Scheme + "://" + next.Substring(web.TrimEnd('/').Length + 1);
        return next;
    }

    // No script engine: only document.title is answered, from the loaded page.
    public void EvaluatingJavaScript(string javaScript)
    {
        string result = string.Empty;
        if (javaScript.Trim().TrimEnd(';') == "document.title" && _html != null)
        {
            var m = Regex.Match(_html, @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (m.Success) result = WebUtility.HtmlDecode(m.Groups[1].Value.Trim());
        }
        Engine.Post(() => { if (OnEvalJavaScriptFinished != null) OnEvalJavaScriptFinished(this, result); });
    }

    // The phone's back key closes a shown view if the app agrees.
    private void Update()
    {
        if (_visible && Input.GetKeyDown(KeyCode.Escape) && (OnWebViewShouldClose == null || OnWebViewShouldClose(this)))
            _visible = false;
    }

    public void Show() { _visible = true; }
    public void Hide() { _visible = false; }
    public void SetShowSpinnerWhenLoading(bool show) { _spinner = show; }

    public void CleanCookie()
    {
        _client = null;
    }

    // Pages are not cached; the last page is kept only for document.title.
    public void CleanCache() { _html = null; }
}
