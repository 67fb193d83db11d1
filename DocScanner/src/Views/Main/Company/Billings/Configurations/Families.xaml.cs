/*
 * Shell page for the product families billing configuration, fed by the Company query parameter.
 * Its setter passes the unescaped company to FamiliesViewModel, looks up the title and calls
 * SetWebView. Navigation to URLs containing "download" is cancelled and handed to the device. Each
 * finished load is checked for a "Forbidden" body, which sends the user to login.
 */
using DocScanner.ViewModels.BillingsViewModel.ConfigurationViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.Billings.Configurations
{
    [XamlCompilation(XamlCompilationOptions.Compile), QueryProperty(nameof(Company), nameof(Company))]
    public partial class Families : ContentPage
    {
        private Utils.WebViewConfig _webviewconfig;

        public string Company
        {
            set
            {
                (BindingContext as FamiliesViewModel).Company = Uri.UnescapeDataString(value);
                Title                                         = App.User.Companies[value];
                SetWebView(value);
            }
        }
        
        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.Contains("download")) 
            {
                Device.OpenUri(new Uri(e.Url));
                // Cancelling stops the web view from loading the link itself once the device has
                // been asked to open it.
                e.Cancel = true;
            }
        }
     
        public Families()
        {
            InitializeComponent();
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            var webView = (sender as WebView);

            var result = await webView.EvaluateJavaScriptAsync("document.body.innerHTML");

            // The check runs after every completed navigation, and only a body exactly equal to
            // "Forbidden" triggers the alert and redirect.
            if (result == "Forbidden")
            {
                DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                Shell.Current.GoToAsync("//login");
            }
        }

        private void SetWebView(string company)
        {
            var path  = "/mobile/billing/configuration/families";

            string.Format(App.Service.RestUrlWebView,
                          path);
        }
    }
}
