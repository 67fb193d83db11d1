/*
 * Hosts the billing payment-method configuration page in a web view for the company named by the
 * Shell query parameter. Setting Company updates the view model and title before building the page
 * address. The navigating handler diverts download links to the system, and the navigated handler
 * treats a body of Forbidden as an expired session.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using DocScanner.Utils;
using DocScanner.ViewModels.BillingsViewModel.ConfigurationViewModels;

namespace DocScanner.Views.Main.Company.Billings.Configurations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]

    public partial class PaymentMethods : ContentPage
    {
        private WebViewConfig _webviewconfig;

        public string Company
        {
            set
            {
                ((PaymentMethodsViewModel)BindingContext).Company = Uri.UnescapeDataString(value);
                Title = App.User.Companies[value];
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

        public PaymentMethods()
        {
            InitializeComponent();
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Reads the loaded page's body markup after each navigation; only an exact match with
            // Forbidden triggers the alert and the absolute route to login.
            string html = await (sender as Xamarin.Forms.WebView).EvaluateJavaScriptAsync("document.body.innerHTML");
            if (html == "Forbidden")
            {
                DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                Shell.Current.GoToAsync("//login");

            }
        }

        private void SetWebView(string company)
        {
            string path = "/mobile/billing/configuration/ways-to-pay";
            string url = string.Format(App.Service.RestUrlWebView, path);
        }
    }
}
