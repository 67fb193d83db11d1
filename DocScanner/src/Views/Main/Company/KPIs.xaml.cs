using System;
using DocScanner.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KPIs : ContentPage
    {
        public KPIs(string company)
        {
            InitializeComponent();
            ((KPIsViewModel)BindingContext).Company = company;
            Title = App.User.Companies[company];
        }

        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }

        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            if (await ((Utils.CustomWebView)sender).EvaluateJavaScriptAsync("document.body.innerHTML") == "Forbidden")
            {
                await DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
                await Shell.Current.GoToAsync("//login");
            }
        }
    }
}
