/*
 * Shows a company's wage-gap view in a web view. Shell supplies the Company query value, which
 * sets the view model, the title and web-view setup. Download links leave the in-app view for the
 * device, and a page whose body reads Forbidden triggers a session-expired alert and navigation to
 * login.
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
    public partial class WageGap : ContentPage
    {
        WebViewConfig _webviewconfig;

        /// <summary>
        /// Shell invokes this setter with the query value. The unescaped form goes to the view
        /// model, and the raw form keys the title lookup.
        /// </summary>
        public string Company
        {
            set
            {
                (BindingContext as ViewModels.LaborsViewModel.WageGapViewModel).Company = Uri.UnescapeDataString(value);
                Title = App.User.Companies[value];
                SetWebView(value);
            }
        }

        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Any URL containing download, with exact casing, is opened externally and its in-view
            // navigation cancelled.
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }

        public WageGap()
        {
            InitializeComponent();
        }

        async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            var webView = (sender as CustomWebView);
            var result = await webView.EvaluateJavaScriptAsync("document.body.innerHTML");

            // The check runs after every completed navigation and compares the whole body text
            // with Forbidden.
            if (result == "Forbidden")
            {
                DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                Shell.Current.GoToAsync("//login");
            }
        }

        private void SetWebView(string company)
        {
            // Filled into RestUrlWebView's placeholder to form the page address.
            string path = $"/mobile/labor/wage-gap";
            string url = string.Format(App.Service.RestUrlWebView, path);
        }
    }
}
