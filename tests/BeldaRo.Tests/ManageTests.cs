/*
 * Drives a signed-in user through transfer history, recipients, the More tab, profile, payment
 * options, notifications and help. It checks both the screen and the shared backend store. Each
 * test signs in a fresh user with Phone.SignedIn, whose email is the key into
 * Backend.BackendServer.Store.Users. Data is then seeded straight into that store, often through
 * AddTransfer, before the step that loads it. Steps run through phone.Do, which returns the screen
 * after the last step, or through Printed, which returns what the steps print, such as what would
 * be opened. Store assertions prove what the app sent; screen assertions prove what it showed.
 */
using System;
using System.Linq;
using Xunit;

namespace BeldaRo.Tests
{
    /// <summary>
    /// A signed-in user's own things: transfer history, recipients, the More tab, profile,
    /// payment options, notifications, help, errors and the back button.
    /// </summary>
    public class ManageTests
    {
        [Fact]
        public void TransferHistoryListsTheTransfersAndPullRefreshes()
        {
            var phone = Phone.SignedIn(out var email);
            // Maria is added before the Transfers tab is first opened, so the first load already
            // includes her.
            AddTransfer(email, "Maria", DateTime.Now.AddDays(-3));

            Assert.Contains("Maria Perez", phone.Do("tap Transferencias"));
            // Jose is added after the list loaded; he shows only because "pull" fetches the
            // history again.
            AddTransfer(email, "Jose", DateTime.Now.AddDays(-1));
            Assert.Contains("Jose Perez", phone.Do("pull"));
        }

        [Fact]
        public void TransferHistorySearchesByNameDateAndTrackingCode()
        {
            var phone = Phone.SignedIn(out var email);
            AddTransfer(email, "Maria", DateTime.Now.AddDays(-3));
            // Luis is returned so his Pin can be typed in the tracking code search later.
            var luis = AddTransfer(email, "Luis", DateTime.Now.AddDays(-20));
            phone.Do("tap Transferencias");

            // Each search opens the popup with cancelButtonLabel, types into E1 and submits with
            // SEARCH_Label.
            var byName = phone.Do("tap cancelButtonLabel", "type E1 luis", "tap SEARCH_Label");
            Assert.DoesNotContain("Maria Perez", byName);
            Assert.Contains("Luis Perez", byName);

            // After a name that matches nothing, an empty search is refused: the popup closes and
            // the whole list comes back.
            Assert.Contains("Aún no tienes transferencias", phone.Do("tap cancelButtonLabel", "type E1 nadie", "tap SEARCH_Label"));
            var empty = phone.Do("tap cancelButtonLabel", "tap SEARCH_Label");
            Assert.Contains("Maria Perez", empty);

            // The picked date is ten days back: Maria, three days old, is on or after it and
            // shows. Luis, twenty days old, is before it and is left out.
            var byDate = phone.Do("tap cancelButtonLabel", "tap ic_calendar.png", "answer " + DateTime.Now.AddDays(-10).ToString("yyyy-MM-dd"), "tap SEARCH_Label");
            Assert.Contains("Maria Perez", byDate);
            Assert.DoesNotContain("Luis Perez", byDate);

            // Searching by Luis's Pin alone returns only his transfer, not Maria's.
            var byCode = phone.Do("tap cancelButtonLabel", "tap off", "type trackingEntry " + luis.Pin, "tap SEARCH_Label");
            Assert.DoesNotContain("Maria Perez", byCode);
            Assert.Contains("Luis Perez", byCode);
        }

        [Fact]
        public void TransferDetailsShowTheTransferItsReceiptCallAndInstructions()
        {
            var phone = Phone.SignedIn(out var email);
            var luis = AddTransfer(email, "Luis", DateTime.Now.AddDays(-1));

            // A transfer in the list opens by tapping its recipient's full name.
            var details = phone.Do("tap Transferencias", "tap Luis Perez");
            Assert.Contains("== TransferDetails ==", details);
            Assert.Contains(luis.Pin, details);
            Assert.Contains("[Enviar instrucciones a Luis Perez]", details);
            Assert.Contains("Receipt PIN " + luis.Pin, phone.Do("tap ViewReceiptBtn"));
            // One Printed call gathers the output of the call and of the instructions. The "En
            // español" answer chooses the language of the message that carries the PIN.
            var printed = phone.Printed("back", "tap Llámanos", "tap Enviar instrucciones", "answer En español");
            Assert.Contains("[opens] phone dialer", printed);
            Assert.Contains("PIN: " + luis.Pin, printed);
            // Back from the details page lands on the transfers list, not on Home.
            Assert.Contains("== TransfersPage ==", phone.Do("back"));
        }

