/*
 * Receives a company id from the Shell query string and, on set, marks the view model busy, caches
 * the company's display name in a private field and passes App.User.Token to App.Service.
 */
using MvvmHelpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels
{
    [QueryProperty(nameof(Company), nameof(Company))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class AddViewModel : BaseViewModel
    {
        string _company;
        string _weburl;
        string _title;

        public string Company
        {
            get
            {
                return _company;
            }
            set
            {
                SetProperty(ref _company, value);
                IsBusy = true;
                // Stored in _title, not the bindable Title.
                _title = App.User.Companies[_company];
                App.Service.InsertToken(App.User.Token);
            }
        }

        public AddViewModel()
        {
        }
    }
}
