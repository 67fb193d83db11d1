/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
namespace DocScanner.Views.Main
{
    using DocScanner.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPass : ContentPage
	{
		public ResetPass ()
		{
			// Builds the XAML-defined layout; named elements stay null until this runs.
			InitializeComponent ();
		}
	}
}
