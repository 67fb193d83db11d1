/*
 * Builds the address of the labor scorecard web page for the company set on Company and exposes it
 * as WebUrl. The setter passes the user's token to App.Service, then formats the path into
 * RestUrlWebView.
 */
using MvvmHelpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.LaborsViewModel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class ScorecardViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // The steps here run even when SetProperty sees an unchanged value. Company 4 without
            // MultisiteId gives /mobile/labor/scorecard?token=<token>&Company_id=4.
            set { SetProperty(ref _company, value); IsBusy = true; _title = App.User.Companies[_company]; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/labor/scorecard?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/labor/scorecard?token=" + App.User.Token + "&Company_id=" + Company); }
        }

        private string _company;

        /// <summary>
        /// Passes the token as soon as the model is created, before any Company has been assigned.
        /// </summary>
        public ScorecardViewModel()
        {
            App.Service.InsertToken(App.User.Token);
        }

        public string WebUrl
        {
            get { return _weburl; }
            set { SetProperty(ref _weburl, value); IsBusy = true; }
        }

        private string _weburl;
        private string _title;

    }
}
