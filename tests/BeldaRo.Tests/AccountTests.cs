/*
 * End-to-end account tests that drive a simulated phone with text commands ("tap", "type",
 * "answer", "wait") and check the screen text it returns. They also reach into the backend's
 * in-memory store to create users, trust devices, clear tokens and read codes. OnPasswordPage
 * creates a unique known user and walks a fresh install to the password step; SignedInHome
 * recognises the signed-in home screen. Biometrics switches on the process-wide stub flags
 * CrossFingerprint.Available and BiometricManager.Enrolled and resets them in finally, so tests
 * that run later see no biometrics.
 */
using System;
using AndroidX.Biometric;
using Backend;
using Plugin.Fingerprint;
using Xamarin.Essentials;
using Xunit;

namespace BeldaRo.Tests
{
    /// <summary>
    /// Sign-in, two-factor, sign-up, password reset, biometrics and session expiry, as a person does them.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// A fresh install on the password page of a new account made in the backend stand-in.
        /// </summary>
        static Phone OnPasswordPage(out string email)
        {
            var phone = Phone.Start();
            email = "known" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            // The user is given Phone.Password, so the password step can succeed later without
            // further setup.
            BackendServer.Store.Users[email] = new User { Email = email, Password = Phone.Password, SenderId = BackendServer.Store.NextId() };
            // Skips the intro, opens sign-in and submits the email; because the store knows this
            // email, the flow goes to password entry rather than sign-up.
            phone.Do("tap OMITIR", "tap SignInOrSignUpButton", "type emailEntry " + email, "tap Siguiente");
            return phone;
        }

        static bool SignedInHome(Phone phone)
        {
            // Both checks are needed: the transfers button shows the home page, and the missing
            // sign-in button tells a signed-in home apart from a guest one.
            return phone.Text.Contains("#SeeMoreTransfersButton") && !phone.Text.Contains("#SignInOrSignUpButton");
        }

        [Fact]
        public void SignInEmail()
        {
            var phone = Phone.Start();
            // An email the store lacks leads to sign-up, and the typed email is still kept under
            // "tempEmail".
            Assert.Contains("== SignUpPage ==", phone.Do("tap OMITIR", "tap SignInOrSignUpButton", "type emailEntry nobody@example.com", "tap Siguiente"));
            Assert.Equal("nobody@example.com", Preferences.Get("tempEmail", ""));

            phone = OnPasswordPage(out var email);
            // A known email lands on the page printed as TimeoutPage, and it is stored under
            // "tempEmail" as well.
            Assert.Contains("== TimeoutPage ==", phone.Text);
            Assert.Equal(email, Preferences.Get("tempEmail", ""));
        }

        [Fact]
        public void SignInWithPassword()
        {
            var phone = OnPasswordPage(out var email);
            Assert.DoesNotContain("Password", phone.Text);
            Assert.Contains("La contraseña no es correcta", phone.Do("type passwordEntry Wrong1234", "tap Siguiente"));
            // The right password on a device the user has not trusted leads to two-factor, not
            // home.
            Assert.Contains("== TwoFactorPage ==", phone.Do("type passwordEntry " + Phone.Password, "tap Siguiente"));

            phone = OnPasswordPage(out email);
            // The stub's device id is fixed for this machine and user, so trusting it here makes
            // the next sign-in skip two-factor.
            BackendServer.Store.Users[email].TrustedDevices.Add(Plugin.DeviceInfo.CrossDeviceInfo.Current.Id);
            phone.Do("type passwordEntry " + Phone.Password, "tap Siguiente");
            Assert.True(SignedInHome(phone), phone.Text);
            Assert.StartsWith("bearer ", Preferences.Get("BearerToken", ""));
        }

