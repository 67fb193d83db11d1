/*
 * Shows invoice documents in a WebView on a Shell page whose Company comes from the query string.
 * The setter hands the unescaped company to the view model, takes the title from the user's
 * company map and calls SetWebView. Download links open through the device instead of the WebView,
 * and a page reading "Forbidden" triggers a session alert and a return to login.
 */
using DocScanner.Utils;
using DocScanner.ViewModels.BillingsViewModel.DocumentsViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.Billings.Document
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public partial class Invoices : ContentPage
    {
        WebViewConfig _webviewconfig;

        public string Company
        {
            // Needs BindingContext to be an InvoicesViewModel; any other value makes the cast null
            // and the assignment throws.
            set
            {

                (BindingContext as InvoicesViewModel).Company = System.Uri.UnescapeDataString(value);
                Title = App.User.Companies[value];
                SetWebView(value);
            }
        }
        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new System.Uri(e.Url));
                e.Cancel = true;
            }
        }

        public Invoices()
        {
            InitializeComponent();
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Compares the whole body HTML, so extra markup around "Forbidden" does not match.
            if (await (sender as WebView).EvaluateJavaScriptAsync("document.body.innerHTML") == "Forbidden")
            {
                _ = DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                _ = Shell.Current.GoToAsync("//login");
            }
        }
        void SetWebView(string company)
        {
            // string.Format substitutes this path into App.Service.RestUrlWebView.
            var endpoint = $"/mobile/billing/documents/invoices";
            string result = string.Format(App.Service.RestUrlWebView, endpoint);
        }
    }
}
