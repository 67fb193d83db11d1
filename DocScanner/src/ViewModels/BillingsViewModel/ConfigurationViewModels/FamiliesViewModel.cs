/*
 * Builds the address of the families configuration web page for the company set on Company and
 * exposes it as WebUrl. The setter first passes the user's token to App.Service, then formats the
 * path into RestUrlWebView.
 */
using MvvmHelpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.BillingsViewModel.ConfigurationViewModels
{
    public class FamiliesViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // Only the query string varies. With token abc, MultisiteId 2 and Company 9 it is
            // ?token=abc&multisite_code=2&Company_id=9; otherwise it is ?token=abc&Company_id=9.
            set { SetProperty(ref _company, value); IsBusy = true; _title = App.User.Companies[_company]; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/billing/configuration/families?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/billing/configuration/families?token=" + App.User.Token + "&Company_id=" + Company); }
        }

        public FamiliesViewModel()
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
