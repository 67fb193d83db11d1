/*
 * Shows a company's payroll in a watched web view. Shell sets the Company query value, which feeds
 * the view model, the page title and web-view setup. Download or export links open on the device,
 * and a page whose body reads Forbidden sends the user to login.
 */
using DocScanner.Utils;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.Labors
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public partial class Payroll : ContentPage
    {
        WebViewConfig _webviewconfig;

        /// <summary>
        /// Write-only. The view model gets the unescaped value, while the title lookup and
        /// SetWebView receive the value exactly as it arrived.
        /// </summary>
        public string Company
        {
            set
            {
                (BindingContext as ViewModels.LaborsViewModel.PayrollViewModel).Company = Uri.UnescapeDataString(value);
                Title = App.User.Companies[value];
                SetWebView(value);
            }
        }

        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Case-sensitive substring test on the whole URL, so both .../export/1 and
            // ?mode=download match. A match opens outside the app and is cancelled in the view.
            if (e.Url.Contains("download") || e.Url.Contains("export"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }

        public Payroll()
        {
            InitializeComponent();
        }

        async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            var webView = (sender as CustomWebView);
            var result = await webView.EvaluateJavaScriptAsync("document.body.innerHTML");

            // Only a body of exactly Forbidden counts as an expired session.
            if (result == "Forbidden")
            {
                DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                Shell.Current.GoToAsync("//login");
            }
        }

        private void SetWebView(string company)
        {
            // Inserted into the service's web-view URL template at its single format placeholder.
            string path = $"/mobile/labor/payslips";
            string url = string.Format(App.Service.RestUrlWebView, path);
        }
    }
}
