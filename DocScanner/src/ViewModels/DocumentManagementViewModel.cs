/*
 * Presents the document-management entries for one company and routes each to its Shell page,
 * passing the company as a Company query parameter. Three of the four handlers first check a
 * per-user rule that must equal 1; otherwise they show an alert with localized texts instead of
 * navigating.
 */
using System;
using System.Windows.Input;
using MvvmHelpers;
using MvvmHelpers.Commands;
using DocScanner.Views;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DocScanner.ViewModels
{
	public class DocumentManagementViewModel : BaseViewModel
	{
		private string _company;		

		public ICommand accountingDocumentsCommand { get; set; }
		public ICommand SharedDocumentsCommand { get; set; }
		public ICommand OfficialModelsCommand { get; set; }
		public ICommand SocialSecurityCommand { get; set; }

		public DocumentManagementViewModel()
		{
			// Each AsyncCommand<string> passes its command parameter to the handler as the company
			// identifier.
			accountingDocumentsCommand = new AsyncCommand<string>(GoToAd);
			SharedDocumentsCommand = new AsyncCommand<string>(GoToSd);
			OfficialModelsCommand = new AsyncCommand<string>(GoToOd);
			SocialSecurityCommand = new AsyncCommand<string>(GoToSs);
		}
		
		public string Company
		{
			get { return _company; }
			set
			{
				SetProperty(ref _company, value);
				// Looks the title up with the value just stored, so SetProperty must run first.
				Title = App.User.Companies[_company];
				IsBusy = true;
			}
		}

		/// <summary>
		/// Navigates without any rule check; company 5 yields the route "documents?Company=5".
		/// </summary>
		public async Task GoToAd(string Company)
        {
			string  targetRoute = $"documents?Company=" + Company;
			await Shell.Current.GoToAsync(targetRoute);
		}

		public async Task GoToSd(string Company)
		{
            // Only the exact value 1 grants access; any other value, such as 0, falls to the alert
            // branch.
            if (App.User.Rules["documents.external-directories"] == 1)
            {
                string targetRoute = $"sdocuments?Company=" + Company;
                await Shell.Current.GoToAsync(targetRoute);
            }
			else
            {
                Shell.Current.DisplayAlert(Properties.Resources.Alert, Properties.Resources.NotAllowed, Properties.Resources.OK);
            }
		}

		/// <summary>
		/// Same pattern as GoToSd, keyed on the forms rule and the omodels route.
		/// </summary>
		public async Task GoToOd(string Company)
        {
            if (App.User.Rules["documents.forms"] == 1)
            {
                string targetRoute = $"omodels?Company=" + Company;
                await Shell.Current.GoToAsync(targetRoute);
            }
            else
            {
                Shell.Current.DisplayAlert(Properties.Resources.Alert, Properties.Resources.NotAllowed, Properties.Resources.OK);
            }
		}

		public async Task GoToSs(string Company)
        {
            if (App.User.Rules["documents.siltra"] == 1)
            {
                string targetRoute = $"ssecurity?Company=" + Company;
                await Shell.Current.GoToAsync(targetRoute);
            }
            else
            {
                Shell.Current.DisplayAlert(Properties.Resources.Alert, Properties.Resources.NotAllowed, Properties.Resources.OK);
            }
		}
	}
}
