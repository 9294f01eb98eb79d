/*
 * These tests drive the sign-in flow with bad input and check that each form stops on its error
 * text instead of moving on: an email missing its domain, then a password both entries agree on.
 */
using Xunit;

namespace BeldaRo.Tests
{
    /// <summary>
    /// The app's own text rules (AppShell.RegExFor*), through the pages that apply them.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void AccountFormsRefuseAMalformedEmailAndAWeakPassword()
        {
            var phone = Phone.Start();
            var email = phone.Do("tap OMITIR", "tap SignInOrSignUpButton", "type emailEntry bad@", "tap Siguiente");
            Assert.Contains("== SignInSignUpPage ==", email);
            Assert.Contains("El correo electrónico es incorrecto.", email);

            // A valid email gets past the email step. Both password entries match and the terms
            // box is ticked, so only the password rule can reject "secret12" when Next is tapped.
            phone.Do("type emailEntry nobody@example.com", "tap Siguiente", "type passwordEntry secret12", "type confirmPasswordEntry secret12", "tap acceptonly");
            Assert.Contains("La contraseña no es correcta", phone.Do("tap Siguiente"));
        }
    }
}
