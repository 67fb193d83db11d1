/*
 * Shows a company's labor cost allocation page in a web view. The Company query value from Shell
 * navigation sets the view model, the title from App.User.Companies and the web page path.
 * Download and export URLs go to the device rather than the web view. A page whose body is exactly
 * "Forbidden" raises a session-expired alert and returns to the login route.
 */
using System;
using DocScanner.Properties;
using DocScanner.Utils;
using DocScanner.ViewModels.LaborsViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.Labors
{
    [QueryProperty("Company", "Company")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CostAllocation : ContentPage
    {
        private WebViewConfig _webviewconfig;

        public string Company
        {
            // The cast needs BindingContext to be a CostAllocationViewModel. Only the view model
            // receives the unescaped value; the title and SetWebView use the raw one.
            set
            {
                ((CostAllocationViewModel)this.BindingContext).Company =
                        Uri.UnescapeDataString(value);
                this.Title = App.User.Companies[value];
                this.SetWebView(value);
            }
        }

        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Either word anywhere in the URL, matched case-sensitively, cancels in-view
            // navigation, so "/report/export?id=3" opens externally.
            if (e.Url.Contains("download") || e.Url.Contains("export"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }

        public CostAllocation()
        {
            InitializeComponent();
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            var response = await ((Utils.CustomWebView)sender).EvaluateJavaScriptAsync("document.body.innerHTML");

            // The body HTML must equal "Forbidden" exactly for the session to count as expired.
            if (response == "Forbidden")
            {
                DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                Shell.Current.GoToAsync("//login");
            }
        }

        private void SetWebView(string company)
        {
            string currentPage = $"/mobile/labor/cost-allocation";
            // RestUrlWebView acts as a format string whose {0} receives this path.
            string mobileUrl = string.Format(App.Service.RestUrlWebView, currentPage);
        }
    }
}
