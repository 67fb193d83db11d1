/*
 * Hosts a company's worker payload web content and hands "download" URLs to the device. Company
 * can come from the constructor or from the Shell "Company" query value, and both reach the view
 * model unescaped. After each page load, a body of exactly "Forbidden" shows a session-expired
 * alert and routes to login.
 */
using System;
using DocScanner.Properties;
using DocScanner.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company
{
    [QueryProperty("Company", "Company")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkerPayload : ContentPage
    {
        public string Company
        {
            // This only writes to the view model and sets no title. It throws unless
            // BindingContext is a WorkerPayloadViewModel.
            set
            {
                ((WorkerPayloadViewModel)this.BindingContext).Company =
                        Uri.UnescapeDataString(value);
            }
        }

        protected async void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // The substring match is case-sensitive, and a match stops the web view from loading
            // the URL.
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }

        public WorkerPayload(string company)
        {
            InitializeComponent();
            // This runs after InitializeComponent because the setter casts BindingContext.
            this.Company = company;
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            var response = await ((Utils.CustomWebView)sender).EvaluateJavaScriptAsync("document.body.innerHTML");

            // The exact comparison means any extra text or tags in the body skip the redirect.
            if (response == "Forbidden")
            {
                DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                Shell.Current.GoToAsync("//login");
            }
        }
    }
}
