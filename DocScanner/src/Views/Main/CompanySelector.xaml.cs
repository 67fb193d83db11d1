/*
 * Page reached by Shell navigation that has its CompanySelectorViewModel load a list on
 * construction and takes Refresh and Rol query values.
 */
using DocScanner.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main
{
    [QueryProperty(nameof(Refresh), nameof(Refresh))]
    [QueryProperty(nameof(Rol), nameof(Rol))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanySelector : ContentPage
    {
        private string rol;
        public string Refresh
        {
            // Only a case-insensitive "true" sets IsBusy; null or other text clears it.
            set {
                ((CompanySelectorViewModel)BindingContext).IsBusy = value != null && value.Equals("true", StringComparison.CurrentCultureIgnoreCase);
            }
        }
        public string Rol {
            get {
                return rol;
            }
            set
            {
                // The stored role comes from App.User, whatever value the query passes.
                rol = App.User.Rol;
            }
        }
        String RolRoute = "";
        public CompanySelector()
        {
            // GetList runs after InitializeComponent, on the page's current BindingContext.
            InitializeComponent();
            ((CompanySelectorViewModel)this.BindingContext).GetList();
        }
    }
}
