/*
 * Backs the accounting menu. Shell fills Company from the query string, and that in turn sets
 * Title from App.User.Companies. Each of the six commands takes a company id as its parameter and
 * routes to one report page. Every GoTo method reads one permission key from App.User.Rules. A
 * value of exactly 1 navigates to that page's route with the id appended as Company, and any other
 * value shows the NotAllowed alert instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using DocScanner.Properties;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public class AccountingViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the company id, which is a key of App.User.Companies, not its display name.
        /// </summary>
        string _company;
        Dictionary<string, int> _rules;
        public ICommand AccountingStatementsCommand { get; set; }
        public ICommand BalanceCommand { get; set; }
        public ICommand InvoiceBookCommand { get; set; }
        public ICommand ProfitAndLossCommand { get; set; }
        public ICommand RatiosCommand { get; set; }
        public ICommand TaxesCommand { get; set; }

        public AccountingViewModel()
        {
            // Each lambda's Company is the command parameter supplied by the view, not the Company
            // property, so the route uses whatever id the binding passes.
            AccountingStatementsCommand = new AsyncCommand<string>(async (Company) => await GoToAs(Company));
            BalanceCommand = new AsyncCommand<string>(async (Company) => await GoToB(Company));
            InvoiceBookCommand = new AsyncCommand<string>(async (Company) => await GoToIb(Company));
            ProfitAndLossCommand = new AsyncCommand<string>(async (Company) => await GoToPal(Company));
            RatiosCommand = new AsyncCommand<string>(async (Company) => await GoToR(Company));
            TaxesCommand = new AsyncCommand<string>(async (Company) => await GoToT(Company));
        }

        /// <summary>
        /// SetProperty runs first so the lookup reads the new id, which must already be a key of
        /// App.User.Companies for Title to be filled.
        /// </summary>
        public string Company{

            get
            {
                return _company;
            }
            set
            {
                SetProperty(ref _company, value);
                Title = App.User.Companies[_company];
                // Marks the view model busy once a company arrives; nothing in this setter clears
                // the flag again.
                IsBusy = true;                
            }
        }       
        public Dictionary<string, int> Rules
        {

            get
            {
                return _rules;
            }
            set
            {
                SetProperty(ref _rules, value);
            }
        }

        public async Task GoToAs(string Company)
        {
            // The permission check reads App.User.Rules, not the Rules property. A key missing from
            // App.User.Rules throws instead of counting as denied.
            if (App.User.Rules["accounting.accounting-records"] == 1)
            {               
                // For Company "42" this yields the relative route "astatements?Company=42", which
                // Shell pushes onto the current navigation stack.
                string ap_query = $"astatements?Company={Company}";
                await Shell.Current.GoToAsync(ap_query);
            }
            else
            {
                // The alert task is discarded, not awaited, so the method completes while the
                // alert is still open rather than when the user dismisses it.
                _ = Shell.Current.DisplayAlert(Resources.Alert, Resources.NotAllowed, Resources.OK);
            }
        }
        /// <summary>
        /// Same gate as GoToAs with the invoices-book key; allowed users go to the ibook route.
        /// </summary>
        public async Task GoToIb(string Company)
        {
            if (App.User.Rules["accounting.invoices-book"] == 1)
            {
                string ap_query = $"ibook?Company={Company}";
                await Shell.Current.GoToAsync(ap_query);
            }
            else
            {
                _ = Shell.Current.DisplayAlert(Resources.Alert, Resources.NotAllowed, Resources.OK);
            }
        }
        /// <summary>
        /// Same gate with the balance key; a granted id "42" goes to "balance?Company=42".
        /// </summary>
        public async Task GoToB(string Company)
        {
            if (App.User.Rules["accounting.balance"] == 1)
            {
                string ap_query = $"balance?Company={Company}";
                await Shell.Current.GoToAsync(ap_query);
            }
            else
            {
                _ = Shell.Current.DisplayAlert(Resources.Alert, Resources.NotAllowed, Resources.OK);
            }
        }
        /// <summary>
        /// Same gate with the profit-and-loss key; any Rules value other than 1, including 0, leads
        /// to the alert.
        /// </summary>
        public async Task GoToPal(string Company)
        {
            if (App.User.Rules["accounting.profit-and-loss"] == 1)
            {
                string ap_query = $"profitandloss?Company={Company}";
                await Shell.Current.GoToAsync(ap_query);
            }
            else
            {
                _ = Shell.Current.DisplayAlert(Resources.Alert, Resources.NotAllowed, Resources.OK);
            }
        }
        /// <summary>
        /// Same gate with the ratios key and the ratios route.
        /// </summary>
        public async Task GoToR(string Company)
        {
            if (App.User.Rules["accounting.ratios"] == 1)
            {
                string ap_query = $"ratios?Company={Company}";
                await Shell.Current.GoToAsync(ap_query);
            }
            else
            {
                _ = Shell.Current.DisplayAlert(Resources.Alert, Resources.NotAllowed, Resources.OK);
            }
        }
        /// <summary>
        /// Same gate with the taxes key and the taxes route.
        /// </summary>
        public async Task GoToT(string Company)
        {
            if (App.User.Rules["accounting.taxes"] == 1)
            {
                string ap_query = $"taxes?Company={Company}";
                await Shell.Current.GoToAsync(ap_query);
            }
            else
            {
                _ = Shell.Current.DisplayAlert(Resources.Alert, Resources.NotAllowed, Resources.OK);
            }
        }
    }
}
