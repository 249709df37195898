// Stand-in for the UniWebView plug-in (a native web view): the page is fetched over HTTP, redirects are followed
// by hand so that a navigation to a registered scheme becomes OnMessageReceived, and the shown page is printed on
// stdout (the host's screen). The Back key (Escape) closes the view through OnShouldClose.
using System;
using System.Text.RegularExpressions;
using System.Net;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public class UniWebViewMessage
{
    public string RawMessage { get; }
    public string Scheme { get; }
    public string Path { get; }
    public Dictionary<string, string> Args { get; } = new Dictionary<string, string>();

    // rawMessage is scheme://path?key=value&...
    public UniWebViewMessage(string rawMessage)
    {
        RawMessage = rawMessage;
        int schemeEnd = rawMessage.IndexOf("://", StringComparison.Ordinal);
        Scheme = rawMessage.Substring(0, schemeEnd);
        string rest = rawMessage.Substring(schemeEnd + 3);
        int query = rest.IndexOf('?');
        Path = Uri.UnescapeDataString(query < 0 ? rest : rest.Substring(0, query)).TrimEnd('/');
        if (query < 0) return;
        foreach (string pair in rest.Substring(query + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
            Args[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
        }
    }
}

public class UniWebViewLogger
{
    public enum Level { Verbose = 0, Debug = 10, Info = 20, Critical = 80, Off = 99 }

    public static UniWebViewLogger Instance { get; } = new UniWebViewLogger();
    public Level LogLevel = Level.Critical;

    internal void Verbose(string message)
    {
        if (LogLevel <= Level.Verbose) Debug.Log("UniWebView: " + message);
    }
}

public class UniWebView : MonoBehaviour
{
    static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

    public string urlOnStart;
    public Rect Frame;
    public RectTransform ReferenceRectTransform;

    public event Action<UniWebView, string> OnPageStarted;
    public event Action<UniWebView, int, string> OnPageFinished;
    public event Action<UniWebView, UniWebViewMessage> OnMessageReceived;
    public event Func<UniWebView, bool> OnShouldClose;
    /// <summary>
    /// This stub never raises this event; UniWebView raises it when the iOS web content process
    /// ends.
    /// </summary>
    public event Action<UniWebView> OnWebContentProcessTerminated;

    /// <summary>
    /// Here only the schemes added through AddUrlScheme become messages, while UniWebView also
    /// handles its built-in uniwebview scheme without being told.
    /// </summary>
    readonly List<string> schemes = new List<string>();
    string url;
    string html;
    int status;
    bool shown;

    public void AddUrlScheme(string scheme) => schemes.Add(scheme);

    public void Load(string url)
    {
        this.url = url;
        html = null;
        OnPageStarted?.Invoke(this, url);
        Navigate(new Uri(url));
    }

    public void Reload() => Load(url);

    public void Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f)
    {
        shown = true;
        if (html != null) Console.WriteLine("WebView: " + url + " (" + status + ")");
    }

    /// <summary>
    /// This does nothing here, so Frame and ReferenceRectTransform are never applied, unlike
    /// UniWebView, which resizes the native view from them.
    /// </summary>
    public void UpdateFrame() { }

    /// <summary>
    /// The handler runs at once with the fetched response text, while UniWebView reads the live
    /// page through JavaScript and calls back later.
    /// </summary>
    public void GetHTMLContent(Action<string> handler) => handler(html);

    // Back key (Android): the view asks whether it may close, and closes when no handler refuses.
    void Update()
    {
        if (!shown || !Input.GetKeyDown(KeyCode.Escape)) return;
        bool close = true;
        if (OnShouldClose != null)
            foreach (Func<UniWebView, bool> handler in OnShouldClose.GetInvocationList()) close = handler(this);
        if (close) Destroy(this);
    }

    void Navigate(Uri target)
    {
        UniWebViewLogger.Instance.Verbose("navigate " + target);
        if (schemes.Contains(target.Scheme))
        {
            OnMessageReceived?.Invoke(this, new UniWebViewMessage(target.OriginalString));
            return;
        }
        EngineLoop.Background(() => Fetch(target), result =>
        {
            if (this == null) return;
            if (result.Item1 != null)
            {
                Navigate(result.Item1);
                return;
            }
            url = target.ToString();
            status = result.Item2;
            html = result.Item3;
            // A failed load is only printed here, whereas UniWebView reports it through its
            // OnPageErrorReceived event.
            if (status == 0)
            {
                Console.WriteLine("WebView: " + url + " (error: " + html + ")");
                html = null;
                return;
            }
            if (shown) Console.WriteLine("WebView: " + url + " (" + status + ")");
            OnPageFinished?.Invoke(this, status, url);
            // A page that refreshes to another address at once is followed, as a browser does.
            Match refresh = Regex.Match(html, "http-equiv=\"refresh\" content=\"0;url=([^\"]+)\"", RegexOptions.IgnoreCase);
            if (refresh.Success && this != null) Navigate(new Uri(target, WebUtility.HtmlDecode(refresh.Groups[1].Value)));
        });
    }

    // (redirect target, status, body); status 0 with the failure as body when the page could not be fetched.
    static async Task<Tuple<Uri, int, string>> Fetch(Uri target)
    {
        try
        {
            using (HttpResponseMessage answer = await client.GetAsync(target))
            {
                int code = (int)answer.StatusCode;
                if (code >= 300 && code < 400 && answer.Headers.Location != null)
                    return Tuple.Create(new Uri(target, answer.Headers.Location), code, (string)null);
                return Tuple.Create((Uri)null, code, await answer.Content.ReadAsStringAsync());
            }
        }
        catch (Exception e)
        {
            return Tuple.Create((Uri)null, 0, e.GetBaseException().Message);
        }
    }
}
