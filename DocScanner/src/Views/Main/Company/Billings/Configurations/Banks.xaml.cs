/*
 * Shell page for the bank billing configuration that takes its company from the Company query
 * parameter. Setting Company updates the view model, then the page title, then calls SetWebView,
 * in that order. URLs containing "download" are opened outside the app. A page body of exactly
 * "Forbidden" shows a session-expired alert and routes to login.
 */
using DocScanner.ViewModels.BillingsViewModel.ConfigurationViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.Billings.Configurations
{
    [XamlCompilation(XamlCompilationOptions.Compile), QueryProperty(nameof(Company), nameof(Company))]
    public partial class Banks : ContentPage
    {
        private Utils.WebViewConfig _webviewconfig;

        public string Company
        {
            // BindingContext must already be a BanksViewModel, or the cast yields null and the
            // assignment throws. The view model gets the unescaped value, so "A%20B" arrives as "A
            // B".
            set
            {
                (BindingContext as BanksViewModel).Company    = Uri.UnescapeDataString(value);
                Title                                         = App.User.Companies[value];
                SetWebView(value);
            }
        }
        
        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.Contains("download")) 
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }
     
        public Banks()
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
            var path  = "/mobile/billing/configuration/banks";

            string.Format(App.Service.RestUrlWebView,
                          path);
        }
    }
}
