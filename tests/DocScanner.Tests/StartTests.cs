using DocScanner.Data;
using Xunit;

namespace DocScanner.Tests
{
    public class StartTests
    {
        [Fact]
        public void HashPassGivesTheLowercaseMd5HexThatTheLoginSends()
        {
            var user = new User { Password = "Admin-2026" };
            user.HashPass();
            Assert.Equal("49a1602ff71a2265a3a83b5d53a64ac6", user.Password);
        }

        [Fact]
        public void TheAppStartsOnTheLoginPage()
        {
            using var s = new Session();
            Assert.StartsWith("== Entrar ==", s.Screen);
            foreach (var element in new[] { "Entry \"NIF Despacho\"", "Entry \"NIF/NIE\"", "Entry \"Contraseña\"", "Button: Entrar", "Button: Reestablecer contraseña" })
                Assert.Contains(element, s.Screen);
        }
    }
}
