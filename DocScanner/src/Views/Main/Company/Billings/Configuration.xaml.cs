/*
 * Page whose Shell query parameter Company is unescaped into its ConfigurationViewModel binding
 * context and also used to look up the page title in App.User.Companies.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DocScanner.ViewModels.BillingsViewModel;
using DocScanner.Properties;

namespace DocScanner.Views.Main.Company.Billings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public partial class Configuration : ContentPage
	{
        public string Company
        {
            set
            {
                (this.BindingContext as ConfigurationViewModel).Company = Uri.UnescapeDataString(value);
                // The dictionary key here is the raw query value, not the unescaped one passed to
                // the view model.
                Title = App.User.Companies[value];
            }
        }
		public Configuration ()
        {
            InitializeComponent();

        }
    }
}
