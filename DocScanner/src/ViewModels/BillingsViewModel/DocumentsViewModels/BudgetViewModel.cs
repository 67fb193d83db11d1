/*
 * Builds the address of the budgets web page for the company received through Shell navigation and
 * exposes it as WebUrl. The Company setter passes the user's token to App.Service, then formats
 * the path into RestUrlWebView.
 */
using MvvmHelpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.BillingsViewModel.DocumentsViewModels
{
    [QueryProperty(nameof(Company), nameof(Company))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class BudgetViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // Example: token abc, MultisiteId 5 and Company 12 give
            // /mobile/billing/documents/budgets?token=abc&multisite_code=5&Company_id=12; with no
            // MultisiteId the multisite_code pair is dropped.
            set { SetProperty(ref _company, value); IsBusy = true; _title = App.User.Companies[_company]; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/billing/documents/budgets?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/billing/documents/budgets?token=" + App.User.Token + "&Company_id=" + Company); }
        }
        public BudgetViewModel()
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
