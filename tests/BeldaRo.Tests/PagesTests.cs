using System;
using Xunit;

namespace BeldaRo.Tests
{
    /// <summary>
    /// Page texts that the code fills in: formatted resource strings.
    /// </summary>
    public class PagesTests
    {
        [Fact]
        public void TransferDetailsNotifyButtonNamesTheRecipient()
        {
            var phone = Phone.SignedIn(out var email);
            ManageTests.AddTransfer(email, "Maria", DateTime.Now.AddDays(-1));

            var details = phone.Do("tap Transferencias", "tap Maria Perez");
            Assert.Contains("[Enviar instrucciones a Maria Perez]", details);
        }

        [Fact]
        public void HomeAndProfileShowTheirTextsNotResourceKeys()
        {
            var phone = Phone.SignedIn(out _);
            Assert.Contains("== Inicio ==", phone.Text);

            var profile = phone.Do("tap Más", "tap L2");
            Assert.Contains("(Repite tu correo electrónico)", profile);
            Assert.Contains("(Contraseña actual)", profile);
        }
    }
}
