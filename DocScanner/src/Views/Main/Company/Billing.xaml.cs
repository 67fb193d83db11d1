/*
 * Xamarin.Forms page with compiled XAML; Shell navigation sets its Company property from the query
 * parameter of the same name.
 */
using DocScanner.ViewModels;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public partial class Billing : ContentPage
    {
        public Billing ()
        {
            // Builds the layout from XAML; named controls stay null until this runs.
            InitializeComponent ();
        }
    }
}
