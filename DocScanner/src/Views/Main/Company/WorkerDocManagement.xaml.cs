using System;
using DocScanner.Data;
using DocScanner.ViewModels;
using Telerik.XamarinForms.DataControls.TreeView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    [QueryProperty("user_name", "user_name")]
    public partial class WorkerDocManagement : ContentPage
    {
        /// <summary>
        /// Shell passes query values URL-encoded, so the value is unescaped before the view model
        /// sees it; the setter casts BindingContext, which the XAML always sets first.
        /// </summary>
        public string Company { set => ((WorkerDocManagementViewModel)BindingContext).Company = Uri.UnescapeDataString(value); }

        public WorkerDocManagement(string company)
        {
            InitializeComponent();

            Company = company;

            // Shows the signed-in user's name in the toolbar.
            UserName.Text = App.User.UserName;
        }

        /// <summary>
        /// Shell hands the query back to Mainpage, not to this tab, when Filters returns: the tree
        /// is reloaded here, the way the Company setter starts a load.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((WorkerDocManagementViewModel)BindingContext).IsBusy = true;
        }

    }
}
