/*
 * Sets up the application's Xamarin.Forms Shell and, when it is built, registers string routes for
 * the pages that are opened by route name rather than declared in the shell's XAML. The
 * constructor loads the XAML layout and then fills the global route table through
 * Routing.RegisterRoute. Each registration ties a route name to a page type, and Shell creates a
 * new instance of that type whenever navigation targets the name. Some page types sit under more
 * than one route, so different parts of the app can reach the same screen by different names.
 */
using DocScanner.Views.Login;
using DocScanner.Views.Main;
using DocScanner.Views.Main.Company;
using DocScanner.Views.Main.Company.Accountings;
using DocScanner.Views.Main.Company.Accountings.InvoiceBookContent;
using DocScanner.Views.Main.Company.Billings;
using DocScanner.Views.Main.Company.Billings.Configurations;
using DocScanner.Views.Main.Company.Billings.Document;
using DocScanner.Views.Main.Company.DocumentsManagement;
using DocScanner.Views.Main.Company.Labors;
using DocScanner.Views.Password;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the route table is filled each time an AppShell
            // instance is constructed.
            RegisterRoutes();
        }
        /// <summary>
        /// Routing keeps one static route table for the whole app, so this method needs no instance
        /// state. The names given here are the strings callers pass to Shell navigation.
        /// </summary>
        private static void RegisterRoutes() {
            // Login.Login is the Login class in the Login namespace imported above.
            Routing.RegisterRoute("login", typeof(Login.Login));
            Routing.RegisterRoute("recover-pass", typeof(RecoverPass));
            Routing.RegisterRoute("reset-pass", typeof(Main.ResetPass));

            // Names joined with a slash, such as documents/add, are still single route strings.
            // Each maps to its own page type, separate from the plain documents route.
            Routing.RegisterRoute("documents", typeof(List));
            Routing.RegisterRoute("documents/add", typeof(Main.Company.Add));
            Routing.RegisterRoute("documents/preview", typeof(Preview));
            Routing.RegisterRoute("previewPDF", typeof(PreviewPDF));
            Routing.RegisterRoute("documents/filter", typeof(Filters));
            // Preview and Filters are registered again under mainpage names, so each reaches the
            // same page types as its documents counterpart.
            Routing.RegisterRoute("mainpage/preview", typeof(Preview));
            Routing.RegisterRoute("mainpage/filter", typeof(Filters));

            Routing.RegisterRoute("accounting", typeof(Accounting));
            Routing.RegisterRoute("dmanagement", typeof(DocumentManagement));
            Routing.RegisterRoute("draralia", typeof(DRARALIAWebView));
            Routing.RegisterRoute("mainpage", typeof(Mainpage));
            Routing.RegisterRoute("settings", typeof(Main.Settings));
            // Main.Company.Add is registered again here, so add and documents/add both open the
            // same page type.
            Routing.RegisterRoute("add", typeof(Main.Company.Add));
            Routing.RegisterRoute("imageeditor", typeof(Main.Company.ImageEditor));

            Routing.RegisterRoute("adocuments", typeof(AccountingDocuments));
            Routing.RegisterRoute("sdocuments", typeof(SharedDocuments));
            Routing.RegisterRoute("omodels", typeof(OfficialModels));
            Routing.RegisterRoute("ssecurity", typeof(SocialSecurity));

            Routing.RegisterRoute("astatements", typeof(AccountingStatements));
            Routing.RegisterRoute("balance", typeof(Balance));
            Routing.RegisterRoute("profitandloss", typeof(ProfitAndLoss));
            Routing.RegisterRoute("ratios", typeof(Ratios));
            Routing.RegisterRoute("taxes", typeof(Taxes));
            Routing.RegisterRoute("ibook", typeof(InvoiceBook));

            Routing.RegisterRoute("compensation", typeof(Compensation));
            Routing.RegisterRoute("payroll", typeof(Payroll));
            Routing.RegisterRoute("scorecard", typeof(Scorecard));
            Routing.RegisterRoute("callocation", typeof(CostAllocation));
            Routing.RegisterRoute("wagegap", typeof(WageGap));

            Routing.RegisterRoute("ainvoices", typeof(AnalyticalInvoices));
            Routing.RegisterRoute("pinvoices", typeof(PurchaseInvoices));
            Routing.RegisterRoute("sinvoices", typeof(SalesInvoices));

            Routing.RegisterRoute("customers", typeof(Customers));
            Routing.RegisterRoute("configuration", typeof(Configuration));
            // The fully qualified name selects the Documents type in the Billings namespace.
            Routing.RegisterRoute("bdocuments", typeof(Views.Main.Company.Billings.Documents));
            Routing.RegisterRoute("products", typeof(Products));

            Routing.RegisterRoute("banks", typeof(Banks));
            Routing.RegisterRoute("business", typeof(Business));
            Routing.RegisterRoute("families", typeof(Families));
            Routing.RegisterRoute("paymentdocuments", typeof(PaymentDocuments));
            Routing.RegisterRoute("paymentmethods", typeof(PaymentMethods));
            Routing.RegisterRoute("series", typeof(Series));

            Routing.RegisterRoute("budgets", typeof(Budgets));
            Routing.RegisterRoute("invoices", typeof(Invoices));
            Routing.RegisterRoute("corrections", typeof(Corrections));

            Routing.RegisterRoute("workerdocmanagement", typeof(WorkerDocManagement));
            Routing.RegisterRoute("workerpayload", typeof(WorkerPayload));

            // The route string kairos differs from the name of the type it opens, KairosHRLink, so
            // callers must use the route string.
            Routing.RegisterRoute("kairos", typeof(KairosHRLink));
            Routing.RegisterRoute("web", typeof(Main.Web));
        }
    }
}