        [Fact]
        public void TwoFactorCode()
        {
            var phone = OnPasswordPage(out var email);
            Assert.Contains("enviado al correo: " + email, phone.Do("type passwordEntry " + Phone.Password, "tap Siguiente"));
            // "12" fails the app's own format check; "000000" is well formed, so the next message
            // comes from the backend.
            Assert.Contains("Código numérico incorrecto", phone.Do("type codeEntry 12", "tap Siguiente"));
            Assert.Contains("El código de verificación no es válido.", phone.Do("type codeEntry 000000", "tap Siguiente"));

            // Resend is offered only once the 30 s countdown has run out; the new code signs in.
            var first = Phone.Code(email);
            phone.Do("tap Reenviar correo");
            // Tapped before the countdown ends, the resend does nothing, so the stored code is
            // unchanged.
            Assert.Equal(first, Phone.Code(email));
            phone.Do("wait 31", "tap Reenviar correo");
            Assert.NotEqual(first, Phone.Code(email));
            phone.Do("type codeEntry " + Phone.Code(email), "tap Siguiente");
            Assert.True(SignedInHome(phone), phone.Text);
        }

        [Fact]
        public void SignUp()
        {
            var email = "new" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            var phone = Phone.Start();
            phone.Do("tap OMITIR", "tap SignInOrSignUpButton", "type emailEntry " + email, "tap Siguiente");
            // The mismatch message shows as soon as the second field is typed, with no tap.
            Assert.Contains("Las contraseñas no coinciden", phone.Do("type passwordEntry Secret123", "type confirmPasswordEntry Secret12"));
            // Ticks the acceptance checkbox before continuing.
            phone.Do("type confirmPasswordEntry Secret123", "tap acceptonly", "tap Siguiente");
            phone.Do("type NameEntry Ana", "type Last1Entry Lopez", "tap Siguiente");
            Assert.Contains("100 Main Street, Dallas, TX, USA", phone.Do("type cityEntry 100 Main"));
            // Picking the suggested address fills the ZIP field from it.
            Assert.Contains("#ZipEntry: 75201", phone.Do("tap 100 Main Street"));
            phone.Do("tap Siguiente", "type phoneEntry 2145550100");
            // Three digits fail the 10-digit US number check, so the page stays where it is.
            Assert.Contains("Ingresa un número de teléfono de EE. UU. de 10 dígitos.", phone.Do("type phoneEntry 123", "tap Siguiente"));
            Assert.Contains("== TwoFactorPage ==", phone.Do("type phoneEntry 2145550100", "tap Siguiente"));
            phone.Do("type codeEntry " + Phone.Code(email), "tap Siguiente");

            Assert.True(SignedInHome(phone), phone.Text);
            var user = BackendServer.Store.Users[email];
            Assert.Equal("Secret123", user.Password);
            Assert.Equal("2145550100", user.Profile["phone"]);
            // The city is stored in capitals, as "DALLAS", even though the address was shown in
            // mixed case.
            Assert.Equal("DALLAS", user.Profile["city"]);
        }

        [Fact]
        public void ForgotPassword()
        {
            var phone = OnPasswordPage(out var email);
            phone.Do("tap forgotpassButton");
            // The new-password form comes without the code step's loading over it.
            var printed = phone.Printed("type codeEntry " + Phone.Code(email), "tap Siguiente");
            // The last hide of the loading indicator must come after its last show, so nothing is
            // still loading over the form. If neither mark was printed, both indexes are -1 and
            // the assert fails.
            Assert.True(printed.LastIndexOf("[loading hidden]") > printed.LastIndexOf("[loading] "), printed);
            phone.Do("type passwordEntry NewPass123", "type confirmPasswordEntry NewPass123", "tap Siguiente");
            Assert.True(SignedInHome(phone), phone.Text);
            Assert.Equal("NewPass123", BackendServer.Store.Users[email].Password);
        }

        [Fact]
        public void ChangePasswordFromMore()
        {
            var phone = Phone.SignedIn(out var email);
            phone.Do("tap Más", "tap Cambiar contraseña");
            phone.Do("type codeEntry " + Phone.Code(email), "tap Siguiente");
            Assert.Contains("== MorePage ==", phone.Do("type passwordEntry NewPass123", "type confirmPasswordEntry NewPass123", "tap Siguiente"));

            // Signs out, confirms, then signs in again with the same email, so the old password
            // must now be refused.
            phone.Do("tap Cerrar sesión", "answer Sí", "tap SignInOrSignUpButton", "type emailEntry " + email, "tap Siguiente");
            Assert.Contains("La contraseña no es correcta", phone.Do("type passwordEntry " + Phone.Password, "tap Siguiente"));
            phone.Do("type passwordEntry NewPass123", "tap Siguiente");
            Assert.True(SignedInHome(phone), phone.Text);
        }

