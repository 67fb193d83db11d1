/*
 * Holds the main page's company, licenses and role, each filled by Shell from a query parameter of
 * the same name. Only Company has a side effect: its setter looks the display title up among the
 * user's companies.
 */
using System;
using System.Collections.Generic;
using MvvmHelpers;
using DocScanner.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels
{
    [QueryProperty(nameof(Company), nameof(Company))]
    [QueryProperty(nameof(Licenses), nameof(Licenses))]
    [QueryProperty(nameof(Rol), nameof(Rol))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class MainpageViewModel : BaseViewModel
	{
		private string _company;
		private Dictionary<String, int> _licenses;
		private string _rol;

		public string Company
        {
            get { return _company; }
            set {
                // Stored first so the title lookup below uses the new key; this setter does not
                // check whether the user's map contains that company.
                SetProperty(ref _company, value);
                Title = App.User.Companies[_company];
                IsBusy = true;
            }
        }
		
		public Dictionary<String, int> Licenses
        {
            get { return _licenses; }
            set {
                SetProperty(ref _licenses, value);
            }
        }
		
		public string Rol
        {
            get { return _rol; }
            set {
                SetProperty(ref _rol, value);
            }
        }
		

		public MainpageViewModel()
        {
            
        }
	}
}
