using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main
{
	[global::Xamarin.Forms.Xaml.XamlCompilation (global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class PrivacyPolicy : global::Xamarin.Forms.ContentPage
	{
		public PrivacyPolicy ()
		{
			// Builds the XAML tree, which also creates this page's view model.
			InitializeComponent ();
		}
	}
}
