/*
 * Shows a company's analytical invoices in a web view, set up by Shell through the Company query
 * parameter. Setting Company feeds the view model, the page title and the web address; navigation
 * handlers then pass download links to the system and return an expired session to login.
 */
using DocScanner.Utils;
using DocScanner.ViewModels.AccountingViewModels.InvoiceBookViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.Accountings.InvoiceBookContent
{
    [QueryProperty("Company", "Company")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnalyticalInvoices : ContentPage
    {
        private WebViewConfig _webviewconfig;

        public string Company
        {
            set
            {
                (BindingContext as AnalyticalInvoicesViewModel).Company = Uri.UnescapeDataString(value);
                // The title lookup keys on the raw query value, not the unescaped one given to the
                // view model.
                Title = App.User.Companies[value];
                SetWebView(value);
            }
        }

        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Case-sensitive substring test, so a URL like .../report/download?id=7 opens outside
            // the app and the web view stays put.
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }
        public AnalyticalInvoices()
        {
            InitializeComponent();
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            WebView webView = sender as WebView;
            string result = await webView.EvaluateJavaScriptAsync("document.body.innerHTML");

            // Only a body that is exactly the text Forbidden counts as an expired session; the
            // alert and the route change are started without awaiting.
            if (result == "Forbidden")
            {
                _ = DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                _ = Shell.Current.GoToAsync("//login");
                return;
            }
        }

        private void SetWebView(string company)
        {
            string uriPath = $"/mobile/accounting/invoices-book/analytical-invoices";

            var webUrl = string.Format(App.Service.RestUrlWebView, uriPath);
        }
    }
}
