/*
 * Shell view models for a company's accounting screens, each taking the company key from the
 * Company query parameter. The balance, profit-and-loss, ratios and taxes models share one
 * pattern. Setting Company looks up the company's display name in App.User.Companies and
 * re-inserts the user's token into App.Service. It then builds WebUrl by formatting
 * App.Service.RestUrlWebView with a path that carries the token, an optional multisite code and
 * the company. The invoice book model instead exposes three commands that navigate to the
 * analytical, purchase and sales invoice routes.
 */
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

using MvvmHelpers;
using MvvmHelpers.Commands;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.AccountingViewModels
{
    /// <summary>
    /// QueryProperty copies the Company query parameter of the Shell route into the Company
    /// property, which runs its setter.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public class BalanceViewModel : BaseViewModel
    {
        private string _company;
        private string _weburl;
        private string _title;

        public string Company { get => _company; set 
            {
                // SetProperty goes first because the name lookup and the URL both read the stored
                // company.
                SetProperty(ref _company, value);
                IsBusy = true;
                // Written to the private field directly, so no change notification is raised for
                // it.
                _title = App.User.Companies[_company];
                App.Service.InsertToken(App.User.Token);
                // With token T, MultisiteId 3 and company 5 the path is
                // /mobile/accounting/balance?token=T&multisite_code=3&Company_id=5; without a
                // multisite id the multisite_code pair is left out.
                WebUrl = App.User.MultisiteId.HasValue ? string.Format(App.Service.RestUrlWebView, "/mobile/accounting/balance?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : string.Format(App.Service.RestUrlWebView, "/mobile/accounting/balance?token=" + App.User.Token + "&Company_id=" + Company); 
            }
        }

        public string WebUrl { get => _weburl; set 
            {
                SetProperty(ref _weburl, value);
                // IsBusy is set on every assignment, even when SetProperty finds the value
                // unchanged, because it does not check SetProperty's result.
                IsBusy = true;
            }
        }

        /// <summary>
        /// The token is inserted at construction too; the Company setter inserts it again before
        /// building each URL.
        /// </summary>
        public BalanceViewModel()
        {
            App.Service.InsertToken(App.User.Token);
        }
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public class InvoiceBookViewModel : BaseViewModel
    {
        public ICommand AnalyticalInvoicesCommand { get; set; }
        public ICommand PurchaseInvoicesCommand { get; set; }
        public ICommand SalesInvoicesCommand { get; set; }

        private string _company;
        private string _weburl;
        private string _title;
        

        /// <summary>
        /// Each command passes its string argument straight to the matching navigation method.
        /// </summary>
        public InvoiceBookViewModel()
        {
            AnalyticalInvoicesCommand = new AsyncCommand<string>(GoToAi);
            PurchaseInvoicesCommand = new AsyncCommand<string>(GoToPi);
            SalesInvoicesCommand = new AsyncCommand<string>(GoToSi);
        }

        public string Company
        {
            get => _company; set
            {
                SetProperty(ref _company, value);
                // Unlike the other models, this one sets Title with change notification and builds
                // no WebUrl.
                Title = App.User.Companies[_company];
                IsBusy = true;
            }
        }

        /// <summary>
        /// The Company parameter shadows the property, so the route uses the command argument: "5"
        /// gives ainvoices?Company=5.
        /// </summary>
        public async Task GoToAi(string Company)
        {
            var route = $"ainvoices?Company={Company}";
            await Shell.Current.GoToAsync(route);
        }

        public async Task GoToPi(string Company)
        {
            var route = $"pinvoices?Company={Company}";
            await Shell.Current.GoToAsync(route);
        }

        public async Task GoToSi(string Company)
        {
            var route = $"sinvoices?Company={Company}";
            await Shell.Current.GoToAsync(route);
        }

    }

    /// <summary>
    /// Same steps as BalanceViewModel, with the /mobile/accounting/profit-and-loss path.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public class ProfitAndLossViewModel : BaseViewModel
    {
        private string _company;
        private string _weburl;
        private string _title;

        public string Company
        {
            get => _company; set
            {
                SetProperty(ref _company, value);
                IsBusy = true;
                _title = App.User.Companies[_company];
                App.Service.InsertToken(App.User.Token);
                WebUrl = App.User.MultisiteId.HasValue ? string.Format(App.Service.RestUrlWebView, "/mobile/accounting/profit-and-loss?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : string.Format(App.Service.RestUrlWebView, "/mobile/accounting/profit-and-loss?token=" + App.User.Token + "&Company_id=" + Company);
            }
        }

        public string WebUrl
        {
            get => _weburl; set
            {
                SetProperty(ref _weburl, value);
                IsBusy = true;
            }
        }

        public ProfitAndLossViewModel()
        {
            App.Service.InsertToken(App.User.Token);
        }
    }

    /// <summary>
    /// Same steps as BalanceViewModel, with the /mobile/accounting/ratios path.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public class RatiosViewModel : BaseViewModel
    {
        private string _company;
        private string _weburl;
        private string _title;

        public string Company
        {
            get => _company; set
            {
                SetProperty(ref _company, value);
                IsBusy = true;
                _title = App.User.Companies[_company];
                App.Service.InsertToken(App.User.Token);
                WebUrl = App.User.MultisiteId.HasValue ? string.Format(App.Service.RestUrlWebView, "/mobile/accounting/ratios?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : string.Format(App.Service.RestUrlWebView, "/mobile/accounting/ratios?token=" + App.User.Token + "&Company_id=" + Company);
            }
        }

        public string WebUrl
        {
            get => _weburl; set
            {
                SetProperty(ref _weburl, value);
                IsBusy = true;
            }
        }

        public RatiosViewModel()
        {
            App.Service.InsertToken(App.User.Token);
        }
    }

    /// <summary>
    /// Same steps as BalanceViewModel, with the /mobile/accounting/taxes path.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public class TaxesViewModel : BaseViewModel
    {
        private string _company;
        private string _weburl;
        private string _title;

        public string Company
        {
            get => _company; set
            {
                SetProperty(ref _company, value);
                IsBusy = true;
                _title = App.User.Companies[_company];
                App.Service.InsertToken(App.User.Token);
                WebUrl = App.User.MultisiteId.HasValue ? string.Format(App.Service.RestUrlWebView, "/mobile/accounting/taxes?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : string.Format(App.Service.RestUrlWebView, "/mobile/accounting/taxes?token=" + App.User.Token + "&Company_id=" + Company);
            }
        }

        public string WebUrl
        {
            get => _weburl; set
            {
                SetProperty(ref _weburl, value);
                IsBusy = true;
            }
        }

        public TaxesViewModel()
        {
            App.Service.InsertToken(App.User.Token);
        }
    }
}
