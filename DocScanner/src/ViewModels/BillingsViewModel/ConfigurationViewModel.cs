/*
 * Menu of billing configuration sections. Each of the six commands takes a company value as its
 * command parameter and sends Shell to a section route, with that value in the Company query
 * string. The Company property is separate from the commands: setting it takes the page Title from
 * App.User.Companies and marks the model busy.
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
    public class ConfigurationViewModel : BaseViewModel
    {
        public ICommand BanksCommand { get; set; }
        public ICommand BusinessCommand { get; set; }
        public ICommand FamiliesCommand { get; set; }
        public ICommand PaymentDocumentsCommand { get; set; }
        public ICommand PaymentMethodsCommand { get; set; }
        public ICommand SeriesCommand { get; set; }
        public ConfigurationViewModel()
        {
            // The commands use the parameter passed when they run, not the Company property, so
            // whatever the view binds as CommandParameter decides which company is opened.
            BanksCommand = new AsyncCommand<string>((Company) => GoToB(Company));
            BusinessCommand = new AsyncCommand<string>((Company) => GoToBu(Company));
            FamiliesCommand = new AsyncCommand<string>((Company) => GoToFa(Company));
            PaymentDocumentsCommand = new AsyncCommand<string>((Company) => GoToPd(Company));
            PaymentMethodsCommand = new AsyncCommand<string>((Company) => GoToPm(Company));
            SeriesCommand = new AsyncCommand<string>((Company) => GoToS(Company));
        }
        public string Company
        {
            get { return _company; }
            // Title is looked up only after the new value is stored; if the App.User.Companies
            // lookup throws, IsBusy is not set.
            set { SetProperty(ref _company, value); Title = App.User.Companies[_company]; IsBusy = true; }
        }
        public async Task GoToB(string Company)
        {
            // Example: Company 12 gives the relative route banks?Company=12. GoToAsync needs that
            // route name registered with Shell, and the target page reads Company through its
            // QueryProperty.
            var route = "banks?Company=" + Company;
            await Shell.Current.GoToAsync(route);
        }
        public async Task GoToBu(string Company)
        {
            var route = "business?Company=" + Company;
            await Shell.Current.GoToAsync(route);
        }
        public async Task GoToFa(string Company)
        {
            var route = "families?Company=" + Company;
            await Shell.Current.GoToAsync(route);
        }
        public async Task GoToPd(string Company)
        {
            var route = "paymentdocuments?Company=" + Company;
            await Shell.Current.GoToAsync(route);
        }
        public async Task GoToPm(string Company)
        {
            var route = "paymentmethods?Company=" + Company;
            await Shell.Current.GoToAsync(route);
        }
        public async Task GoToS(string Company)
        {
            var route = "series?Company=" + Company;
            await Shell.Current.GoToAsync(route);
        }

        private string _company;
        private string _weburl;
        private string _title;
    }
}
