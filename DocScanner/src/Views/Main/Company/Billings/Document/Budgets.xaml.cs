/*
 * Shows budget documents in a WebView on a Shell page. Shell sets Company from the query string,
 * and the setter passes the unescaped value to the view model, titles the page from the user's
 * company map and calls SetWebView. The handlers send download links to the device and send the
 * user to login when a loaded page reads "Forbidden".
 */
using DocScanner.Utils;
using DocScanner.ViewModels.BillingsViewModel.DocumentsViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.Billings.Document
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public partial class Budgets : ContentPage
    {
        WebViewConfig _webviewconfig;

        public string Company
        {
            // BindingContext must already be a BudgetViewModel, or the cast yields null and the
            // assignment throws.
            set
            {

                (BindingContext as BudgetViewModel).Company = System.Uri.UnescapeDataString(value);
                Title = App.User.Companies[value];
                SetWebView(value);
            }
        }
        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new System.Uri(e.Url));
                // Cancelling keeps the WebView on its current page while the device opens the
                // link.
                e.Cancel = true;
            }
        }

        public Budgets()
        {
            InitializeComponent();
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            if (await (sender as WebView).EvaluateJavaScriptAsync("document.body.innerHTML") == "Forbidden")
            {
                _ = DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                _ = Shell.Current.GoToAsync("//login");
            }
        }
        void SetWebView(string company)
        {
            var endpoint = $"/mobile/billing/documents/budgets";
            string result = string.Format(App.Service.RestUrlWebView, endpoint);
        }
    }
}
