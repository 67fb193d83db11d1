/*
 * Builds the address of the billing products web page for the company set on Company and exposes
 * it as WebUrl. The setter passes the user's token to App.Service, then formats the path into
 * RestUrlWebView.
 */
using MvvmHelpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.BillingsViewModel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class ProductsViewModel : BaseViewModel
    {
        public string Company
        {
            get { return _company; }
            // Example: token abc, MultisiteId 3 and Company 4 give
            // /mobile/billing/products?token=abc&multisite_code=3&Company_id=4. When MultisiteId
            // has no value, the multisite_code pair is left out.
            set { SetProperty(ref _company, value); IsBusy = true; _title = App.User.Companies[_company]; App.Service.InsertToken(App.User.Token); WebUrl = App.User.MultisiteId.HasValue ? String.Format(App.Service.RestUrlWebView, "/mobile/billing/products?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : String.Format(App.Service.RestUrlWebView, "/mobile/billing/products?token=" + App.User.Token + "&Company_id=" + Company); }
        }
        public ProductsViewModel()
        {
            App.Service.InsertToken(App.User.Token);
        }

        public string WebUrl
        {
            get { return _weburl; }
            set { SetProperty(ref _weburl, value); IsBusy = true; }
        }

        private string _company;
        private string _weburl;
        private string _title;
    }
}
