/*
 * Builds the address of the invoices web page for the company received through Shell navigation
 * and exposes it as WebUrl. The Company setter passes the user's token to App.Service, then
 * formats the path into RestUrlWebView.
 */
using MvvmHelpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace DocScanner.ViewModels.BillingsViewModel.DocumentsViewModels
{
    [QueryProperty(nameof(Company), nameof(Company))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class InvoicesViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // Every step runs even when SetProperty finds the same value. Example: token abc,
            // MultisiteId 2 and Company 12 give
            // /mobile/billing/documents/invoices?token=abc&multisite_code=2&Company_id=12.
            set { SetProperty(ref _company, value); IsBusy = true; _title = App.User.Companies[_company]; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/billing/documents/invoices?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/billing/documents/invoices?token=" + App.User.Token + "&Company_id=" + Company); }
        }
        public InvoicesViewModel()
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
