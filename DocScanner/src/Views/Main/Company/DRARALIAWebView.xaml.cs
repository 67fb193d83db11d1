/*
 * Hosts a company web page inside the app and handles a company value arriving either as a Shell
 * query parameter or through the constructor. Links containing "download" open outside the web
 * view. A page body of "Forbidden" after navigation ends in a session-expired alert and a jump to
 * login.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DocScanner.Utils;
using DocScanner.ViewModels;
using System.Net.Http;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace DocScanner.Views.Main.Company
{
    [QueryProperty("Company", "Company")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DRARALIAWebView : ContentPage
    {
        public string Company
        {
            // BindingContext must already be a DRARALIAWBViewModel; otherwise the 'as' cast yields
            // null and this assignment throws.
            set
            {
                (BindingContext as DRARALIAWBViewModel).Company = Uri.UnescapeDataString(value);
            }
        }

        WebViewConfig _webviewconfig;

        protected async void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new Uri(e.Url));
                // Cancelling stops the web view from loading the download URL itself once it has
                // been passed to the platform.
                e.Cancel = true;
            }
        }
        public DRARALIAWebView(string company)
        {
            InitializeComponent();
            Company = company;
            string url = "/mobile/erp";
            var request = string.Format(App.Service.RestUrlWebView, url);

        }

        async void WebView_OnNavigated(System.Object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            
            // Only an exact match on the whole body markup counts, so a body with any extra markup
            // around "Forbidden" is not treated as expired.
            if (await(sender as CustomWebView).EvaluateJavaScriptAsync("document.body.innerHTML") == "Forbidden")
            {

                await DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                // The "//" prefix makes this an absolute Shell route, replacing the current
                // navigation stack with the login page.
                await Xamarin.Forms.Shell.Current.GoToAsync("//login");
            }
        }
    }
}
