/*
 * Shows correction documents in a WebView on a Shell page, reached with a Company query parameter.
 * Setting Company updates the view model with the unescaped value, titles the page from the user's
 * company map and calls SetWebView. The navigation handlers pass download links to the device and
 * return to login when a page body is exactly "Forbidden".
 */
using DocScanner.Utils;
using DocScanner.ViewModels.BillingsViewModel.DocumentsViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.Billings.Document
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public partial class Corrections : ContentPage
    {
        WebViewConfig _webviewconfig;

        public string Company
        {
            // The raw value is the key for the title lookup, while the view model gets the
            // unescaped form.
            set
            {

                (BindingContext as CorrectionsViewModel).Company = System.Uri.UnescapeDataString(value);
                Title = App.User.Companies[value];
                SetWebView(value);
            }
        }
        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Any URL containing "download" counts, and the match is case-sensitive.
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new System.Uri(e.Url));
                e.Cancel = true;
            }
        }

        public Corrections()
        {
            InitializeComponent();
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Runs after each load and reads the body's HTML, so only a body of exactly
            // "Forbidden" triggers the alert and redirect.
            if (await (sender as WebView).EvaluateJavaScriptAsync("document.body.innerHTML") == "Forbidden")
            {
                // Both tasks are discarded, so the route change starts without waiting for the
                // alert to close.
                _ = DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                _ = Shell.Current.GoToAsync("//login");
            }
        }

        void SetWebView(string company)
        {
            var endpoint = $"/mobile/billing/documents/rectifies";
            string result = string.Format(App.Service.RestUrlWebView, endpoint);
        }
    }
}
