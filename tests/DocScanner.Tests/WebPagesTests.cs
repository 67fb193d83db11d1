using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace DocScanner.Tests
{
    /// <summary>The portal's pages in web views: sections, rules, expired sessions, downloads, KPIs, ERP, payslips, Kairos.</summary>
    public class WebPagesTests
    {
        // Tab on the main page, the buttons tapped from it, the portal page that opens.
        static readonly (int Tab, string Taps, string Path)[] Sections =
        {
            (2, "IconFolderPlus", "documents/shared-directories"), (2, "IconRectangleList", "documents/forms"), (2, "IconS", "documents/siltra"),
            (4, "IconClosed-Captioning", "accounting/accounting-records"), (4, "IconChart-Pie", "accounting/balance"),
            (4, "IconChart-Line", "accounting/profit-and-loss"), (4, "IconPercent", "accounting/ratios"), (4, "IconSearch-Dollar", "accounting/taxes"),
            (4, "IconBook IconAreaChart", "accounting/invoices-book/analytical-invoices"),
            (4, "IconBook IconReceipt", "accounting/invoices-book/purchase-invoices"),
            (4, "IconBook IconInvoiceDollar", "accounting/invoices-book/sales-invoices"),
            (5, "CustomersCommand", "billing/customers"), (5, "ProductsCommand", "billing/products"),
            (5, "DocumentsCommand BudgetCommand", "billing/documents/budgets"), (5, "DocumentsCommand InvoicesCommand", "billing/documents/invoices"),
            (5, "DocumentsCommand CorrectionsCommand", "billing/documents/rectifies"),
            (5, "ConfigurationCommand BanksCommand", "billing/configuration/banks"), (5, "ConfigurationCommand BusinessCommand", "billing/configuration/company"),
            (5, "ConfigurationCommand FamiliesCommand", "billing/configuration/families"),
            (5, "ConfigurationCommand PaymentDocumentsCommand", "billing/configuration/pay-documents"),
            (5, "ConfigurationCommand PaymentMethodsCommand", "billing/configuration/ways-to-pay"),
            (5, "ConfigurationCommand SeriesCommand", "billing/configuration/series"),
            (6, "PayrollCommand", "labor/payslips"), (6, "ScorecardCommand", "labor/scorecard"), (6, "WageGapCommand", "labor/wage-gap"),
            (6, "CostAllocationCommand", "labor/cost-allocation"), (6, "CompensationCommand", "labor/worker-compensations"),
        };

        [Fact]
        public void EverySectionButtonOpensItsPortalPageWithTheCompanyTitleAndTheMultisiteCodeWhenTheUserHasOne()
        {
            using var s = new Session(d =>
            {
                Session.Licence("11111111H", 0)(d);
                Session.Licence("33333333P", 0)(d);
                foreach (var rule in Session.User(d, "33333333P")["rules"].AsObject().ToList())
                    Session.User(d, "33333333P")["rules"][rule.Key] = 1;
            });
            foreach (var (nif, password, multisite) in new[] { ("11111111H", "Admin-2026", ""), ("33333333P", "Mixed-2026", "&multisite_code=7") })
            {
                s.Restart();
                var token = SignIn(s, nif, password);
                foreach (var (tab, taps, path) in Sections)
                {
                    s.Do($"tab {tab}");
                    foreach (var button in taps.Split(' '))
                        s.Tap(button);
                    Assert.StartsWith("== Talleres Ejemplo SL ==", s.Screen);
                    Assert.Contains($"WebView: {s.Portal.BaseUrl}/mobile/{path}?token={token}{multisite}&Company_id=2001\n", s.Screen);
                    Assert.Contains("Company: Talleres Ejemplo SL (2001)", s.Screen);
                    foreach (var _ in taps.Split(' '))
                        s.Do("back");
                }
            }
        }

        [Fact]
        public void ASectionWhoseRuleIsNotOneShowsNotAllowedAndTheUserStays()
        {
            // The mixed user's example rules deny ratios, billing and the wage gap; forms is denied here.
            using var s = new Session(d =>
            {
                Session.Licence("33333333P", 0)(d);
                Session.User(d, "33333333P")["rules"]["documents.forms"] = 0;
            });
            SignIn(s, "33333333P", "Mixed-2026");
            foreach (var (tab, button) in new[] { (2, "IconRectangleList"), (4, "IconPercent"), (5, "CustomersCommand"), (6, "WageGapCommand") })
            {
                var page = s.Do($"tab {tab}");
                s.Tap(button);
                Assert.Equal("No tiene permitido acceder a este apartado", Assert.Single(s.Phone.OpenDialogs).Message);
                Assert.Equal(page, s.Do("answer"));
            }
        }

        [Fact]
        public void APageWhoseBodyIsForbiddenShowsSessionExpiredAndTheLoginPage()
        {
            using var s = new Session(Session.Licence("11111111H", 0));
            SignIn(s, "11111111H", "Admin-2026");
            s.Do("tab 4");
            // The portal no longer knows whose token the app holds: its pages answer "Forbidden".
            s.Portal.Store.Change(d => d.Users.First(u => u.Nif == "11111111H").UserId = 99);
            s.Tap("IconChart-Pie");
            Assert.Equal("La sesión ha caducado, inicia sesión de nuevo", Assert.Single(s.Phone.OpenDialogs).Message);
            Assert.StartsWith("== Entrar ==", s.Do("answer"));
        }

        [Fact]
        public void DownloadLinksOpenOutsideTheAppAndTheWebViewStays()
        {
            using var s = new Session(Session.Licence("11111111H", 0));
            var token = SignIn(s, "11111111H", "Admin-2026");
            s.Do("tab 2");
            var page = s.Tap("IconFolderPlus");
            s.Tap("link: factura-proveedor-0153.pdf");
            Assert.Equal(page, s.Tap("link: Download (export CSV)"));
            Assert.Contains($"opened {s.Portal.BaseUrl}/mobile/download?Document_id=2&token={token}", s.Phone.Output);
            Assert.Contains($"opened {s.Portal.BaseUrl}/mobile/download?export=documents%2Fshared-directories&Company_id=2001&token={token}", s.Phone.Output);
        }

        [Fact]
        public void TheKpisTabLoadsTheCompanysHomePage()
        {
            using var s = new Session(Session.Licence("11111111H", 0));
            var token = SignIn(s, "11111111H", "Admin-2026", company: 2);
            Assert.Contains("tabs: 1 [Panadería Muestra SL] |", s.Screen);
            Assert.Contains($"WebView: {s.Portal.BaseUrl}/mobile/home?token={token}&Company_id=2002\n", s.Screen);
            Assert.Contains("Home Company: Panadería Muestra SL (2002)", s.Screen);
            Assert.Equal(s.Screen, s.Tap("link: Download"));
            Assert.Contains($"opened {s.Portal.BaseUrl}/mobile/download?export=home&Company_id=2002&token={token}", s.Phone.Output);
        }

        [Fact]
        public void TheErpTabLoadsTheErpPageForAnErpLicence()
        {
            using var s = new Session(Session.Licence("11111111H", 1));
            var token = SignIn(s, "11111111H", "Admin-2026");
            var page = s.Do("tab 5");
            Assert.Contains($"WebView: {s.Portal.BaseUrl}/mobile/erp?token={token}&Company_id=2001&mobileERP=1\n", page);
            Assert.Contains("Erp Company: Talleres Ejemplo SL (2001)", page);
            Assert.Equal(page, s.Tap("link: Download"));
            Assert.Contains($"opened {s.Portal.BaseUrl}/mobile/download?export=erp&Company_id=2001&token={token}", s.Phone.Output);
        }

        [Fact]
        public void TheWorkersPayslipsTabLoadsTheirPayslips()
        {
            using var s = new Session();
            SignIn(s, "22222222J", "Worker-2026");
            var page = s.Do("tab 2");
            var token = Token(page);
            Assert.Contains("tabs: 1 GESTIÓN DOCUMENTAL | 2 [Nóminas y boletines de cotización]", page);
            Assert.Contains($"WebView: {s.Portal.BaseUrl}/mobile/labor/mypayslips?token={token}&Company_id=2001\n", page);
            Assert.Equal(page, s.Tap("link: nomina-noviembre-2026.pdf"));
            Assert.Contains($"opened {s.Portal.BaseUrl}/mobile/download?Document_id=7&token={token}", s.Phone.Output);
        }

        [Fact]
        public void TheKairosDownloadButtonOpensTheAndroidStorePage()
        {
            using var s = new Session();
            SignIn(s, "22222222J", "Worker-2026");
            s.Do("tab 3");
            s.Tap("Button: Descargar");
            Assert.Contains("opened https://play.google.com/store/apps/details?id=com.zalririo.kairos_pro&gl=ES", s.Phone.Output);
        }

        /// <summary>Logs in, picks the company and gives the token in the first page's screen.</summary>
        private static string SignIn(Session s, string nif, string password, int company = 1) =>
            Token(s.Login(nif, password) + s.Do($"select {s.N("CollectionView")} {company}"));

        private static string Token(string screen) => Regex.Match(screen, @"token=(\w+)").Groups[1].Value;
    }
}
