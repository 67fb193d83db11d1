/*
 * Shows shared document directories for the company passed by Shell through the Company query
 * property; web view navigation handlers open download links outside the app and send a Forbidden
 * page back to login.
 */
using DocScanner.Utils;
using DocScanner.ViewModels.DocumentManagementViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.DocumentsManagement {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[QueryProperty("Company", "Company")]
	public partial class SharedDocuments : ContentPage {
        string _company;
		private WebViewConfig _webviewconfig;
		
		public string Company {
			get => _company;
			set {
				// Kept unescaped so the getter returns the decoded id; the title lookup below
				// still indexes with the raw value.
				_company = System.Uri.UnescapeDataString(value);
				((SharedDocumentsViewModel)BindingContext).Company = _company;
				Title = App.User.Companies[value];
				SetWebView(System.Uri.UnescapeDataString(value));
			}
		}
		
		protected void webOnNavigating(object sender, WebNavigatingEventArgs e) {
			if (e.Url.Contains("download")){
				Device.OpenUri(new System.Uri(e.Url));
				e.Cancel = true;
			}
		}
		public SharedDocuments () {
			InitializeComponent();
		}

		private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
		{
			var webView = (sender as WebView);
			var html = await webView.EvaluateJavaScriptAsync("document.body.innerHTML");
			if (html == "Forbidden")
			{
				DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
				Shell.Current.GoToAsync("//login");
			}
		}
		private void SetWebView(string company)
		{
			// The path is the same for every company; the company argument is not used in it.
			var path = "/mobile/documents/shared-directories";
			var restUrl = string.Format(App.Service.RestUrlWebView, path);
		}
	}
}
