/*
 * Builds the address of the company configuration web page for the value set on Company and
 * exposes it as WebUrl. The setter passes the user's token to App.Service, then formats the path
 * into RestUrlWebView.
 */
using MvvmHelpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.BillingsViewModel.ConfigurationViewModels
{
    public class BusinessViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // The token and multisite_code are read from App.User at the moment Company is set. If
            // the token changes later, WebUrl is only refreshed when Company is assigned again.
            set { SetProperty(ref _company, value); IsBusy = true; _title = App.User.Companies[_company]; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/billing/configuration/company?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/billing/configuration/company?token=" + App.User.Token + "&Company_id=" + Company); }
        }

        public BusinessViewModel()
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
