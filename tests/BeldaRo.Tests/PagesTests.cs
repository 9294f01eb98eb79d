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
    }
}