        [Fact]
        public void ValidationErrorFromTheBackendShowsInTheErrorsPopup()
        {
            var phone = Phone.SignedIn(out var email);

            // L2 opens the profile. "Ana1" holds a digit, which the backend refuses with the
            // message shown in the errors popup.
            phone.Do("tap Más", "tap L2", "tap Nombre completo", "type NameEntry Ana1");
            var popup = phone.Do("tap Guardar cambios");
            Assert.Contains("Atención", popup);
            Assert.Contains("Usa solo letras en el nombre.", popup);
            // OK keeps the user on the name edit page, so the entry can be corrected.
            Assert.Contains("== EditSenderNamePage ==", phone.Do("tap OK"));
            // The stored first name is still "Ana", so the refused save changed nothing on the
            // server.
            Assert.Equal("Ana", Backend.BackendServer.Store.Users[email].Profile["firstName"]?.ToString());
        }

        [Fact]
        public void UnreachableBackendOffersTryAgainWhichRepeatsTheCall()
        {
            // Only Phone.Start is used here: the user is signing up with a new email, not signed
            // in.
            var phone = Phone.Start();
            phone.Do("tap OMITIR", "tap SignInOrSignUpButton", "type emailEntry nobody@example.com");

            // The phone loses the backend: its host name no longer resolves.
            BeldaRo.Data.RestApiClient.Create("http://backend.invalid");
            var alert = phone.Do("tap Siguiente");
            Assert.Contains("Intentar de nuevo", alert);

            // The address is restored before the retry, which is why the repeated call reaches the
            // backend and lands on SignUpPage.
            BeldaRo.Data.RestApiClient.Create(Environment.GetEnvironmentVariable("BELDARO_API_URL"));
            Assert.Contains("== SignUpPage ==", phone.Do("answer Intentar de nuevo"));
        }

        [Fact]
        public void MoreTabOpensLegalLinksAndSignsOut()
        {
            var phone = Phone.SignedIn(out _);

            // While signed in on More, the Shell background is white.
            var printed = phone.Printed("tap Más", "tap Avisos legales");
            Assert.Contains("[opens] browser", printed);
            Assert.Contains("legal-notices", printed);
            Assert.Equal(Xamarin.Forms.Color.White, Xamarin.Forms.Shell.GetBackgroundColor(Xamarin.Forms.Shell.Current));

            phone.Do("tap Cerrar sesión");
            // Sign out needs the "Sí" answer. Afterwards the signed-out Home shows
            // SignInOrSignUpButton and a tinted Shell background instead of white.
            var home = phone.Do("answer Sí");
            Assert.Contains("SignInOrSignUpButton", home);
            Assert.Equal(Xamarin.Forms.Color.FromRgba(0, 104 / 255.0, 183 / 255.0, 0.1), Xamarin.Forms.Shell.GetBackgroundColor(Xamarin.Forms.Shell.Current));
        }

        [Fact]
        public void DeleteAccountRemovesItFromTheBackend()
        {
            var phone = Phone.SignedIn(out var email);

            // Deleting takes two answers, Continuar and then ¡Entendido!; the user's entry is gone
            // from the store only after both.
            phone.Do("tap Más", "tap Eliminar cuenta", "answer Continuar");
            var home = phone.Do("answer ¡Entendido!");
            Assert.False(Backend.BackendServer.Store.Users.ContainsKey(email));
            Assert.Contains("SignInOrSignUpButton", home);
        }

        [Fact]
        public void PushNamingAPinOpensTheTransferDetails()
        {
            var phone = Phone.SignedIn(out var email);
            var transfer = AddTransfer(email, "Maria", DateTime.Now.AddDays(-1));

            // The push payload is JSON naming the transfer by PinNumber; it opens the details
            // without the tabs being used first.
            var details = phone.Do("push {\"PinNumber\":\"" + transfer.Pin + "\"}");
            Assert.Contains("== TransferDetails ==", details);
            Assert.Contains(transfer.Pin, details);
        }

