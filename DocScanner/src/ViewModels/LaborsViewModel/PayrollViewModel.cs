/*
 * Builds the address of the payslips web page for the company set on Company and exposes it as
 * WebUrl. The setter passes the user's token to App.Service, then formats the path into
 * RestUrlWebView.
 */
using MvvmHelpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.LaborsViewModel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class PayrollViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // Example: token abc, MultisiteId 6 and Company 2 give
            // /mobile/labor/payslips?token=abc&multisite_code=6&Company_id=2; with no MultisiteId
            // the multisite_code pair is omitted.
            set { SetProperty(ref _company, value); IsBusy = true; _title = App.User.Companies[_company]; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/labor/payslips?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/labor/payslips?token=" + App.User.Token + "&Company_id=" + Company); }
        }

        public PayrollViewModel()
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
