/*
 * Turns the company received through Shell navigation into the address of an accounting-records
 * web page and exposes it as WebUrl for binding. The Company setter first passes the user's token
 * to App.Service, then formats the page path into App.Service.RestUrlWebView.
 */
using MvvmHelpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.AccountingViewModels
{
    [QueryProperty(nameof(Company), nameof(Company))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class AccountingStatementsViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // Every step here runs even when SetProperty sees no change. Example: token abc,
            // MultisiteId 7 and Company 12 give
            // /mobile/accounting/accounting-records?token=abc&multisite_code=7&Company_id=12; with
            // no MultisiteId the multisite_code pair is left out.
            set { SetProperty(ref _company, value); IsBusy = true; _title = App.User.Companies[_company]; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/accounting/accounting-records?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/accounting/accounting-records?token=" + App.User.Token + "&Company_id=" + Company); }
        }
        public AccountingStatementsViewModel()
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
