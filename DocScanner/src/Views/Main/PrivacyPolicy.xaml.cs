/*
 * Backs a Xamarin.Forms page whose layout is declared in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrivacyPolicy : ContentPage
	{
		public PrivacyPolicy ()
		{
			InitializeComponent ();
		}
	}
}
