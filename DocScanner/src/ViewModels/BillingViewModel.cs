/*
 * Routes the billing menu. Each of the four commands takes a company id as its parameter and
 * checks whether App.User.Rules["billing"] equals 1. If it does, the command navigates to its page
 * with the id as the Company query value; otherwise it shows the NotAllowed alert without awaiting
 * it. All four share the single billing key, so one permission opens or closes the whole menu.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DocScanner.Properties;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Xamarin.Forms;

namespace DocScanner.ViewModels
{
    public class BillingViewModel : BaseViewModel
    {
        string _company;
        public ICommand ConfigurationCommand { get; set; }
        public ICommand CustomersCommand { get; set; }
        public ICommand DocumentsCommand { get; set; }
        public ICommand ProductsCommand { get; set; }

        /// <summary>
        /// Command parameters are strings, so the view has to bind the company id as
        /// CommandParameter.
        /// </summary>
        public BillingViewModel()
        {
            ConfigurationCommand = new AsyncCommand<string>(async (Company) => await GoToCo(Company));
            CustomersCommand = new AsyncCommand<string>(async (Company) => await GoToCu(Company));
            DocumentsCommand = new AsyncCommand<string>(async (Company) => await GoToDo(Company));
            ProductsCommand = new AsyncCommand<string>(async (Company) => await GoToPr(Company));
        }

        /// <summary>
        /// Within this class the property only drives the title. Setting it needs the id to be a
        /// key of App.User.Companies, and it also sets IsBusy.
        /// </summary>
        public string Company
        {
            get
            {
                return _company;
            }
            set
            {
                SetProperty(ref _company, value);
                Title = App.User.Companies[_company];
                IsBusy = true;
            }
        }

        public async Task GoToCo(string Company)
        {
            if (App.User.Rules["billing"] == 1)
            {
                // With id "9" this produces the relative route "configuration?Company=9".
                string ap_query = $"configuration?Company={Company}";
                await Shell.Current.GoToAsync(ap_query);
            }
            else
            {
                // Not awaited, so the task returns while the alert is still showing.
                _ = Shell.Current.DisplayAlert(Resources.Alert, Resources.NotAllowed, Resources.OK);
            }
        }

        public async Task GoToDo(string Company)
        {
            if (App.User.Rules["billing"] == 1)
            {
                string ap_query = $"bdocuments?Company={Company}";
                await Shell.Current.GoToAsync(ap_query);
            }
            else
            {
                _ = Shell.Current.DisplayAlert(Resources.Alert, Resources.NotAllowed, Resources.OK);
            }
        }

        public async Task GoToCu(string Company)
        {
            if (App.User.Rules["billing"] == 1)
            {
                string ap_query = $"customers?Company={Company}";
                await Shell.Current.GoToAsync(ap_query);
            }
            else
            {
                _ = Shell.Current.DisplayAlert(Resources.Alert, Resources.NotAllowed, Resources.OK);
            }
        }

        public async Task GoToPr(string Company)
        {
            if (App.User.Rules["billing"] == 1)
            {
                string ap_query = $"products?Company={Company}";
                await Shell.Current.GoToAsync(ap_query);
            }
            else
            {
                _ = Shell.Current.DisplayAlert(Resources.Alert, Resources.NotAllowed, Resources.OK);
            }
        }


    }
}
