/*
 * Shows a company's labor scorecard in a web view. Shell's Company query value sets the view
 * model, the title and web-view setup. Navigations whose URL contains download are handed to the
 * device, and a page whose body reads Forbidden leads back to the login route.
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
    public partial class Scorecard : ContentPage
    {
        WebViewConfig _webviewconfig;
        /// <summary>
        /// The view model gets the unescaped text, but the Companies lookup uses the raw query
        /// value as its key.
        /// </summary>
        public string Company
        {
            set
            {
                (BindingContext as ViewModels.LaborsViewModel.ScorecardViewModel).Company = Uri.UnescapeDataString(value);
                Title = App.User.Companies[value];
                SetWebView(value);
            }
        }

        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Unlike the payroll page, only download is matched here, as a case-sensitive
            // substring anywhere in the URL.
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }

        public Scorecard()
        {
            InitializeComponent();
        }

        async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            var webView = (sender as CustomWebView);
            var result = await webView.EvaluateJavaScriptAsync("document.body.innerHTML");

            // The innerHTML result must equal Forbidden exactly, so a page that merely contains
            // that word is left alone.
            if (result == "Forbidden")
            {
                DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                Shell.Current.GoToAsync("//login");
            }
        }

        private void SetWebView(string company)
        {
            // Passed as argument zero to the RestUrlWebView format string.
            string path = $"/mobile/labor/scorecard";
            string url = string.Format(App.Service.RestUrlWebView, path);
        }

    }
}
