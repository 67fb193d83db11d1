/*
 * Builds the address of the billing customers web page for the company set on Company and exposes
 * it as WebUrl. The user's token is passed to App.Service before the path is formatted into
 * RestUrlWebView.
 */
using MvvmHelpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.BillingsViewModel
{
    public class CustomersViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // Example: token abc, MultisiteId 1 and Company 6 give
            // /mobile/billing/customers?token=abc&multisite_code=1&Company_id=6. Without
            // MultisiteId the path ends ?token=abc&Company_id=6.
            set { SetProperty(ref _company, value); IsBusy = true; _title = App.User.Companies[_company]; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/billing/customers?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/billing/customers?token=" + App.User.Token + "&Company_id=" + Company); }
        }
        public CustomersViewModel()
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
