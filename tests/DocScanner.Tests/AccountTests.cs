using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json.Nodes;
using DocScanner.Utils;
using Xunit;

namespace DocScanner.Tests
{
    public class AccountTests
    {
        const string Selector = "== Selecciona una empresa";

        [Fact]
        public void LoginOpensTheCompanySelectorWithTheUsersCompaniesAndRegistersTheTags()
        {
            using var s = new Session();
            s.Login("11111111H", "Admin-2026");
            Assert.StartsWith(Selector, s.Screen);
            Assert.Contains("1. Talleres Ejemplo SL", s.Screen);
            Assert.Contains("2. Panadería Muestra SL", s.Screen);
            Assert.Equal(new[] { "default", "company1000", "user1_1000" }, s.Phone.RegisteredTags);
        }

        [Fact]
        public void LoginRefusesAnEmptyFieldAndShowsThePortalsMessageForAWrongPassword()
        {
            using var s = new Session();
            s.Do($"type {s.N("NIF Despacho")} 1000");
            s.Do($"type {s.N("NIF/NIE")} 11111111H");
            s.Tap("Button: Entrar");
            Assert.Contains("\"Error\" \"Obligatorio\"", s.Screen);
            Assert.Empty(s.Phone.RegisteredTags ?? new string[0]);
            s.Do("answer OK");
            s.Do($"type {s.N("Contraseña")} wrong");
            s.Tap("Button: Entrar");
            Assert.StartsWith("== Entrar ==", s.Screen);
            Assert.Contains("\"Error\" \"The firm code, NIF or password is not correct.\"", s.Screen);
        }

        [Fact]
        public void ANewLoginAfterALogoutLandsOnTheCompanySelectorOfTheNewUser()
        {
            using var s = new Session(Session.Licence("11111111H", 1));
            s.Login("11111111H", "Admin-2026");
            s.Do($"select {s.N("CollectionView")} 1");
            s.Do($"tab 2");
            s.Tap("Documentos contables");
            s.Do("go //login");
            Assert.Null(App.User);
            Assert.Contains("Entry \"Contraseña\": \"\"", s.Screen);
            s.Login("22222222J", "Worker-2026");
            Assert.StartsWith(Selector, s.Screen);
            Assert.Contains("1. Talleres Ejemplo SL", s.Screen);
            Assert.DoesNotContain("Panadería", s.Screen);
            s.Tap("Cerrar sesión");
            Assert.StartsWith("== Entrar ==", s.Screen);
            Assert.Empty(App.Database.ListAllCategories());
            s.Login("11111111H", "Admin-2026");
            s.Do($"select {s.N("CollectionView")} 1");
            s.Do("tab 3");
            Assert.Contains("items: Tickets de gastos | Facturas de compra", s.Screen);
        }

        [Fact]
        public void RecoverPasswordSendsANewPasswordThatLogsIn()
        {
            using var s = new Session();
            s.Tap("Button: Reestablecer contraseña");
            s.Do($"type {s.N("NIF Despacho")} 1000");
            s.Do($"type {s.N("NIF/NIE")} 33333333P");
            s.Tap("Button: Reestablecer contraseña");
            Assert.True(s.Screen.Contains("-- alert: \"Correcto\""), s.Screen);
            s.Do("answer OK");
            Assert.StartsWith("== Entrar ==", s.Screen);
            var password = File.ReadAllLines(s.Portal.OutboxFile).Last().Split(": ").Last();
            s.Login("33333333P", password);
            Assert.Contains("\"Atencion\" \"La contraseña actual es insegura", s.Screen);
        }

