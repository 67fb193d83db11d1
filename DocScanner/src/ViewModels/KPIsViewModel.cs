/*
 * Builds the web view address of the mobile home page for the company received through Company:
 * the setter re-registers the user's token, then composes WebUrl, adding the multisite code when
 * the user has one.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using MvvmHelpers;
using DocScanner.Views;

namespace DocScanner.ViewModels
{
	public class KPIsViewModel : BaseViewModel
	{
		private string _company, _weburl;
        private string _title;


		public string Company
		{
			get { return _company; }
			set
			{
				// Stored before the URL is built, since the URL reads the Company getter; token T,
				// multisite M and company 5 give
				// "/mobile/home?token=T&multisite_code=M&Company_id=5".
				SetProperty(ref _company, value);
				IsBusy = true;
                _title = App.User.Companies[_company];
				App.Service.InsertToken(App.User.Token);
                WebUrl = App.User.MultisiteId != null ? String.Format(App.Service.RestUrlWebView, "/mobile/home?token=" + App.User.Token + "&multisite_code="+App.User.MultisiteId+"&Company_id=" + Company) :
                String.Format(App.Service.RestUrlWebView, "/mobile/home?token=" + App.User.Token + "&Company_id=" + Company);
                WebUrl = App.User.MultisiteId != null ? String.Format(App.Service.RestUrlWebView, "/mobile/home?token=" + App.User.Token + "&multisite_code="+App.User.MultisiteId+"&Company_id=" + Company) :
                String.Format(App.Service.RestUrlWebView, "/mobile/home?token=" + App.User.Token + "&Company_id=" + Company);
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

		
		public KPIsViewModel()
		{
            App.Service.InsertToken(App.User.Token);
        }
	}
}
