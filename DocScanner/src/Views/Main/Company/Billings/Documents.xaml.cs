/*
 * Page for a company's billing documents: Shell navigation sets the company from a query
 * parameter, which is passed to the view model and used to look up the page title.
 */
using DocScanner.ViewModels.BillingsViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.Billings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public partial class Documents : ContentPage
    {
        public string Company
        {
            // Write-only; the cast needs BindingContext to already hold a DocumentsViewModel when
            // navigation sets this.
            set
            {
                ((DocumentsViewModel)BindingContext).Company = System.Uri.UnescapeDataString(value);
                Title = App.User.Companies[value];
            }
        }


        public Documents()
        {
            InitializeComponent();
        }
    }
}
