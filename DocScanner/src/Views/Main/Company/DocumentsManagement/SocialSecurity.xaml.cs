/*
 * Shows a company's social security documents in a web view, with the company arriving through the
 * Shell query property Company.
 */
using DocScanner.Utils;
using DocScanner.ViewModels.DocumentManagementViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.DocumentsManagement {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[QueryProperty("Company", "Company")]
	public partial class SocialSecurity : ContentPage {
		
		private WebViewConfig _webviewconfig;
		
		public string Company {
			set {
				((SocialSecurityViewModel)BindingContext).Company = System.Uri.UnescapeDataString(value);
				Title = App.User.Companies[value];
				SetWebView(value);
			}
		}
		
		
		protected void webOnNavigating(object sender, WebNavigatingEventArgs e) {
			// Any URL containing download anywhere is handed to the system via Device.OpenUri and
			// cancelled so the web view does not load it.
			if (e.Url.Contains("download")){
				Device.OpenUri(new System.Uri(e.Url));
				e.Cancel = true;
			}
		}
		public SocialSecurity () {
			InitializeComponent();
		}

		private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
		{
			var webView = (sender as WebView);
			var html = await webView.EvaluateJavaScriptAsync("document.body.innerHTML");
			// Only a body of exactly Forbidden counts as an expired session; the alert and the
			// navigation to the //login route are not awaited.
			if (html == "Forbidden")
			{
				DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
				Shell.Current.GoToAsync("//login");
			}
		}
		private void SetWebView(string company)
		{
			var path = "/mobile/documents/siltra";
			var restUrl = string.Format(App.Service.RestUrlWebView, path);
		}
	}
}
