/*
 * Builds the address of the wage-gap web page for the company set on Company and exposes it as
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
    public class WageGapViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // Example: token abc, MultisiteId 8 and Company 1 give
            // /mobile/labor/wage-gap?token=abc&multisite_code=8&Company_id=1; without MultisiteId
            // only token and Company_id remain.
            set { SetProperty(ref _company, value); IsBusy = true; _title = App.User.Companies[_company]; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/labor/wage-gap?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/labor/wage-gap?token=" + App.User.Token + "&Company_id=" + Company); }
        }

        public WageGapViewModel()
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
