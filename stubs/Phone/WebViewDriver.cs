// Phone host stand-in (the phone, its OS and the Xamarin.Forms renderers), not a real platform:
// what the Android web view renderer does for a Forms WebView — load its Source over HTTP, raise
// Navigating (the app may cancel) and Navigated, follow links, and answer EvaluateJavaScriptAsync
// for document.body.innerHTML from the loaded page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Phone
{
    internal sealed class WebViewDriver
    {
        private static readonly Regex BodyRegex = new Regex(@"<body[^>]*>(.*)</body\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex LinkRegex = new Regex(@"<a\s[^>]*?href\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))[^>]*>(.*?)</a\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex ScriptRegex = new Regex(@"<(script|style|head)[^>]*>.*?</\1\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex TagRegex = new Regex(@"<[^>]+>", RegexOptions.Singleline);
        private static readonly Regex SpaceRegex = new Regex(@"\s+");

        private readonly PhoneHost _host;
        private readonly WebView _view;
        private readonly List<string> _history = new List<string>();
        private int _version;

        public WebViewDriver(PhoneHost host, WebView view)
        {
            _host = host;
            _view = view;
        }

        /// <summary>The URL of the page shown (or being loaded).</summary>
        public string Url { get; private set; }

        public string Html { get; private set; }

        public string ContentType { get; private set; }

        public string Error { get; private set; }

        public bool IsLoading { get; private set; }

        public IReadOnlyList<(string Text, string Url)> Links { get; private set; } = new (string, string)[0];

        public void Attach()
        {
            _view.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName)
                    Navigate(_view.Source);
            };
            var controller = (IWebViewController)_view;
            controller.EvaluateJavaScriptRequested += Evaluate;
            controller.ReloadRequested += (s, e) =>
            {
                if (Url != null)
                    _host.Watch(LoadAsync(Url, new UrlWebViewSource { Url = Url }, WebNavigationEvent.Refresh, false));
            };
            controller.GoBackRequested += (s, e) =>
            {
                if (_history.Count > 0)
                {
                    var previous = _history[_history.Count - 1];
                    _history.RemoveAt(_history.Count - 1);
                    Go(previous, new UrlWebViewSource { Url = previous }, WebNavigationEvent.Back, false);
                }
            };
            if (_view.Source != null)
                Navigate(_view.Source);
        }

        /// <summary>A tap on a link of the page: Navigating first (the app may cancel), then the load.</summary>
        public void Follow(string href)
        {
            var url = Resolve(href);
            Go(url, new UrlWebViewSource { Url = url }, WebNavigationEvent.NewPage, true);
        }

        /// <summary>The page's text without tags, whitespace collapsed.</summary>
        public string Text
        {
            get
            {
                if (Html == null)
                    return null;
                var body = BodyRegex.Match(Html);
                var html = body.Success ? body.Groups[1].Value : Html;
                html = ScriptRegex.Replace(html, " ");
                html = TagRegex.Replace(html, " ");
                return SpaceRegex.Replace(WebUtility.HtmlDecode(html), " ").Trim();
            }
        }

        private void Navigate(WebViewSource source)
        {
            switch (source)
            {
                case UrlWebViewSource urlSource when !string.IsNullOrEmpty(urlSource.Url):
                    Go(urlSource.Url, urlSource, WebNavigationEvent.NewPage, true);
                    break;
                case HtmlWebViewSource htmlSource:
                    _version++;
                    PushHistory();
                    Url = htmlSource.BaseUrl;
                    ContentType = "text/html";
                    SetPage(htmlSource.Html ?? "");
                    Error = null;
                    IsLoading = false;
                    ((IWebViewController)_view).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, htmlSource,
                        htmlSource.BaseUrl, WebNavigationResult.Success));
                    break;
            }
        }

        private void Go(string url, WebViewSource source, WebNavigationEvent navigationEvent, bool addHistory)
        {
            var args = new WebNavigatingEventArgs(navigationEvent, source, url);
            ((IWebViewController)_view).SendNavigating(args);
            if (args.Cancel)
                return;
            _host.Watch(LoadAsync(url, source, navigationEvent, addHistory));
        }

        private async Task LoadAsync(string url, WebViewSource source, WebNavigationEvent navigationEvent, bool addHistory)
        {
            var version = ++_version;
            IsLoading = true;
            string html = null;
            string contentType = null;
            string error = null;
            try
            {
                if (!_host.NetworkOn)
                    throw new HttpRequestException("no network connection");
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
                    throw new ArgumentException("not an absolute URL: " + url);
                using (var response = await _host.WebHttp.GetAsync(uri))
                {
                    contentType = response.Content.Headers.ContentType?.MediaType ?? "text/html";
                    html = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode && string.IsNullOrEmpty(html))
                        error = "HTTP " + (int)response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                error = ex.GetBaseException().Message;
            }

            if (version != _version)
                return;
            if (addHistory)
                PushHistory();
            Url = url;
            ContentType = contentType;
            Error = error;
            if (html != null && contentType != null && !contentType.Contains("html"))
                html = "<pre style=\"word-wrap: break-word; white-space: pre-wrap;\">" + WebUtility.HtmlEncode(html) + "</pre>";
            SetPage(error == null || html != null ? html : null);
            IsLoading = false;
            var controller = (IWebViewController)_view;
            controller.CanGoBack = _history.Count > 0;
            controller.CanGoForward = false;
            try
            {
                controller.SendNavigated(new WebNavigatedEventArgs(navigationEvent, source, url,
                    error == null ? WebNavigationResult.Success : WebNavigationResult.Failure));
            }
            catch (Exception ex)
            {
                _host.ReportError(ex);
            }
        }

        private void PushHistory()
        {
            if (Url != null)
                _history.Add(Url);
        }

        private void SetPage(string html)
        {
            Html = html;
            var links = new List<(string, string)>();
            if (html != null)
            {
                foreach (Match match in LinkRegex.Matches(html))
                {
                    var href = WebUtility.HtmlDecode(match.Groups[1].Success ? match.Groups[1].Value
                        : match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value);
                    var text = SpaceRegex.Replace(WebUtility.HtmlDecode(TagRegex.Replace(match.Groups[4].Value, " ")), " ").Trim();
                    links.Add((text, Resolve(href)));
                }
            }
            Links = links;
        }

        private string Resolve(string href)
        {
            if (Uri.TryCreate(href, UriKind.Absolute, out var absolute) && absolute.Scheme != "file")
                return absolute.ToString();
            if (Url != null && Uri.TryCreate(Url, UriKind.Absolute, out var baseUri) && Uri.TryCreate(baseUri, href, out var resolved))
                return resolved.ToString();
            return href;
        }

        /// <summary>
        /// What Android's evaluateJavascript gives back: the JSON text of the value (Forms then strips
        /// the outer quotes). Only document.body.innerHTML (and outerHTML of the document) are known.
        /// </summary>
        private Task<string> Evaluate(string script)
        {
            string value = null;
            if (Html != null && script != null)
            {
                if (script.Contains("document.body.innerHTML"))
                {
                    var body = BodyRegex.Match(Html);
                    value = body.Success ? body.Groups[1].Value : Html;
                }
                else if (script.Contains("document.documentElement.outerHTML"))
                    value = Html;
                else if (script.Contains("document.body.innerText"))
                    value = Text;
            }
            return Task.FromResult(value == null ? "null" : JsonString(value));
        }

        private static string JsonString(string value)
        {
            var sb = new StringBuilder("\"");
            foreach (var c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '<': sb.Append("\\u003C"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }
}
