/*
 * Page built from compiled XAML, taking the "Company" navigation query parameter into a same-named
 * property.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty("Company", "Company")]
    public partial class Labor : ContentPage {
        public Labor() {
            // Loads the XAML layout; named controls are null until this runs.
            InitializeComponent();
        }
    }
}
