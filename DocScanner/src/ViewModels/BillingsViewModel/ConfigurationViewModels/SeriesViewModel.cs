/*
 * Builds the address of the series configuration web page for the company set on Company and
 * exposes it as WebUrl. The setter passes the user's token to App.Service, then formats the path
 * into RestUrlWebView.
 */
using MvvmHelpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.BillingsViewModel.ConfigurationViewModels
{
    public class SeriesViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // App.User.Companies is indexed with the new value before the URL is built. If that
            // lookup throws, WebUrl keeps its previous value even though Company has already
            // changed.
            set { SetProperty(ref _company, value); IsBusy = true; _title = App.User.Companies[_company]; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/billing/configuration/series?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/billing/configuration/series?token=" + App.User.Token + "&Company_id=" + Company); }
        }

        public SeriesViewModel()
        {
            App.Service.InsertToken(App.User.Token);
        }

        public string WebUrl
        {
            get { return _weburl; }
            set { SetProperty(ref _weburl, value); IsBusy = true; }
        }

        private string _company;
        private string _weburl;
        private string _title;
    }

}
