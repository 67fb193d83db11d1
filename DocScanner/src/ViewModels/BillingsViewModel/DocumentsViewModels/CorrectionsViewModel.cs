/*
 * Builds the address of the corrections web page, at path rectifies, for the company received
 * through Shell navigation and exposes it as WebUrl. The Company setter passes the user's token to
 * App.Service, then formats the path into RestUrlWebView.
 */
using MvvmHelpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.BillingsViewModel.DocumentsViewModels
{
    [QueryProperty(nameof(Company), nameof(Company))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class CorrectionsViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // Example: token abc, no MultisiteId and Company 12 give
            // /mobile/billing/documents/rectifies?token=abc&Company_id=12. With a MultisiteId,
            // &multisite_code=<id> comes before Company_id.
            set { SetProperty(ref _company, value); IsBusy = true; _title = App.User.Companies[_company]; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/billing/documents/rectifies?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/billing/documents/rectifies?token=" + App.User.Token + "&Company_id=" + Company); }
        }
        public CorrectionsViewModel()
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
