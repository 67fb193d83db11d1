using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Globalization;
using Xamarin.Essentials;

namespace DocScanner.Utils
{
    static class   LoadUrlWithHeadersHelper
    {
        public static async Task<WebViewConfig> StandardWebView(string url, string company)
        {
            try
            {
                var language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                // The url is assumed to have no query yet, since "?" is appended directly.
                url = url + "?Company_id=" + company;
                // Company, token and language go in headers, and company also goes in the query
                // string.
                var headers = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"token",   App.User.Token },
                    {"Company_id", company},
                    {"Language", language}
                };
                var webView = new WebView();
                if (App.User.MultisiteId.HasValue)
                {
                    headers.Add("multisite_code", App.User.MultisiteId.Value.ToString());
                    url += "&multisite_code=" + App.User.MultisiteId.Value.ToString();
                }
                // This is a substring test, so any url containing "erp" anywhere gets
                // "&mobileERP=1".
                if (url.Contains("erp"))
                {
                    url += "&mobileERP=1";
                }
                // For "/x", company "12" and MultisiteId 4 the url becomes
                // "/x?Company_id=12&multisite_code=4".
                return new WebViewConfig(webView, url, headers);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// THis will load the Url, the html content from the url itself and finaly pass it to the webview as source
        /// </summary>
        /// <param name="config">webview with header config</param>
        public static async Task LoadUrlWithHeaders(WebViewConfig config)
        {
            try
            {
                //// 1.create a normal http request
                HttpClient httpClient = new HttpClient(new HttpClientHandler() { });
                HttpRequestMessage request = new HttpRequestMessage
                {
                    RequestUri = new Uri(config.Url),
                    Method = HttpMethod.Get
                };
                //// 2.add headers in the request
                foreach (var header in config.Headers)
                {
                    // HttpRequestHeaders.Add throws FormatException for names or values it
                    // rejects.
                    request.Headers.Add(header.Key, header.Value);
                }
                //// 3.get the html content from the Server and finally pass it to the webview
                string htmlbody = await(await httpClient.SendAsync(request)).Content.ReadAsStringAsync();
                config.WebView.Source = new HtmlWebViewSource
                {
                    Html = htmlbody,
                    BaseUrl = config.Url,
                };
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
        }
    }
}
