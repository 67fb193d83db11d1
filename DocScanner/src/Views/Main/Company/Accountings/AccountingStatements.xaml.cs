/*
 * Shows a company's accounting records inside a web view, reached through Shell navigation that
 * passes the company as a query parameter. Setting Company updates the view model and title, then
 * builds the page address. Navigation handlers hand download links to the system and send the user
 * to login once the page body reads Forbidden.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DocScanner.Utils;
using DocScanner.ViewModels.AccountingViewModels;

namespace DocScanner.Views.Main.Company.Accountings {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]

    public partial class AccountingStatements : ContentPage {
        private WebViewConfig _webviewconfig;

        public string Company
        {
            // Runs after the constructor, so the XAML must already have set BindingContext to this
            // view model type, or the cast throws.
            set
            {
                ((AccountingStatementsViewModel)BindingContext).Company = Uri.UnescapeDataString(value);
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

        public AccountingStatements()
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
            string path = "/mobile/accounting/accounting-records";
            // The path fills the {0} slot of the service's web view URL format.
            string url = string.Format(App.Service.RestUrlWebView, path);
        }
    }
}
