/*
 * Content page whose code-behind only builds its compiled XAML layout; Shell navigation can pass
 * it a Company query value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.DocumentsManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public partial class AccountingDocuments : ContentPage
    {
        public AccountingDocuments()
        {
            InitializeComponent();
        }
    }
}
