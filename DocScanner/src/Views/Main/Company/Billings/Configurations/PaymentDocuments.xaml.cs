/*
 * Shell page for the payment documents billing configuration, which receives its company through
 * the Company query parameter. The setter fills PaymentDocumentsViewModel with the unescaped
 * company, sets the title from App.User.Companies and calls SetWebView. URLs containing "download"
 * open through the device. A "Forbidden" body after a load shows a session-expired alert and
 * returns to login.
 */
using DocScanner.ViewModels.BillingsViewModel.ConfigurationViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.Billings.Configurations
{
    [XamlCompilation(XamlCompilationOptions.Compile), QueryProperty(nameof(Company), nameof(Company))]
    public partial class PaymentDocuments : ContentPage
    {
        private Utils.WebViewConfig _webviewconfig;

        public string Company
        {
            set
            {
                (BindingContext as PaymentDocumentsViewModel).Company = Uri.UnescapeDataString(value);
                Title                                                 = App.User.Companies[value];
                SetWebView(value);
            }
        }
        
        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.Contains("download")) 
            {
                // Device.OpenUri hands the link to the platform, so the download happens outside
                // the web view.
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }
     
        public PaymentDocuments()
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
                // The "//" prefix makes this an absolute Shell route, which replaces the
                // navigation stack rather than pushing login above this page.
                Shell.Current.GoToAsync("//login");
            }
        }

        private void SetWebView(string company)
        {
            var path  = "/mobile/billing/configuration/pay-documents";

            string.Format(App.Service.RestUrlWebView,
                          path);
        }
    }
}
