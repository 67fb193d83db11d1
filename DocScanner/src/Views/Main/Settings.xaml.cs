/*
 * Code-behind for a Xamarin.Forms page whose only work is building its XAML-declared layout.
 */
using DocScanner.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings : ContentPage
    {
        public Settings()
        {
            // Creates the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
