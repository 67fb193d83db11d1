/*
 * Displays the billing series configuration page in a web view for the company passed as a Shell
 * query parameter. Setting Company updates the view model and title and builds the page address
 * from a fixed path. Download links leave the app through the system handler, and a page body of
 * Forbidden sends the user back to login.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using DocScanner.Utils;
using DocScanner.ViewModels.BillingsViewModel.ConfigurationViewModels;

namespace DocScanner.Views.Main.Company.Billings.Configurations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]

    public partial class Series : ContentPage
    {
        private WebViewConfig _webviewconfig;

        public string Company
        {
            set
            {
                ((SeriesViewModel)BindingContext).Company = Uri.UnescapeDataString(value);
                // The raw query value indexes the user's companies for the title, while the view
                // model gets the unescaped form.
                Title = App.User.Companies[value];
                SetWebView(value);
            }
        }


        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }

        public Series()
        {
            InitializeComponent();
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            string html = await (sender as Xamarin.Forms.WebView).EvaluateJavaScriptAsync("document.body.innerHTML");
            if (html == "Forbidden")
            {
                DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                Shell.Current.GoToAsync("//login");

            }
        }

        private void SetWebView(string company)
        {
            string path = "/mobile/billing/configuration/series";
            string url = string.Format(App.Service.RestUrlWebView, path);
        }
    }
}
