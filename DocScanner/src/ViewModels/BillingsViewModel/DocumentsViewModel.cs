/*
 * Menu for billing documents. Shell fills Company from the query string, and its setter sets Title
 * from App.User.Companies. Three commands take a company value as their parameter and navigate to
 * the budgets, corrections or invoices route, with that value in the Company query string.
 */
using MvvmHelpers;
using MvvmHelpers.Commands;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.BillingsViewModel
{
    [QueryProperty(nameof(Company), nameof(Company))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class DocumentsViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // The value is stored before the Title lookup, so Company keeps the new value even if
            // the lookup throws.
            set { SetProperty(ref _company, value); Title = App.User.Companies[_company]; IsBusy = true; }
        }
        public ICommand BudgetCommand { get; set; }
        public ICommand CorrectionsCommand { get; set; }
        public ICommand InvoicesCommand { get; set; }
        public DocumentsViewModel()
        {
            // The commands navigate with the command parameter, not with the Company property. The
            // view must pass the company explicitly, for example by binding CommandParameter to
            // Company.
            BudgetCommand = new AsyncCommand<string>((Company) => GoToBud(Company));
            CorrectionsCommand = new AsyncCommand<string>((Company) => GoToCo(Company));
            InvoicesCommand = new AsyncCommand<string>((Company) => GoToFa(Company));
        }
        public async Task GoToBud(string Company)
        {
            // Example: Company 12 gives budgets?Company=12. The route name must be registered with
            // Shell, and BudgetViewModel receives the value through its QueryProperty.
            var route = "budgets?Company=" + Company;
            await Shell.Current.GoToAsync(route);
        }
        public async Task GoToCo(string Company)
        {
            var route = "corrections?Company=" + Company;
            await Shell.Current.GoToAsync(route);
        }
        public async Task GoToFa(string Company)
        {
            var route = "invoices?Company=" + Company;
            await Shell.Current.GoToAsync(route);
        }

        private string _company;
        private string _weburl;
        private string _title;
    }
}
