/*
 * Shows a company's billing customers page: Shell passes the Company query value, which sets the
 * view model's company, the page title from the user's company map, and the web view. Web view
 * navigation events handle downloads and expired sessions.
 */
using System;
using DocScanner.ViewModels.BillingsViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.Billings
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[QueryProperty(nameof(Company), nameof(Company))]
	public partial class Customers
	{
		private Utils.WebViewConfig _webviewconfig;

		public string Company
		{
			set
			{
				((CustomersViewModel)BindingContext).Company =
					Uri.UnescapeDataString(value);
				// The lookup key is the raw, still-escaped query value, not the unescaped one.
				Title = App.User.Companies[value];
				SetWebView(value);
			}
		}

		protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
		{
			// Any URL containing "download" opens outside the app, and the in-page navigation is
			// cancelled.
			if (e.Url.Contains("download"))
			{
				Device.OpenUri(new Uri(e.Url));
				e.Cancel = true;
			}
		}

		public Customers()
		{
			InitializeComponent();
		}

		private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
		{
			// A page body equal to "Forbidden" counts as an expired session; the alert and the
			// jump to login are not awaited.
			if (await (sender as WebView).EvaluateJavaScriptAsync("document.body.innerHTML") == "Forbidden")
			{
				_ = DisplayAlert(Properties.Resources.Alert,
					Properties.Resources.SessionExpired,
					Properties.Resources.OK);
				_ = Shell.Current.GoToAsync("//login");
			}
		}

		private void SetWebView(string company)
		{
			var url = "/mobile/billing/customers";
			string.Format(App.Service.RestUrlWebView, url);
		}
	}
}
