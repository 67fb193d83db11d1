/*
 * Builds the web-view address for the worker compensations page once a company is chosen. Setting
 * Company looks up its entry in App.User.Companies, inserts the user token into App.Service again,
 * and composes WebUrl from the App.Service.RestUrlWebView format string. The multisite_code
 * parameter is added only when the user has a multisite id.
 */
using MvvmHelpers;
using Microsoft.AppCenter.Crashes;
using DocScanner.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.LaborsViewModel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class CompensationViewModel : BaseViewModel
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
                // /mobile/labor/worker-compensations?token=abc&multisite_code=7&Company_id=12,
                // which is then placed into the RestUrlWebView format string.
                WebUrl = App.User.MultisiteId != null ?
                    string.Format(App.Service.RestUrlWebView, "/mobile/labor/worker-compensations?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId + "&Company_id=" + Company) :
                    string.Format(App.Service.RestUrlWebView, "/mobile/labor/worker-compensations?token=" + App.User.Token + "&Company_id=" + Company);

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

        public CompensationViewModel()
        {
            App.Service.InsertToken(App.User.Token);
        }
    }
}
