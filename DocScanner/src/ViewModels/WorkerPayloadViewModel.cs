/*
 * Builds the web-view address for the worker's payslips page. The company arrives through Shell
 * navigation, and setting it looks up the company in App.User.Companies, inserts the user token
 * into App.Service again, and composes WebUrl from the App.Service.RestUrlWebView format string.
 * The multisite_code parameter is included only when the user has a multisite id.
 */
using MvvmHelpers;
using Microsoft.AppCenter.Crashes;
using DocScanner.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels
{
    /// <summary>
    /// Shell copies the Company query parameter of the navigation route into Company, which
    /// triggers the URL build below.
    /// </summary>
    [QueryProperty(nameof(Company), nameof(Company))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class WorkerPayloadViewModel : BaseViewModel
    {
        private string _company;
        
        private string _weburl;

        private string _title;

        public string Company
        {
            get => _company;
            set
            {
                SetProperty(ref _company, value);
                IsBusy = true;
               
                _title = App.User.Companies[_company];

                App.Service.InsertToken(App.User.Token);
                // Example: with token abc, MultisiteId 7 and Company 12, the path is
                // /mobile/labor/mypayslips?token=abc&multisite_code=7&Company_id=12. Without a
                // MultisiteId, the multisite_code part is left out.
                WebUrl = App.User.MultisiteId != null ?
                    string.Format(App.Service.RestUrlWebView, "/mobile/labor/mypayslips?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId + "&Company_id=" + Company) :
                    string.Format(App.Service.RestUrlWebView, "/mobile/labor/mypayslips?token=" + App.User.Token + "&Company_id=" + Company);
                
            }
        }
        
        public string WebUrl
        {
            get => _weburl;
            set
            {
                SetProperty(ref _weburl, value);
                IsBusy = true;
            }
        }

        public WorkerPayloadViewModel()
        {
            App.Service.InsertToken(App.User.Token);
        }
    }
}
