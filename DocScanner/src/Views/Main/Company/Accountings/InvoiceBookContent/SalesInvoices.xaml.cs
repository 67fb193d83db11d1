/*
 * Shows a company's sales invoice book on a Shell page. The Company query parameter sets the view
 * model's company and the page title. The web view handlers open download links outside the app
 * and send the user back to login when the loaded page body is exactly Forbidden.
 */
using DocScanner.Utils;
using DocScanner.ViewModels.AccountingViewModels.InvoiceBookViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.Accountings.InvoiceBookContent
{
	[QueryProperty(nameof(Company), nameof(Company))]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SalesInvoices : ContentPage
	{
		private WebViewConfig _webviewconfig;

		public string Company
		{
			set
			{
				// The view model stores the unescaped value, and the title is looked up with the
				// raw, still-escaped key.
				var viewModel = BindingContext as SalesInvoicesViewModel;
				viewModel.Company = Uri.UnescapeDataString(value);
				Title = App.User.Companies[value];
				SetWebView(value);
			}
		}

		protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
		{
			// Matches "download" anywhere in the URL and hands that link to the device instead of
			// loading it here.
			if (e.Url.Contains("download"))
			{
				Device.OpenUri(new Uri(e.Url));
				e.Cancel = true;
			}
		}
		public SalesInvoices()
		{
			InitializeComponent();
		}

		private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
		{
			var webview = sender as WebView;
			var html = await webview.EvaluateJavaScriptAsync("document.body.innerHTML");

			// The alert and the navigation are not awaited, so the move to the login route starts
			// while the alert is still shown.
			if (html == "Forbidden")
			{
				_ = DisplayAlert(Properties.Resources.Alert, Properties.Resources.SessionExpired, Properties.Resources.OK);
				_ = Shell.Current.GoToAsync($"//login");
			}
		}

		private void SetWebView(string company)

		{
			var partUrl = "/mobile/accounting/invoices-book/sales-invoices";
			var finalUrl = string.Format(App.Service.RestUrlWebView, partUrl);
		}
	}
}
