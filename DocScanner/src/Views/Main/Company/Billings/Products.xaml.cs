/*
 * Shows the company's billing products in a WebView on a Shell page. Shell assigns Company from
 * the query string, and the setter stores the unescaped value in the view model, sets the title
 * from the user's company map and calls SetWebView. Links containing "download" open through the
 * device, and a body reading "Forbidden" leads to an alert and the login route.
 */
using DocScanner.Utils;
using DocScanner.ViewModels.BillingsViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.Billings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public partial class Products : ContentPage
    {
        WebViewConfig _webviewconfig;

        public string Company
        {
            // The cast requires a ProductsViewModel as BindingContext, else it is null and the
            // assignment throws.
            set
            {

                (BindingContext as ProductsViewModel).Company = System.Uri.UnescapeDataString(value);
                Title = App.User.Companies[value];
                SetWebView(value);
            }
        }
        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // The check is case-sensitive and matches "download" anywhere in the URL.
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new System.Uri(e.Url));
                e.Cancel = true;
            }
        }
        public Products()
        {
            InitializeComponent();
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Only a body that is exactly "Forbidden" triggers the alert and redirect.
            if (await (sender as WebView).EvaluateJavaScriptAsync("document.body.innerHTML") == "Forbidden")
            {
                _ = DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                _ = Shell.Current.GoToAsync("//login");
            }
        }

        void SetWebView(string company)
        {
            // The path is formatted into App.Service.RestUrlWebView.
            var endpoint = $"/mobile/billing/products";
            string result = string.Format(App.Service.RestUrlWebView, endpoint);
        }
    }
}
