/*
 * Builds the address of the ways-to-pay configuration web page for the company set on Company and
 * exposes it as WebUrl. The token is passed to App.Service before the path is formatted into
 * RestUrlWebView.
 */
using MvvmHelpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.BillingsViewModel.ConfigurationViewModels
{
    public class PaymentMethodsViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // Example: MultisiteId 4 and Company 8 give
            // ...ways-to-pay?token=<token>&multisite_code=4&Company_id=8; with no MultisiteId the
            // multisite_code pair is omitted.
            set { SetProperty(ref _company, value); IsBusy = true; _title = App.User.Companies[_company]; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/billing/configuration/ways-to-pay?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/billing/configuration/ways-to-pay?token=" + App.User.Token + "&Company_id=" + Company); }
        }

        public PaymentMethodsViewModel()
        {
            App.Service.InsertToken(App.User.Token);
        }

        public string WebUrl
        {
            get { return _weburl; }
            // Company assigns WebUrl through this setter, so each company change sets IsBusy
            // twice; nothing in this class sets it back to false.
            set { SetProperty(ref _weburl, value); IsBusy = true; }
        }

        private string _company;
        private string _weburl;
        private string _title;
    }

}