        [Fact]
        public void AnInsecurePasswordMustBeResetBeforeTheCompanySelector()
        {
            using var s = new Session();
            s.Login("55555555K", "1234");
            Assert.Contains("La contraseña actual es insegura", s.Screen);
            s.Do("answer OK");
            Assert.StartsWith("== Restablecer contraseña ==", s.Screen);
            s.Do($"type {s.N("\"Contraseña\"")} 1234");
            s.Do($"type {s.N("\"Nueva contraseña\"")} Secure-2026");
            s.Do($"type {s.N("\"Confirmar contraseña\"")} Secure-2027");
            s.Tap("Button: Restablecer contraseña");
            Assert.Contains("\"Las contraseñas no coinciden\"", s.Screen);
            s.Do("answer OK");
            s.Do($"type {s.N("\"Confirmar contraseña\"")} Secure-2026");
            s.Tap("Button: Restablecer contraseña");
            Assert.Contains("-- alert: \"Correcto\"", s.Screen);
            s.Do("answer OK");
            Assert.StartsWith("== Entrar ==", s.Screen);
            s.Login("55555555K", "Secure-2026");
            Assert.StartsWith(Selector, s.Screen);
        }

        [Fact]
        public void ThePrivacyPolicyIsAskedUntilAccepted()
        {
            using var s = new Session();
            s.Login("44444444A", "Privacy-2026");
            Assert.StartsWith("== Política de Privacidad ==", s.Screen);
            s.Tap("Button: Rechazar");
            Assert.Contains("\"No has aceptado las condiciones de privacidad\"", s.Screen);
            s.Do("answer OK");
            Assert.StartsWith("== Entrar ==", s.Screen);
            s.Login("44444444A", "Privacy-2026");
            s.Tap("Button: Aceptar");
            Assert.StartsWith(Selector, s.Screen);
            Assert.Contains("1. Panadería Muestra SL", s.Screen);
            s.Tap("Cerrar sesión");
            s.Login("44444444A", "Privacy-2026");
            Assert.StartsWith(Selector, s.Screen);
            Assert.Contains(File.ReadAllLines(Path.Combine(s.Dir, "phone", "appcenter.log")), l => l.Contains("event PrivacyPolicyDeny"));
        }

        [Fact]
        public void TheCompanySelectorRefreshesSearchesAndOpensACompany()
        {
            using var s = new Session();
            s.Login("22222222J", "Worker-2026");
            s.Portal.Store.Change(data => data.Users.First(u => u.Nif == "22222222J").Companies["2002"] = "Panadería Muestra SL");
            s.Do("pull");
            Assert.Contains("2. Panadería Muestra SL", s.Screen);
            s.Do("search pana");
            s.Do("choose 1");
            Assert.StartsWith("== Panadería Muestra SL ==", s.Screen);
            s.Do("back");
            s.Do($"select {s.N("CollectionView")} 1");
            Assert.StartsWith("== Talleres Ejemplo SL ==", s.Screen);
        }
    

        [Fact]
        public void MainPageTabsFollowTheRoleAndTheLicence()
        {
            string Tabs(Session s, string nif, string password)
            {
                s.Login(nif, password);
                s.Do($"select {s.N("CollectionView")} 1");
                var tabs = s.Screen.Split('\n')[1];
                s.Do("go //login");
                return tabs;
            }
            using var s = new Session(data =>
            {
                Session.Licence("11111111H", 1)(data);
                Session.Licence("33333333P", 0)(data);
                Session.User(data, "44444444A")["privacyAccepted"] = true;
            });
            Assert.Equal("tabs: 1 [Talleres Ejemplo SL] | 2 GESTIÓN DOCUMENTAL | 3 Añadir | 4 CONTABILIDAD | 5 DRARALIA | 6 LABORAL", Tabs(s, "11111111H", "Admin-2026"));
            Assert.Equal("tabs: 1 [Talleres Ejemplo SL] | 2 GESTIÓN DOCUMENTAL | 3 Añadir | 4 CONTABILIDAD | 5 FACTURACIÓN | 6 LABORAL | 7 Nóminas y boletines de cotización", Tabs(s, "33333333P", "Mixed-2026"));
            Assert.Equal("tabs: 1 [GESTIÓN DOCUMENTAL] | 2 Nóminas y boletines de cotización | 3 Kairos", Tabs(s, "22222222J", "Worker-2026"));
            s.Login("44444444A", "Privacy-2026");
            s.Do($"select {s.N("CollectionView")} 1");
            Assert.DoesNotContain("tabs:", s.Screen);
        }

        [Fact]
        public void SettingsKeepTheirValuesAcrossARestartAndTheLanguageGoesInTheHeader()
        {
            using var s = new Session(Session.Licence("11111111H", 1));
            bool PreviewTracked()
            {
                s.Do($"select {s.N("CollectionView")} 1");
                s.Do("tab 2");
                s.Tap("IconFolderTree");
                s.Do($"expand {s.N("Tickets de gastos")}");
                s.Do($"open {s.N("ticket-combustible.png")}");
                var log = Path.Combine(s.Dir, "phone", "appcenter.log");
                return File.Exists(log) && File.ReadAllText(log).Contains("event Preview");
            }
            s.Login("11111111H", "Admin-2026");
            s.Tap("Toolbar: Configuración");
            Assert.Contains("Label: 1.0.0", s.Screen);
            Assert.Contains("Label: Android ", s.Screen);
            Assert.Contains("Label: Phone host stand-in", s.Screen);
            s.Do($"check {s.N("CheckBox")}");
            s.Do($"pick {s.N("Picker")} English");
            Assert.Equal("en", s.Phone.OnUi(() => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
            s.Do("back");
            s.Do("pull");
            var client = (HttpClient)typeof(RestService).GetField("_client", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(App.Service);
            Assert.Equal("en", client.DefaultRequestHeaders.GetValues("language").Single());
            Assert.False(PreviewTracked());
            s.Restart();
            s.Login("11111111H", "Admin-2026");
            s.Tap("Toolbar: Configuración");
            Assert.Contains("\"English\" selected", s.Screen);
            Assert.Contains("CheckBox: [ ]", s.Screen);
            s.Do("back");
            Assert.False(PreviewTracked());
        }

        [Fact]
        public void ThePortalWebViewLoadsTheUsersHomePageWithTheToken()
        {
            using var s = new Session();
            s.Login("11111111H", "Admin-2026");
            s.Tap("Toolbar: Consultar");
            Assert.Contains($"WebView: {s.Portal.BaseUrl}/api/v2.2/web-view?token={App.User.Token}", s.Screen);
            Assert.Contains("Ana Admin", s.Screen);
        }

        [Fact]
        public void ConnectivityChangesAreAnnounced()
        {
            using var s = new Session();
            s.Do("net off");
            Assert.Contains("\"La aplicación no tiene conexión a internet\"", s.Screen);
            s.Do("answer OK");
            s.Do("net on");
            Assert.Contains("\"Conexión a Internet\"", s.Screen);
        }
    }
}