        [Fact]
        public void HelpPopupOpensFaqCallAndEmail()
        {
            var phone = Phone.SignedIn(out _);

            // The help popup still offers the FAQ after the call, but is opened again with
            // Label_Help2 before the email choice.
            var printed = phone.Printed("tap Transferencias", "tap Label_Help2", "tap Llámanos", "tap Ver preguntas frecuentes", "tap Label_Help2", "tap Escríbenos");
            Assert.Contains("[opens] browser", printed);
            Assert.Contains("[opens] phone dialer", printed);
            Assert.Contains("[opens] email to", printed);
            // Closing the help popup with closeImage prints a Google Play store link and leaves
            // the user on TransfersPage.
            printed = phone.Printed("tap Label_Help2", "tap closeImage");
            Assert.Contains("== TransfersPage ==", phone.Text);
            Assert.Contains("[opens] https://play.google.com/store/apps/details?id=", printed);
        }

        [Fact]
        public void ChatOpensFromMoreAndFromTheHelpPopupAndCloses()
        {
            var phone = Phone.SignedIn(out _);

            // Chat opened from More returns to More both by its close icon and by back. Opened
            // from the help popup on Transfers, back returns to TransfersPage.
            Assert.Contains("[web] Chat", phone.Do("tap Más", "tap Chatea con nosotros"));
            Assert.Contains("== MorePage ==", phone.Do("tap ic_close_black"));
            phone.Do("tap Chatea con nosotros");
            Assert.Contains("== MorePage ==", phone.Do("back"));
            Assert.Contains("[web] Chat", phone.Do("tap Transferencias", "tap Label_Help2", "tap Chatea con nosotros"));
            Assert.Contains("== TransfersPage ==", phone.Do("back"));
        }

        [Fact]
        public void ManageProfileShowsTheProfileAndSavesIt()
        {
            var phone = Phone.SignedIn(out var email);

            var profile = phone.Do("tap Más", "tap L2");
            Assert.Contains("== ManageProfilePage ==", profile);
            Assert.Contains("Ana Lopez", profile);
            Assert.Contains("(Contraseña actual)", profile);
            // Line endings are normalised because the screen text may use "\r\n" between the
            // address label and its value.
            Assert.Contains("Dirección #L3\n100 Main Street", profile.Replace("\r", ""));
            Assert.Contains("(o) Español", profile);
            // The postal entry on the profile page is saved by Guardar and reaches the store as
            // the zip.
            phone.Do("type postal 75202", "tap Guardar");
            Assert.Equal("75202", Backend.BackendServer.Store.Users[email].Profile["zip"]?.ToString());
            // The address has its own page, whose SaveBtn saves a second zip, 75209, and returns
            // to the profile.
            Assert.Contains("== EditSenderAddressPage ==", phone.Do("tap Dirección"));
            // The profile's state is stored as "TX", which the state list has only by name.
            Assert.Contains("== ManageProfilePage ==", phone.Do("type ZipEntry 75209", "tap SaveBtn"));
            Assert.Equal("75209", Backend.BackendServer.Store.Users[email].Profile["zip"]?.ToString());

            // A profile with no city does not load: the language stays, on the screen and on the server.
            phone = Phone.SignedIn(out email);
            // The city is cleared in the store after sign-in and before the profile opens, so the
            // profile load sees the null.
            Backend.BackendServer.Store.Users[email].Profile["city"] = null;
            Assert.Contains("(o) Español", phone.Do("tap Más", "tap L2"));
            // The absence of defaultLanguageId shows that no language was saved to the server for
            // this profile.
            Assert.False(Backend.BackendServer.Store.Users[email].Profile.ContainsKey("defaultLanguageId"));
        }

        [Fact]
        public void ProfileNameIsEditedWithItsIdInformationPage()
        {
            var phone = Phone.SignedIn(out var email);

            // The ID information page opens from the name edit page, and back returns there, so
            // the name can still be saved.
            Assert.Contains("== IDInformationPage ==", phone.Do("tap Más", "tap L2", "tap Nombre completo", "tap Datos de identificación – Usuario"));
            Assert.Contains("== ManageProfilePage ==", phone.Do("back", "type NameEntry Anita", "tap Guardar cambios"));
            Assert.Equal("Anita", Backend.BackendServer.Store.Users[email].Profile["firstName"]?.ToString());
        }

