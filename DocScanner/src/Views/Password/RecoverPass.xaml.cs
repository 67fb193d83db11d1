/*
 * Code-behind for a Xamarin.Forms page whose constructor only loads its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Password
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecoverPass : ContentPage
    {
        public RecoverPass()
        {
            InitializeComponent();
        }
    }
}
