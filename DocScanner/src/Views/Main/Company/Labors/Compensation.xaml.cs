/*
 * Shows a company's worker compensation page in a web view. Shell navigation supplies the company
 * through the Company query value, which sets the view model, the page title taken from
 * App.User.Companies, and the web page path. URLs containing "download" open on the device. A body
 * reading exactly "Forbidden" sends the user back to login.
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
    public partial class Compensation : ContentPage
    {
        private WebViewConfig _webviewconfig;

        public string Company
        {
            // BindingContext must already be a CompensationViewModel. The view model gets the
            // unescaped value, while the title lookup and SetWebView get the value as passed.
            set
            {
                ((CompensationViewModel)this.BindingContext).Company =
                        Uri.UnescapeDataString(value);
                this.Title = App.User.Companies[value];
                this.SetWebView(value);
            }
        }

        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // This is a case-sensitive substring test on the whole URL, so "/file?download=1"
            // matches too.
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }

        public Compensation()
        {
            InitializeComponent();
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            var response = await ((Utils.CustomWebView)sender).EvaluateJavaScriptAsync("document.body.innerHTML");

            // Only an exact match counts; surrounding whitespace or markup fails the test.
            if (response == "Forbidden")
            {
                DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                Shell.Current.GoToAsync("//login");
            }
        }

        private void SetWebView(string company)
        {
            string currentPage = $"/mobile/labor/worker-compensations";
            // The path fills the {0} placeholder of RestUrlWebView.
            string mobileUrl = string.Format(App.Service.RestUrlWebView, currentPage);
        }
    }
}