        [Fact]
        public void ProfilePhoneIsSavedWithItsCodeAndAnotherTabLeavesThePages()
        {
            var phone = Phone.SignedIn(out var email);

            // Three pages over More: a tap on Home drops them once, as with the other tabs.
            phone.Do("tap Más", "tap L2", "tap L4");
            // Phone.Code gives the verification code for this user, which must be entered before
            // the phone number page.
            phone.Do("type codeEntry " + Phone.Code(email), "tap Siguiente");
            Assert.Contains("== Inicio ==", phone.Do("tap TELBEDOR"));

            phone.Do("tap Más", "tap L2", "tap L4");
            // The second time the code is entered, the new phone number is typed and saved.
            phone.Do("type codeEntry " + Phone.Code(email), "tap Siguiente", "type phoneEntry 2145550122");
            Assert.Contains("== ManageProfilePage ==", phone.Do("tap Guardar cambios"));
            // The number is stored as typed, with no country code added.
            Assert.Equal("2145550122", Backend.BackendServer.Store.Users[email].Profile["phone"]?.ToString());
        }

        [Fact]
        public void DocumentsAreSubmittedFromTheProfile()
        {
            var phone = Phone.SignedIn(out var email);

            // A social security number left out is asked for, not reported as sent.
            Assert.Contains("Ingresa el número de identificación.", phone.Do("tap Más", "tap L2", "tap Enviar documentos", "pick IdTypePicker Social Security Number", "tap NextBtn"));
            // OK dismisses the error; switching to Passport and giving a number lets the document
            // go through.
            phone.Do("tap OK", "pick IdTypePicker Passport", "type IdNumberEntry P7654321");
            Assert.Contains("== ManageProfilePage ==", phone.Do("tap NextBtn", "answer Aceptar"));
            // Assert.Single proves exactly one document was stored, so the refused attempt sent
            // nothing.
            Assert.Equal("P7654321", Assert.Single(Backend.BackendServer.Store.Users[email].Documents)["IdNumber"]?.ToString());
        }

        [Fact]
        public void PaymentOptionsListsSavedMethodsAndDeleteReloads()
        {
            var phone = Phone.SignedIn(out var email);
            var methods = Backend.BackendServer.Store.Users[email].PaymentMethods;
            // Both methods are seeded after sign-in but before L3 opens, so the options page loads
            // them from the store.
            methods.Add(new Backend.PaymentMethod { Id = 9001, SenderPaymentMethodId = 1, Description = "Debit card ****1111", CardTypeCode = "001", FourDigits = "1111" });
            methods.Add(new Backend.PaymentMethod { Id = 9002, SenderPaymentMethodId = 2, Description = "Credit card ****2222", CardTypeCode = "002", FourDigits = "2222" });

            var list = phone.Do("tap Más", "tap L3");
            Assert.Contains("Debit card ****1111", list);
            Assert.Contains("Credit card ****2222", list);

            // The first delete icon belongs to the debit card; the list reloads and only the
            // credit card is left.
            var after = phone.Do("tap ic_delete");
            Assert.DoesNotContain("Debit card ****1111", after);
            Assert.Contains("Credit card ****2222", after);
        }

        [Fact]
        public void ManageRecipientsEditsNamePhoneAndAddressThenDeletes()
        {
            var phone = Phone.SignedIn(out var email);
            AddTransfer(email, "Maria", DateTime.Now.AddDays(-1));
            // Recipients[0] is the one AddTransfer created; its fields are moved to Guatemala so
            // Guatemala's phone rule applies.
            var recipient = Backend.BackendServer.Store.Users[email].Recipients[0];
            foreach (var (key, value) in new[] { ("Country", "Guatemala"), ("CountryAbbr", "GTM"), ("State", "Quetzaltenango"), ("City", "Quetzaltenango"), ("Phone", "55501234") })
            {
                recipient.Fields[key] = value;
            }

            Assert.Contains("- Maria Perez", phone.Do("tap RecipientsLabel"));
            // The surname is changed first, and Guardar cambios saves it before the contact
            // section is edited.
            phone.Do("tap ic_edit.png", "tap ic_edit.png", "type Last1Entry Gomez", "tap Guardar cambios");
            // The phone is checked by the rule of the recipient's own country.
            Assert.Contains("Ingresa un número de teléfono de Guatemala de 8 dígitos.", phone.Do("tap ic_edit.png (3)", "type PhoneEntry 5550123"));
            phone.Do("type PhoneEntry 55501234", "pick StatePicker Guatemala", "type StreetAddressEntry Calle 9", "tap Guardar cambios");
            // A further Guardar cambios leaves the edit page and shows the recipients list.
            var list = phone.Do("tap Guardar cambios");

            Assert.Contains("- Maria Gomez", list);
            Assert.Equal("Gomez", recipient.Fields["Last1"]?.ToString());
            Assert.Equal("55501234", recipient.Fields["Phone"]?.ToString());
            // Picking the Guatemala state changes the stored city from Quetzaltenango to Ciudad de
            // Guatemala.
            Assert.Equal("Ciudad de Guatemala", recipient.Fields["City"]?.ToString());
            // Deleting needs the Aceptar answer; the store's recipient list is then empty.
            Assert.DoesNotContain("Maria Gomez", phone.Do("tap ic_edit.png", "tap Eliminar", "answer Aceptar"));
            Assert.Empty(Backend.BackendServer.Store.Users[email].Recipients);
        }

