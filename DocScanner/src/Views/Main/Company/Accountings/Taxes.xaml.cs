/*
 * Presents a company's tax data in a web view, with the company passed in by Shell as the Company
 * query parameter. The setter fills the view model, the title and the web address in that order.
 * Links containing download leave the app through the device, and a page whose body reads
 * Forbidden ends in a session-expired alert and a return to login.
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
    public partial class Taxes : ContentPage
    {
        private WebViewConfig _webviewconfig;

        public string Company
        {
            set
            {
                (BindingContext as TaxesViewModel).Company = Uri.UnescapeDataString(value);
                // The title comes from the user's companies, keyed by the raw query value.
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

        public Taxes()
        {
            InitializeComponent();
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            WebView webView = sender as WebView;
            string result = await webView.EvaluateJavaScriptAsync("document.body.innerHTML");

            if (result == "Forbidden")
            {
                // Alert and navigation are both started without awaiting, one right after the
                // other.
                _ = DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                _ = Shell.Current.GoToAsync("//login");
                return;
            }
        }

        private void SetWebView(string company)
        {
            string uriPath = $"/mobile/accounting/taxes";

            // string.Format substitutes the taxes path for any {0} in the service's URL template.
            var webUrl = string.Format(App.Service.RestUrlWebView, uriPath);
        }
    }
}
