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
        public void TransferHistoryListsSearchesAndShowsDetails()
        {
            var phone = Phone.SignedIn(out var email);
            AddTransfer(email, "Maria", DateTime.Now.AddDays(-3));
            var luis = AddTransfer(email, "Luis", DateTime.Now.AddDays(-20));

            var list = phone.Do("tap Transferencias");
            Assert.Contains("Maria Perez", list);
            Assert.Contains("Luis Perez", list);
            AddTransfer(email, "Jose", DateTime.Now.AddDays(-1));
            Assert.Contains("Jose Perez", phone.Do("pull"));

            var byName = phone.Do("tap cancelButtonLabel", "type E1 luis", "tap SEARCH_Label");
            Assert.DoesNotContain("Maria Perez", byName);
            Assert.Contains("Luis Perez", byName);

            // An empty search is refused: the popup closes and the whole list comes back.
            var empty = phone.Do("tap cancelButtonLabel", "tap SEARCH_Label");
            Assert.Contains("Maria Perez", empty);

            var byDate = phone.Do("tap cancelButtonLabel", "tap ic_calendar.png", "answer " + DateTime.Now.AddDays(-10).ToString("yyyy-MM-dd"), "tap SEARCH_Label");
            Assert.Contains("Maria Perez", byDate);
            Assert.DoesNotContain("Luis Perez", byDate);

            var byCode = phone.Do("tap cancelButtonLabel", "tap off", "type trackingEntry " + luis.Pin, "tap SEARCH_Label");
            Assert.DoesNotContain("Maria Perez", byCode);
            Assert.Contains("Luis Perez", byCode);

            var details = phone.Do("tap Luis Perez");
            Assert.Contains("== TransferDetails ==", details);
            Assert.Contains(luis.Pin, details);
            Assert.Contains("[Enviar instrucciones a Luis Perez]", details);
            Assert.Contains("Receipt PIN " + luis.Pin, phone.Do("tap ViewReceiptBtn"));
            var printed = phone.Printed("back", "tap Llámanos", "tap Enviar instrucciones", "answer En español");
            Assert.Contains("[opens] phone dialer", printed);
            Assert.Contains("PIN: " + luis.Pin, printed);
        }

        [Fact]
        public void ValidationErrorFromTheBackendShowsInTheErrorsPopup()
        {
            var phone = Phone.SignedIn(out var email);

            phone.Do("tap Más", "tap L2", "tap Nombre completo", "type NameEntry Ana1");
            var popup = phone.Do("tap Guardar cambios");
            Assert.Contains("Atención", popup);
            Assert.Contains("InvalidName", popup);
            Assert.Contains("== EditSenderNamePage ==", phone.Do("tap OK"));
            Assert.Equal("Ana", Backend.BackendServer.Store.Users[email].Profile["firstName"]?.ToString());
        }

        [Fact]
        public void UnreachableBackendOffersTryAgainWhichRepeatsTheCall()
        {
            var phone = Phone.Start();
            phone.Do("tap OMITIR", "tap SignInOrSignUpButton", "type emailEntry nobody@example.com");

            // The phone loses the backend: its host name no longer resolves.
            BeldaRo.Data.RestApiClient.Create("http://backend.invalid");
            var alert = phone.Do("tap Siguiente");
            Assert.Contains("Intentar de nuevo", alert);

            BeldaRo.Data.RestApiClient.Create(Environment.GetEnvironmentVariable("BELDARO_API_URL"));
            Assert.Contains("== SignUpPage ==", phone.Do("answer Intentar de nuevo"));
        }

        [Fact]
        public void MoreTabOpensLegalLinksAndSignsOut()
        {
            var phone = Phone.SignedIn(out _);
            var console = CaptureConsole();

            phone.Do("tap Más", "tap Avisos legales");
            Assert.Contains("[opens] browser", console.ToString());
            Assert.Contains("legal-notices", console.ToString());
            Assert.Contains("[web] Chat", phone.Do("tap Chatea con nosotros"));
            Assert.Contains("== MorePage ==", phone.Do("tap ic_close_black"));
            phone.Do("tap Chatea con nosotros");
            Assert.Contains("== MorePage ==", phone.Do("back"));

            phone.Do("tap Cerrar sesión");
            var home = phone.Do("answer Sí");
            Assert.Contains("SignInOrSignUpButton", home);
        }

        [Fact]
        public void DeleteAccountRemovesItFromTheBackend()
        {
            var phone = Phone.SignedIn(out var email);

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

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Xamarin.Forms.MessagingCenter.Send("{\"PinNumber\":\"" + transfer.Pin + "\"}", "RedirectNotification"));
            var details = phone.Do("");
            Assert.Contains("== TransferDetails ==", details);
            Assert.Contains(transfer.Pin, details);
        }

        [Fact]
        public void HelpPopupOpensFaqCallAndEmail()
        {
            var phone = Phone.SignedIn(out _);
            var console = CaptureConsole();

            phone.Do("tap Transferencias", "tap Label_Help2", "tap Ver preguntas frecuentes", "tap Llámanos", "tap Escríbenos");
            Assert.Contains("[opens] browser", console.ToString());
            Assert.Contains("[opens] phone dialer", console.ToString());
            Assert.Contains("[opens] email to", console.ToString());
            Assert.Contains("[web] Chat", phone.Do("tap Chatea con nosotros"));
            Assert.Contains("== TransfersPage ==", phone.Do("back"));
        }

        [Fact]
        public void BackFromTransferDetailsReturnsToTheList()
        {
            var phone = Phone.SignedIn(out var email);
            AddTransfer(email, "Maria", DateTime.Now.AddDays(-1));

            phone.Do("tap Transferencias", "tap Maria Perez");
            var list = phone.Do("back");
            Assert.Contains("== TransfersPage ==", list);
        }

        [Fact]
        public void ManageProfileShowsTheProfileAndEditsTheName()
        {
            var phone = Phone.SignedIn(out var email);
            Assert.Contains("== Inicio ==", phone.Text);

            var profile = phone.Do("tap Más", "tap L2");
            Assert.Contains("== ManageProfilePage ==", profile);
            Assert.Contains("Ana Lopez", profile);
            Assert.Contains("(Contraseña actual)", profile);
            Assert.Contains("Dirección\n100 Main Street", profile.Replace("\r", ""));
            Assert.Contains("(o) Español", profile);
            phone.Do("type postal 75202", "tap Guardar");
            Assert.Equal("75202", Backend.BackendServer.Store.Users[email].Profile["zip"]?.ToString());

            Assert.Contains("== IDInformationPage ==", phone.Do("tap Nombre completo", "tap Datos de identificación – Usuario"));
            phone.Do("back", "type NameEntry Anita", "tap Guardar cambios");
            Assert.Equal("Anita", Backend.BackendServer.Store.Users[email].Profile["firstName"]?.ToString());
            Assert.Contains("== EditSenderAddressPage ==", phone.Do("tap Dirección"));
        }

        [Fact]
        public void PaymentOptionsListsSavedMethodsAndDeleteReloads()
        {
            var phone = Phone.SignedIn(out var email);
            var methods = Backend.BackendServer.Store.Users[email].PaymentMethods;
            methods.Add(new Backend.PaymentMethod { Id = 9001, SenderPaymentMethodId = 1, Description = "Debit card ****1111", CardTypeCode = "001", FourDigits = "1111" });
            methods.Add(new Backend.PaymentMethod { Id = 9002, SenderPaymentMethodId = 2, Description = "Credit card ****2222", CardTypeCode = "002", FourDigits = "2222" });

            var list = phone.Do("tap Más", "tap L3");
            Assert.Contains("Debit card ****1111", list);
            Assert.Contains("Credit card ****2222", list);

            var after = phone.Do("tap ic_delete");
            Assert.DoesNotContain("Debit card ****1111", after);
            Assert.Contains("Credit card ****2222", after);
        }

        [Fact]
        public void ManageRecipientsEditsNamePhoneAndAddress()
        {
            var phone = Phone.SignedIn(out var email);
            AddTransfer(email, "Maria", DateTime.Now.AddDays(-1));
            var recipient = Backend.BackendServer.Store.Users[email].Recipients[0];

            Assert.Contains("- Maria Perez", phone.Do("tap RecipientsLabel"));
            // The edit icons' taps (images without text on the host's screen).
            OnPage<BeldaRo.ViewModels.RecipientsViewModel>(vm => vm.EditRecipientCommand.Execute(recipient.RecipientId));
            phone.Do("");
            OnPage<BeldaRo.ViewModels.EditRecipientViewModel>(vm => vm.EditRecipientNameCommand.Execute(vm.CurrentRecipient));
            phone.Do("", "type Last1Entry Gomez", "tap Guardar cambios");
            OnPage<BeldaRo.ViewModels.EditRecipientViewModel>(vm => vm.EditRecipientPhoneCommand.Execute(vm.CurrentRecipient));
            phone.Do("", "tap CheckPhone", "pick StatePicker Nuevo Leon", "type StreetAddressEntry Calle 9", "tap Guardar cambios");
            var list = phone.Do("tap Guardar cambios");

            Assert.Contains("- Maria Gomez", list);
            Assert.Equal("Gomez", recipient.Fields["Last1"]?.ToString());
            Assert.Equal("", recipient.Fields["Phone"]?.ToString());
            Assert.Equal("Monterrey", recipient.Fields["City"]?.ToString());
        }

        [Fact]
        public void NewPushTokenRegistersTheDeviceWithTheBackend()
        {
            var phone = Phone.SignedIn(out _);

            // What the host's push service does on a new token.
            System.Threading.Tasks.Task registration = null;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => registration = BeldaRo.Services.ServiceContainer.Resolve<BeldaRo.Abstractions.INotificationRegistrationService>().RefreshRegistrationAsync("fcm-token-1"));
            phone.Do("");
            Assert.True(registration.Wait(10000));
            Assert.Contains("fcm-token-1", Backend.BackendServer.Store.Devices.Values);
        }

        [Fact]
        public void HomeOpensTheNotificationsPage()
        {
            var phone = Phone.SignedIn(out var email);
            AddTransfer(email, "Maria", DateTime.Now.AddDays(-3));
            AddTransfer(email, "Luis", DateTime.Now.AddDays(-1));

            Assert.Contains("== NotificationsPage ==", phone.Do("tap cancelButton"));
            var home = phone.Do("back");
            Assert.Contains("Maria Perez", home);
            Assert.Contains("Luis Perez", home);
            phone.Do("tap cancelButton");
            Assert.Contains("== Inicio ==", phone.Do("tap cancelButtonLabel"));
            // The recipients strip above shows the name alone; the transfer's line goes on.
            Assert.Contains("== TransferDetails ==", phone.Do("tap Maria Perez |"));
        }

        /// <summary>
        /// Runs an action on the shown page's view model on the main thread, as a tap on a
        /// text-less image of that page does.
        /// </summary>
        static void OnPage<T>(Action<T> action)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => action((T)Xamarin.Forms.Shell.Current.CurrentPage.BindingContext));
        }

        /// <summary>
        /// What the host prints on its console from now on (opened links, dialer, e-mail).
        /// </summary>
        static System.IO.StringWriter CaptureConsole()
        {
            var writer = new System.IO.StringWriter();
            Console.SetOut(writer);
            return writer;
        }
        /// <summary>
        /// Puts a sent transfer to a new recipient (Mexico, cash pickup) in the backend stand-in.
        /// </summary>
        internal static Backend.Transfer AddTransfer(string email, string recipient, DateTime date)
        {
            var store = Backend.BackendServer.Store;
            var user = store.Users[email];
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
            var t = new Backend.Transfer { Pin = prep.Pin, Date = date, Prep = prep, Recipient = r, PayerName = "Banco del Sol", PaymentMethod = "Debit card ****1111" };
            user.Transfers.Add(t);
            return t;
        }
    }
}
