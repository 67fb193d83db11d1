/*
 * Builds the address of the shared-directories web page for the company set on Company and exposes
 * it as WebUrl. The setter passes the user's token to App.Service, then formats the path into
 * RestUrlWebView.
 */
using MvvmHelpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.DocumentManagementViewModels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class SharedDocumentsViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // Token and multisite_code are read from App.User each time Company is assigned. For
            // Company 7 with no MultisiteId the path is
            // /mobile/documents/shared-directories?token=<token>&Company_id=7.
            set { SetProperty(ref _company, value); IsBusy = true; _title = App.User.Companies[_company]; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/documents/shared-directories?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/documents/shared-directories?token=" + App.User.Token + "&Company_id=" + Company); }
        }

        public SharedDocumentsViewModel()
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
