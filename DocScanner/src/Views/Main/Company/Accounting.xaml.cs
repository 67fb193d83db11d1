/*
 * Code-behind for a Shell page built from compiled XAML, taking a Company query parameter when
 * navigated to.
 */
using DocScanner.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DocScanner.Views.Main.Company
{
    [QueryProperty(nameof(Company), nameof(Company))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Accounting : ContentPage
    {
        public Accounting()
        {
            // Creates the controls declared in XAML; they are null until this runs.
            InitializeComponent();
        }
    }
}
