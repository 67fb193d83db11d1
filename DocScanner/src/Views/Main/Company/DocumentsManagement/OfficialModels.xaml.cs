/*
 * Shows a company's official forms in a web view; Shell passes the company through the Company
 * query property, which sets the view model, the page title and the address built by SetWebView.
 */
using DocScanner.Utils;
using DocScanner.ViewModels.DocumentManagementViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.DocumentsManagement {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[QueryProperty("Company", "Company")]
	public partial class OfficialModels : ContentPage {
		
		private WebViewConfig _webviewconfig;
		
		public string Company {
			set {
				((OfficialModelsViewModel)BindingContext).Company = System.Uri.UnescapeDataString(value);
				Title = App.User.Companies[value];
				SetWebView(value);
			}
		}
		
		
		protected void webOnNavigating(object sender, WebNavigatingEventArgs e) {
			if (e.Url.Contains("download")){
				Device.OpenUri(new System.Uri(e.Url));
				e.Cancel = true;
			}
		}
		public OfficialModels () {
			InitializeComponent();
		}

		private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
		{
			var customWebView = (sender as CustomWebView);
			var html = await customWebView.EvaluateJavaScriptAsync("document.body.innerHTML");

			if (html == "Forbidden")
			{
				DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
				Shell.Current.GoToAsync("//login");
			}
		}
		private void SetWebView(string company)
		{
			// For company 12 this yields /mobile/documents/forms?Company_id=12, which fills the
			// RestUrlWebView format string.
			var path = "/mobile/documents/forms?Company_id=" + company;
			var restUrl = string.Format(App.Service.RestUrlWebView, path);
		}
	}
}
