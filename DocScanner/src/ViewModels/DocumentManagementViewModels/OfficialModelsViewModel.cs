/*
 * Builds the address of the official forms web page for the company received through Shell
 * navigation and exposes it as WebUrl. The Company setter passes the user's token to App.Service,
 * then formats the path into RestUrlWebView.
 */
using MvvmHelpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.DocumentManagementViewModels
{
    [QueryProperty(nameof(Company), nameof(Company))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class OfficialModelsViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // Example: token abc, MultisiteId 9 and Company 3 give
            // /mobile/documents/forms?token=abc&multisite_code=9&Company_id=3. Without MultisiteId
            // the path is /mobile/documents/forms?token=abc&Company_id=3.
            set { SetProperty(ref _company, value); IsBusy = true; _title = App.User.Companies[_company]; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/documents/forms?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/documents/forms?token=" + App.User.Token + "&Company_id=" + Company); }
        }

        public OfficialModelsViewModel()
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
