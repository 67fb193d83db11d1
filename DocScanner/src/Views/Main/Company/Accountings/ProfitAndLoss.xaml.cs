/*
 * Hosts the profit and loss view for one company, opened by Shell with a Company query parameter.
 * Its setter updates the view model, takes the title from the user's company map and builds the
 * web address; two web view handlers divert download links to the system and send an expired
 * session to the login route.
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
    public partial class ProfitAndLoss : ContentPage
    {
        private WebViewConfig _webviewconfig;

        public string Company
        {
            set
            {
                (BindingContext as ProfitAndLossViewModel).Company = Uri.UnescapeDataString(value);
                // Looked up with the escaped query value, while the view model gets the unescaped
                // form.
                Title = App.User.Companies[value];
                SetWebView(value);
            }
        }


        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Any URL containing download, matched case-sensitively, is opened by the device and
            // the in-page navigation is cancelled.
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }

        public ProfitAndLoss()
        {
            InitializeComponent();
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            WebView webView = sender as WebView;
            string result = await webView.EvaluateJavaScriptAsync("document.body.innerHTML");

            // The page body is read after each navigation; the exact text Forbidden triggers the
            // alert and the jump to //login, neither of them awaited.
            if (result == "Forbidden")
            {
                _ = DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                _ = Shell.Current.GoToAsync("//login");
                return;
            }
        }

        private void SetWebView(string company)
        {
            string uriPath = $"/mobile/accounting/profit-and-loss";

            var webUrl = string.Format(App.Service.RestUrlWebView, uriPath);
        }
    }
}
