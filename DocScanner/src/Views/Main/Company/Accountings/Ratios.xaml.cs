/*
 * Displays financial ratios for the company chosen through Shell's Company query parameter.
 * Assigning Company sets the view model value, the page title from the user's companies and the
 * web address, which string.Format builds from the ratios path and the service's URL template.
 * Navigation handlers hand downloads to the device and treat a Forbidden body as an expired
 * session.
 */
using DocScanner.ViewModels;
using DocScanner.ViewModels.AccountingViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using DocScanner.Utils;

namespace DocScanner.Views.Main.Company.Accountings
{
    [QueryProperty("Company", "Company")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Ratios : ContentPage
    {
        private WebViewConfig _webviewconfig;

        public string Company
        {
            set
            {
                (BindingContext as RatiosViewModel).Company = Uri.UnescapeDataString(value);
                // Keyed by the query value as received, before unescaping.
                Title = App.User.Companies[value];
                SetWebView(value);
            }
        }

        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Matches download anywhere in the URL, case-sensitively; the link opens through the
            // device and the web view does not follow it.
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }

        public Ratios()
        {
            InitializeComponent();
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            WebView webView = sender as WebView;
            string result = await webView.EvaluateJavaScriptAsync("document.body.innerHTML");

            // Anything other than the exact body text Forbidden leaves the page as loaded.
            if (result == "Forbidden")
            {
                _ = DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                _ = Shell.Current.GoToAsync("//login");
                return;
            }
        }

        private void SetWebView(string company)
        {
            string uriPath = $"/mobile/accounting/ratios";

            var webUrl = string.Format(App.Service.RestUrlWebView, uriPath);
        }
    }
}
