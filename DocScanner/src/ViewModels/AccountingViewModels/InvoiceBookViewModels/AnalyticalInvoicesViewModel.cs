/*
 * View models for the analytical, purchase and sales invoice book screens, each taking the company
 * key from the Company query parameter. The Company setter stores the key, sets IsBusy and caches
 * the company's display name in a private field. It then re-inserts the user's token into
 * App.Service and builds WebUrl by formatting App.Service.RestUrlWebView. The three classes differ
 * only in the path under /mobile/accounting/invoices-book/.
 */
using Xamarin.Forms;

using MvvmHelpers;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.AccountingViewModels.InvoiceBookViewModels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public class AnalyticalInvoicesViewModel : BaseViewModel
    {
        private string _company;
        private string _weburl;
        private string _title;

        public string Company
        {
            get => _company; set
            {
                // Stored first because the name lookup and the URL both read the company.
                SetProperty(ref _company, value);
                IsBusy = true;
                // Private field only, so no change notification is raised for the cached name.
                _title = App.User.Companies[_company];
                App.Service.InsertToken(App.User.Token);
                // With token T and company 5 and no multisite id, the path ends
                // analytical-invoices?token=T&Company_id=5; with MultisiteId 3, multisite_code=3
                // comes before Company_id.
                WebUrl = App.User.MultisiteId.HasValue ? string.Format(App.Service.RestUrlWebView, "/mobile/accounting/invoices-book/analytical-invoices?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : string.Format(App.Service.RestUrlWebView, "/mobile/accounting/invoices-book/analytical-invoices?token=" + App.User.Token + "&Company_id=" + Company);
            }
        }

        public string WebUrl
        {
            get => _weburl; set
            {
                SetProperty(ref _weburl, value);
                // Set on every assignment regardless of whether SetProperty reports a change.
                IsBusy = true;
            }
        }

        /// <summary>
        /// Token insertion here happens before any query parameter arrives; the Company setter
        /// repeats it.
        /// </summary>
        public AnalyticalInvoicesViewModel()
        {
            App.Service.InsertToken(App.User.Token);
        }
    }

    /// <summary>
    /// Same steps as AnalyticalInvoicesViewModel, with the purchase-invoices path.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public class PurchaseInvoicesViewModel : BaseViewModel
    {
        private string _company;
        private string _weburl;
        private string _title;

        public string Company
        {
            get => _company; set
            {
                SetProperty(ref _company, value);
                IsBusy = true;
                _title = App.User.Companies[_company];
                App.Service.InsertToken(App.User.Token);
                WebUrl = App.User.MultisiteId.HasValue ? string.Format(App.Service.RestUrlWebView, "/mobile/accounting/invoices-book/purchase-invoices?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : string.Format(App.Service.RestUrlWebView, "/mobile/accounting/invoices-book/purchase-invoices?token=" + App.User.Token + "&Company_id=" + Company);
            }
        }

        public string WebUrl
        {
            get => _weburl; set
            {
                SetProperty(ref _weburl, value);
                IsBusy = true;
            }
        }

        public PurchaseInvoicesViewModel()
        {
            App.Service.InsertToken(App.User.Token);
        }
    }


    /// <summary>
    /// Same steps as AnalyticalInvoicesViewModel, with the sales-invoices path.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    public class SalesInvoicesViewModel : BaseViewModel
    {
        private string _company;
        private string _weburl;
        private string _title;

        public string Company { get => _company; set 
            {
                SetProperty(ref _company, value);
                IsBusy = true;
                _title = App.User.Companies[_company];
                App.Service.InsertToken(App.User.Token);
                // Token, optional multisite_code and Company_id follow the same order as the other
                // invoice book models.
                WebUrl = App.User.MultisiteId.HasValue ? string.Format(App.Service.RestUrlWebView, "/mobile/accounting/invoices-book/sales-invoices?token=" + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString() + "&Company_id=" + Company) : string.Format(App.Service.RestUrlWebView, "/mobile/accounting/invoices-book/sales-invoices?token=" + App.User.Token + "&Company_id=" + Company); 
            }
        }

        public string WebUrl { get => _weburl; set 
            {
                SetProperty(ref _weburl, value);
                IsBusy = true;
            }
        }

        public SalesInvoicesViewModel()
        {
            App.Service.InsertToken(App.User.Token);
        }
    }
}
