/*
 * Shell page for the company billing configuration, built like its sibling pages. The Company
 * query value drives the view model, the page title and SetWebView. Download links leave the web
 * view for the device. A "Forbidden" page body ends the session by routing to login.
 */
using DocScanner.ViewModels.BillingsViewModel.ConfigurationViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.Billings.Configurations
{
    [XamlCompilation(XamlCompilationOptions.Compile), QueryProperty(nameof(Company), nameof(Company))]
    public partial class Business : ContentPage
    {
        private Utils.WebViewConfig _webviewconfig;

        public string Company
        {
            set
            {
                (BindingContext as BusinessViewModel).Company = Uri.UnescapeDataString(value);
                // The title lookup uses the value as received as the key into App.User.Companies,
                // not its unescaped form.
                Title                                         = App.User.Companies[value];
                SetWebView(value);
            }
        }
        
        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // This is a case-sensitive substring test over the whole URL, so a query such as
            // "?download=1" also matches.
            if (e.Url.Contains("download")) 
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }
     
        public Business()
        {
            InitializeComponent();
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            var webView = (sender as WebView);

            var result = await webView.EvaluateJavaScriptAsync("document.body.innerHTML");

            if (result == "Forbidden")
            {
                DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                Shell.Current.GoToAsync("//login");
            }
        }

        private void SetWebView(string company)
        {
            var path  = "/mobile/billing/configuration/company";

            string.Format(App.Service.RestUrlWebView,
                          path);
        }
    }
}