        [Fact]
        public void NewPushTokenRegistersTheDeviceWithTheBackend()
        {
            Phone.SignedIn(out _);

            // The token Firebase handed this launch at start, kept by the app, is the device's one at the backend.
            Assert.Equal(Xamarin.Essentials.Preferences.Get("FirebaseToken", ""), Backend.BackendServer.Store.Devices[Plugin.DeviceInfo.CrossDeviceInfo.Current.Id]);
        }

        [Fact]
        public void HomeOpensTheNotificationsPageWhichBackAndCloseLeave()
        {
            var phone = Phone.SignedIn(out _);

            // On Home, cancelButton opens notifications; both back and cancelButtonLabel return to
            // Inicio.
            Assert.Contains("== NotificationsPage ==", phone.Do("tap cancelButton"));
            Assert.Contains("== Inicio ==", phone.Do("back"));
            phone.Do("tap cancelButton");
            Assert.Contains("== Inicio ==", phone.Do("tap cancelButtonLabel"));
        }

        [Fact]
        public void HomeShowsTheLastTransfersAndATapOpensTheDetails()
        {
            var phone = Phone.SignedIn(out var email);
            AddTransfer(email, "Maria", DateTime.Now.AddDays(-3));

            // Home is left and reached again through TELBEDOR after the transfer was added, and
            // then lists it.
            Assert.Contains("Maria Perez |", phone.Do("tap Transferencias", "tap TELBEDOR"));
            // The recipients strip above shows the name alone; the transfer's line goes on.
            Assert.Contains("== TransferDetails ==", phone.Do("tap Maria Perez |"));
        }

        /// <summary>
        /// Puts a sent transfer to a new recipient (Mexico, cash pickup) in the backend stand-in.
        /// </summary>
        internal static Backend.Transfer AddTransfer(string email, string recipient, DateTime date)
        {
            // Writes straight into the shared store and returns the transfer, so callers can read
            // its Pin and search or open it.
            var store = Backend.BackendServer.Store;
            var user = store.Users[email];
            // Each call makes a new recipient with a fresh id from NextId, so repeated calls never
            // share one.
            var r = new Backend.Recipient { RecipientId = store.NextId() };
            r.Fields["FirstName"] = recipient;
            r.Fields["Last1"] = "Perez";
            r.Fields["Country"] = "Mexico";
            r.Fields["CountryAbbr"] = "MEX";
            r.Fields["State"] = "Jalisco";
            r.Fields["City"] = "Guadalajara";
            r.Fields["Phone"] = "3312345678";
            r.Fields["Address"] = "Calle 1";
            user.Recipients.Add(r);
            // The preparation gets a new Guid id and a quote priced by the store itself, with the
            // same numbers the app would see.
            var prep = new Backend.Prep
            {
                Id = Guid.NewGuid().ToString(),
                OriState = "TX",
                DestCountry = "MEX",
                DestCurrency = "MXN",
                TranTypeId = 1,
                DeliveryType = "P",
                StyleId = 1,
                PayerCode = "MX-0001",
                RecipientId = r.RecipientId,
                Quote = store.Price("MEX", "MXN", 1, "MX-0001", 3, 100, null, null),
                Pin = store.NextId().ToString() + "77"
            };
            // The transfer reuses the preparation's Pin, so searches, pushes and receipts can all
            // find it by that value.
            var t = new Backend.Transfer { Pin = prep.Pin, Date = date, Prep = prep, Recipient = r, PayerName = "Banco del Sol", PaymentMethod = "Debit card ****1111" };
            user.Transfers.Add(t);
            return t;
        }
    }
}
