/*
 * Builds the address of the banks configuration web page for one company and exposes it as WebUrl.
 * Shell navigation fills Company from the query string, and its setter passes the user's token to
 * App.Service before formatting the path into RestUrlWebView.
 */
using MvvmHelpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.BillingsViewModel.ConfigurationViewModels
{
    [QueryProperty(nameof(Company), nameof(Company))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class BanksViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // Example: token abc, MultisiteId 3 and Company 5 give
            // /mobile/billing/configuration/banks?token=abc&multisite_code=3&Company_id=5. A
            // MultisiteId without a value drops the multisite_code pair.
            set { SetProperty(ref _company, value); IsBusy = true; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/billing/configuration/banks?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/billing/configuration/banks?token=" + App.User.Token + "&Company_id=" + Company); }
        }

        public BanksViewModel()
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
