/*
 * Builds an ERP web view address for the company passed by Shell navigation: setting Company
 * re-registers the user's token and composes WebUrl, adding the multisite code only when one
 * exists.
 */
using System;
using MvvmHelpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DocScanner.ViewModels
{
    [QueryProperty(nameof(Company), nameof(Company))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public class DRARALIAWBViewModel : BaseViewModel
	{
		private string _company, _weburl;
        private string _title;

		public string Company
		{
			get { return _company; }
			set
			{
				// Stored first because the URL reads the Company getter; token T and company 5
				// yield "/mobile/erp?token=T&Company_id=5&mobileERP=1".
				SetProperty(ref _company, value);
				IsBusy = true;
                _title = App.User.Companies[_company];
				App.Service.InsertToken(App.User.Token);
				WebUrl = App.User.MultisiteId != null ? String.Format(App.Service.RestUrlWebView, "/mobile/erp?token=" + App.User.Token + "&multisite_code="+App.User.MultisiteId+"&Company_id=" + Company + "&mobileERP=1") :
				String.Format(App.Service.RestUrlWebView, "/mobile/erp?token=" + App.User.Token + "&Company_id=" + Company + "&mobileERP=1");
			}
		}
		
		public string WebUrl
		{
			get { return _weburl; }
			set
			{
				SetProperty(ref _weburl, value);
				IsBusy = true;
			}
		}

		
		public DRARALIAWBViewModel()
        {
            App.Service.InsertToken(App.User.Token);
        }
	}
}
