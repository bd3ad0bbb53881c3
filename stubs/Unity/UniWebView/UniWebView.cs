// Stand-in for UniWebView 2.x's UniWebView component: loads a URL (over HTTP, re-routed by APP_SERVER) or an HTML string,
// keeps its state (url, page, shown or hidden, insets) and fires its events on the frame loop. Nothing is drawn; the
// player reads the page (currentHTML) and follows its links (FollowLink).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.Extensions;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
    public delegate UniWebViewEdgeInsets InsetsForScreenOreitationDelegate(UniWebView webView, UniWebViewOrientation orientation);

    /// <summary>A page (from a URL or an HTML string) has loaded, or failed to.</summary>
    public event LoadCompleteDelegate OnLoadComplete;
    /// <summary>The page followed a uniwebview:// link.</summary>
    public event ReceivedMessageDelegate OnReceivedMessage;
    /// <summary>A script passed to EvaluatingJavaScript has run.</summary>
    public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
    /// <summary>Asked for the insets when the view is shown (the app runs in portrait).</summary>
    public event InsetsForScreenOreitationDelegate InsetsForScreenOreitation;

    static readonly List<UniWebView> live = new List<UniWebView>();
    static UniWebView lastShown;

    /// <summary>The URL last given to Load.</summary>
    public string url;
    /// <summary>Set in the Inspector: the view shows itself once a page has loaded.</summary>
    public bool autoShowWhenLoadComplete;

    UniWebViewEdgeInsets insetsValue = new UniWebViewEdgeInsets();
    bool shown;
    bool loading;
    string html = "";
    string pageUrl = "";
    string mediaType = "text/html";
    int loadCount;
    CancellationTokenSource loadCancel;
    readonly Dictionary<string, string> scriptFunctions = new Dictionary<string, string>();

    public UniWebView() { lock (live) live.Add(this); }

    public UniWebViewEdgeInsets insets
    {
        get => insetsValue;
        set => insetsValue = value ?? new UniWebViewEdgeInsets();
    }

    public bool backButtonEnable { get; set; } = true;
    public bool zoomEnable { get; set; }

    // ---- loading ----

    /// <summary>Loads the page at aUrl; OnLoadComplete follows on the loop.</summary>
    public void Load(string aUrl)
    {
        url = aUrl;
        Navigate(aUrl);
    }

    /// <summary>Shows the given HTML, with baseUrl for its relative links; OnLoadComplete follows on the loop.</summary>
    public void LoadHTMLString(string htmlString, string baseUrl)
    {
        int id = StartLoad();
        UnityLoop.Post(() =>
        {
            if (id != loadCount || this == null) return;
            loading = false;
            html = htmlString ?? "";
            mediaType = "text/html";
            pageUrl = string.IsNullOrEmpty(baseUrl) ? "about:blank" : baseUrl;
            if (autoShowWhenLoadComplete) Show();
            OnLoadComplete?.Invoke(this, true, null);
        });
    }

    /// <summary>Stops a page that is loading; it then never completes.</summary>
    public void Stop()
    {
        if (!loading) return;
        loadCount++;
        loading = false;
        loadCancel?.Cancel();
    }

    public void CleanCache() { }

    int StartLoad()
    {
        loadCancel?.Cancel();
        loadCancel = null;
        loading = true;
        return ++loadCount;
    }

    void Navigate(string address)
    {
        int id = StartLoad();
        Uri uri;
        if (!Uri.TryCreate(address ?? "", UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
        {
            Finish(id, false, "Cannot load the URL: " + address, null);
            return;
        }
        var cts = loadCancel = new CancellationTokenSource(TimeSpan.FromSeconds(60));
        var request = new GateRequest { uri = uri };
        request.headers.Add(new KeyValuePair<string, string>("User-Agent", "Mozilla/5.0 (Linux; Android 9; wv) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/74.0 Mobile Safari/537.36"));
        request.headers.Add(new KeyValuePair<string, string>("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8"));
        Task.Run(async () =>
        {
            try
            {
                var reply = await HttpGate.SendAsync(request, cts.Token).ConfigureAwait(false);
                Finish(id, true, null, reply);
            }
            catch (Exception e)
            {
                Finish(id, false, e.Message, null);
            }
        });
    }

    // An answer of any status is a page, as in the Android web view; only a failed connection is an error.
    void Finish(int id, bool success, string error, GateReply reply)
    {
        UnityLoop.Post(() =>
        {
            if (id != loadCount || this == null) return;
            loading = false;
            loadCancel = null;
            if (reply != null)
            {
                html = Encoding.UTF8.GetString(reply.body);
                mediaType = reply.mediaType ?? "text/html";
                pageUrl = reply.uri.ToString();
            }
            else
            {
                html = "";
                mediaType = "text/html";
            }
            if (autoShowWhenLoadComplete && success) Show();
            OnLoadComplete?.Invoke(this, success, error);
        });
    }

    void OnDestroy()
    {
        Stop();
        lock (live) live.Remove(this);
    }

    // ---- showing ----

    public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
    {
        if (InsetsForScreenOreitation != null) insets = InsetsForScreenOreitation(this, UniWebViewOrientation.Portrait);
        shown = true;
        lastShown = this;
        After(fade || direction != UniWebViewTransitionEdge.None ? duration : 0f, finishAction);
    }

    public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
    {
        shown = false;
        After(fade || direction != UniWebViewTransitionEdge.None ? duration : 0f, finishAction);
    }

    public void HideToolBar(bool animate) { }

    public void SetShowSpinnerWhenLoading(bool show) { }

    // Runs a transition's finishing action on the loop once the transition is over.
    static void After(float seconds, Action action)
    {
        if (action == null) return;
        if (seconds <= 0f) { UnityLoop.Post(action); return; }
        float left = seconds;
        Action<float> tick = null;
        tick = dt =>
        {
            left -= dt;
            if (left > 0f) return;
            UnityLoop.Updating -= tick;
            action();
        };
        UnityLoop.Updating += tick;
    }

    // ---- scripts (there is no JavaScript engine: only reading the page is understood) ----

    static readonly Regex FunctionPattern = new Regex(@"function\s+([A-Za-z_$][\w$]*)\s*\(\s*\)\s*\{\s*return\s+([^;{}]+?)\s*;?\s*\}", RegexOptions.Singleline);
    static readonly Regex CallPattern = new Regex(@"^\s*([A-Za-z_$][\w$]*)\s*\(\s*\)\s*;?\s*$");

    /// <summary>Adds script to the page; functions of the form function f() { return EXPR; } are remembered.</summary>
    public void AddJavaScript(string javaScript)
    {
        foreach (Match m in FunctionPattern.Matches(javaScript ?? "")) scriptFunctions[m.Groups[1].Value] = m.Groups[2].Value.Trim();
    }

    /// <summary>
    /// Runs a script and fires OnEvalJavaScriptFinished on the loop. Only reading the page is understood
    /// (document.body.innerHTML, document.documentElement.outerHTML, document.title, or a call of a function added
    /// by AddJavaScript that returns one of them); anything else gives an empty result.
    /// </summary>
    public void EvaluatingJavaScript(string javaScript)
    {
        var script = (javaScript ?? "").Trim();
        var call = CallPattern.Match(script);
        if (call.Success && scriptFunctions.TryGetValue(call.Groups[1].Value, out var body)) script = body;
        var result = Evaluate(script.TrimEnd(';', ' '));
        UnityLoop.Post(() => { if (this != null) OnEvalJavaScriptFinished?.Invoke(this, result); });
    }

    string Evaluate(string expression)
    {
        switch (expression)
        {
            case "document.body.innerHTML": return BodyInnerHtml();
            case "document.documentElement.outerHTML": return IsHtml ? html : "<html><head></head><body>" + BodyInnerHtml() + "</body></html>";
            case "document.title":
                var t = Regex.Match(html, @"<title[^>]*>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                return t.Success ? System.Net.WebUtility.HtmlDecode(t.Groups[1].Value).Trim() : "";
            default: return "";
        }
    }

    bool IsHtml => mediaType.Contains("html");

    string BodyInnerHtml()
    {
        // A page that is not HTML (JSON, plain text) is shown as its text.
        if (!IsHtml) return System.Net.WebUtility.HtmlEncode(html).Replace("&quot;", "\"").Replace("&#39;", "'");
        var m = Regex.Match(html, @"<body[^>]*>(.*?)(</body>|$)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        if (m.Success) return m.Groups[1].Value;
        var rest = Regex.Replace(html, @"<!DOCTYPE[^>]*>|<head[^>]*>.*?</head>|</?html[^>]*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        return rest.Trim();
    }

    // ---- for the player ----

    /// <summary>The web views that are alive.</summary>
    public static IReadOnlyList<UniWebView> views
    {
        get { lock (live) { live.RemoveAll(v => v == null); return live.ToList(); } }
    }

    /// <summary>The web view shown last that is still shown, or null.</summary>
    public static UniWebView Current => lastShown != null && lastShown.shown ? lastShown : views.LastOrDefault(v => v.shown);

    /// <summary>Whether the view is on screen (shown and not hidden since).</summary>
    public bool isShowing => shown;

    /// <summary>The text of the page shown, as it was loaded.</summary>
    public string currentHTML => html;

    /// <summary>
    /// Follows a link in the page, as a tap on it would: a uniwebview:// link raises OnReceivedMessage on the loop;
    /// another link (relative ones against the page's address) loads that page.
    /// </summary>
    public void FollowLink(string link)
    {
        link = (link ?? "").Trim();
        if (link.StartsWith("uniwebview://", StringComparison.OrdinalIgnoreCase))
        {
            var message = new UniWebViewMessage(link);
            UnityLoop.Post(() => { if (this != null) OnReceivedMessage?.Invoke(this, message); });
            return;
        }
        if (link.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase) || link.StartsWith("#")) return;
        Uri target;
        if (!Uri.TryCreate(link, UriKind.Absolute, out target) || target.IsFile)
        {
            Uri.TryCreate(pageUrl ?? "", UriKind.Absolute, out var page);
            if (page == null || !Uri.TryCreate(page, link, out target)) target = null;
        }
        Navigate(target != null ? target.ToString() : link);
    }
}
