/*
 * Shows a company's balance inside a web view, opened by Shell navigation with the company as a
 * query parameter. The Company setter feeds the view model and page title and builds the web
 * address. Navigation events route download links outside the app and return to login when the
 * body text is Forbidden.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DocScanner.Utils;
using DocScanner.ViewModels.AccountingViewModels;

namespace DocScanner.Views.Main.Company.Accountings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]

    public partial class Balance : ContentPage {
        private WebViewConfig _webviewconfig;

        public string Company
        {
            set
            {
                ((BalanceViewModel)BindingContext).Company = Uri.UnescapeDataString(value);
                Title = App.User.Companies[value];
                SetWebView(value);
            }
        }


        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Any URL containing "download", matched case-sensitively, opens in the system handler
            // and the in-view load is cancelled; a relative or malformed URL makes new Uri throw.
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }

        public Balance()
        {
            InitializeComponent();
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            string html = await (sender as Xamarin.Forms.WebView).EvaluateJavaScriptAsync("document.body.innerHTML");
            if (html == "Forbidden")
            {
                DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                Shell.Current.GoToAsync("//login");

            }
        }

        private void SetWebView(string company)
        {
            string path = "/mobile/accounting/balance";
            string url = string.Format(App.Service.RestUrlWebView, path);
        }
    }
}