        [Fact]
        public void Biometrics()
        {
            CrossFingerprint.Available = true;
            BiometricManager.Enrolled = true;
            try
            {
                var phone = Phone.SignedIn(out var email);
                // After sign-in the app offers to enable biometrics, because the two flags above
                // are on.
                Assert.Contains("[Sí, permitir]", phone.Text);
                phone.Do("answer Sí, permitir");
                // A new password is the one biometrics signs in with; no password is kept in the plain preferences.
                phone.Do("tap Más", "tap Cambiar contraseña");
                phone.Do("type codeEntry " + Phone.Code(email), "tap Siguiente", "type passwordEntry NewPass123", "type confirmPasswordEntry NewPass123", "tap Siguiente");
                // The two values are joined, so the empty result proves that both keys are empty.
                Assert.Equal("", Preferences.Get("tempPassword", "") + Preferences.Get("biometricsPassword", ""));
                phone.Do("tap Cerrar sesión", "answer Sí");

                // Starting over the same data folder keeps the saved state, so the app asks for
                // the fingerprint at launch instead of a password.
                phone = Phone.Start(dataFolder: FileSystem.AppDataDirectory);
                Assert.Contains("Touch the sensor", phone.Text);
                phone.Do("answer Touch the sensor");
                Assert.True(SignedInHome(phone), phone.Text);

                // Refused at sign-in, then turned on in More.
                phone = Phone.SignedIn(out email);
                // Refuses the offer at sign-in, then turns biometrics on with the "off" toggle in
                // More.
                phone.Do("answer Denegar", "tap Más", "tap off");
                Assert.Equal("", Preferences.Get("biometricsPassword", ""));
                // The password for biometrics lives in SecureStorage, not in plain Preferences.
                Assert.Equal(Phone.Password, SecureStorage.GetAsync("biometricsPassword").Result);
            }
            finally
            {
                CrossFingerprint.Available = false;
                BiometricManager.Enrolled = false;
            }
        }

        [Fact]
        public void SessionExpiry()
        {
            var phone = Phone.SignedIn(out var email);
            // Removing every token from the store makes the next backend call fail as an expired
            // session.
            BackendServer.Store.Tokens.Clear();
            Assert.Contains("tu sesión expiró", phone.Do("tap Transferencias"));
            phone.Do("type passwordEntry " + Phone.Password, "tap Siguiente");
            Assert.True(SignedInHome(phone), phone.Text);

            // Inside a transfer, on a device the backend no longer trusts: after the code, back into the transfer.
            phone = Phone.SignedIn(out email);
            phone.Do("tap SendMoneyText", "type searchBar Mex", "tap Mexico", "type OriginAmount 100");
            BackendServer.Store.Tokens.Clear();
            // With the device no longer trusted, signing in again requires the code as well.
            // Afterwards the app returns to the transfer's next step, the recipients page.
            BackendServer.Store.Users[email].TrustedDevices.Clear();
            Assert.Contains("tu sesión expiró", phone.Do("tap Siguiente"));
            phone.Do("type passwordEntry " + Phone.Password, "tap Siguiente");
            Assert.Contains("== RecipientsPage ==", phone.Do("type codeEntry " + Phone.Code(email), "tap Siguiente"));

            // On the summary: sending asks to sign in again, and nothing is sent.
            phone = PaymentTests.AtPayment(1, out var user);
            PaymentTests.PayByBank(phone);
            BackendServer.Store.Tokens.Clear();
            Assert.Contains("tu sesión expiró", phone.Do("tap acceptCheck", "tap NextBtn2"));
            // The expired session stops the send, so no transfer is recorded for the user.
            Assert.Empty(user.Transfers);
        }
    }
}
