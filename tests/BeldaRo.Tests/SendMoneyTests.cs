/*
 * These tests walk the send-money flow on a simulated phone through Phone.Do, which takes a list
 * of scripted gestures and returns the screen as text. They check the quote, the recipient and
 * delivery steps, and the preparation record the backend keeps for the transfer. ToMexico and
 * AmountThenNext are the shared openings that bring each test to the amount or recipient step.
 * Tests that need state reach straight into BackendServer.Store, either to seed recipients and
 * branches before tapping or to read back the preparation and user profile afterwards.
 */
using System.Linq;
using Backend;
using Xunit;

namespace BeldaRo.Tests
{
    /// <summary>
    /// Send money from Home: amount, destination and delivery.
    /// </summary>
    public class SendMoneyTests
    {
        /// <summary>
        /// Home's send button, then Mexico from the country search.
        /// </summary>
        static string ToMexico(Phone phone)
        {
            // Typing "Mex" filters the country list so that a "Mexico" entry can be tapped; the
            // returned text is the amount screen for that destination.
            return phone.Do("tap SendMoneyText", "type searchBar Mex", "tap Mexico");
        }

        [Fact]
        public void QuoteFollowsTheAmountsTheStyleAndTheDelivery()
        {
            var phone = Phone.Start();
            phone.Do("tap OMITIR");

            var screen = ToMexico(phone);
            Assert.Contains("#searchBar: MEXICO", screen);
            Assert.Contains("Cash pickup", screen);
            // 17.05 is the rate shown for this corridor, and the conversions below are checked
            // against it.
            Assert.Contains("1 USD = 17.05 MXN**", screen);

            screen = phone.Do("type OriginAmount 100");
            // 100 × 17.05 = 1705, so the destination amount is filled in from the origin amount.
            Assert.Contains("#DestinationAmount: 1705", screen);
            screen = phone.Do("type DestinationAmount 3410");
            // It also works in reverse: 3410 / 17.05 = 200.
            Assert.Contains("#OriginAmount: 200", screen);
            screen = phone.Do("type OriginAmount 1..5");
            // A second decimal point in the typed text is dropped, so "1..5" is kept as 1.5.
            Assert.Contains("#OriginAmount: 1.5", screen);
            screen = phone.Do("type OriginAmount");
            // Carriage returns are removed so that "\n" marks the end of the value, which
            // separates a bare 1 from 1.5.
            Assert.Contains("#OriginAmount: 1\n", screen.Replace("\r", ""));

            screen = phone.Do("tap Fast");
            Assert.Contains("llegaMinutes", screen);
            // Choosing the Fast style changes both the arrival text and the fee listed under the
            // debit card.
            Assert.Contains("Debit card\nUSD $7.49", screen.Replace("\r", ""));
            screen = phone.Do("tap _switchDeliveryOption");
            Assert.Contains("Bank deposit", screen);
        }

        [Fact]
        public void SignedOutTheLegalInformationShowsAndNextAsksToSignIn()
        {
            var phone = Phone.Start();
            phone.Do("tap OMITIR");
            ToMexico(phone);

            Assert.Contains("Avisos legales", phone.Do("tap Ver información legal"));
            // OK closes the legal alert. Next then sends a signed-out user to sign in, not to the
            // recipient step.
            Assert.Contains("== SignInSignUpPage ==", phone.Do("tap OK", "type OriginAmount 100", "tap Siguiente"));
        }

        /// <summary>
        /// Signed in: Mexico, 100 USD, bank deposit when asked, then Next.
        /// </summary>
        static string AmountThenNext(Phone phone, bool bank)
        {
            // Cash pickup is the default delivery, so the switch is tapped only when bank deposit
            // is wanted.
            ToMexico(phone);
            if (bank)
            {
                phone.Do("tap _switchDeliveryOption");
            }
            return phone.Do("type OriginAmount 100", "tap Siguiente");
        }

        static Prep PrepOf(string email)
        {
            // Takes the last preparation that is either not yet tied to a recipient or tied to one
            // of this user's recipients, so a test reads the transfer it just began.
            return BackendServer.Store.Preps.Values.Last(p => p.RecipientId == null || BackendServer.Store.Users[email].Recipients.Any(r => r.RecipientId == p.RecipientId));
        }

        [Fact]
        public void IncompleteProfileIsAskedAndSavedThenRecipients()
        {
            var phone = Phone.SignedIn(out var email);
            var profile = BackendServer.Store.Users[email].Profile;
            // Removing these keys makes the profile incomplete, so Next on the amount step must
            // ask for the name, address and phone first.
            foreach (var key in new[] { "firstName", "last1", "address", "city", "state", "zip", "phone" })
            {
                profile.Remove(key);
            }

            Assert.Contains("== EditSenderNamePage ==", AmountThenNext(phone, false));
            // Picking the suggested address is what fills city and state. The profile check below
            // expects "Dallas" from it, compared without regard to case.
            phone.Do("type NameEntry Ana", "type Last1Entry Lopez", "tap Siguiente", "type cityEntry 100 Main", "tap 100 Main Street, Dallas, TX, USA", "tap Siguiente");
            Assert.Contains("== EditSenderPhoneFirstStepPage ==", phone.Do("type phoneEntry 2145550199", "tap Siguiente"));
            // A wrong code keeps the user on the verification step. Phone.Code then supplies the
            // code the backend issued for this user.
            Assert.Contains("El código de verificación no es válido.", phone.Do("type codeEntry 000000", "tap Siguiente"));
            var screen = phone.Do("type codeEntry " + Phone.Code(email), "tap Siguiente");

            Assert.Contains("== RecipientsPage ==", screen);
            Assert.Equal("Ana", profile["firstName"]?.ToString());
            Assert.Equal("Dallas", profile["city"]?.ToString(), ignoreCase: true);
            Assert.Equal("2145550199", profile["phone"]?.ToString());
        }

        /// <summary>
        /// Luis Gomez in Mexico with a saved account at Banco del Sol, among the user's recipients.
        /// </summary>
        internal static Recipient AddLuis(string email)
        {
            var store = BackendServer.Store;
            // Both the recipient and its account take fresh ids from the store's counter, so ids
            // never clash with ones made by other tests.
            var luis = new Recipient { RecipientId = store.NextId() };
            foreach (var (key, value) in new[] { ("FirstName", "Luis"), ("Last1", "Gomez"), ("CountryAbbr", "MEX"), ("Phone", "3312345678"), ("State", "Jalisco"), ("City", "Guadalajara") })
            {
                luis.Fields[key] = value;
            }
            luis.BankAccounts.Add(new BankAccount { AccountId = store.NextId(), AccountNumber = "12345678", AccountTypeId = 1, PayerCode = "MX-0001", BankName = "Banco del Sol", Country = "MEX" });
            store.Users[email].Recipients.Add(luis);
            return luis;
        }

        [Fact]
        public void SavedRecipientAndSavedAccountGoOnTheBankTransfer()
        {
            var phone = Phone.SignedIn(out var email);
            var luis = AddLuis(email);

            Assert.Contains("Luis Gomez", AmountThenNext(phone, true));
            Assert.Contains("== RecipientBankPage ==", phone.Do("tap Luis Gomez"));
            // The new-account list shows each payer with its own rate, and "Banco del Sol" is
            // picked by its PayerCode.
            Assert.Contains("- BETTER RATE | Banco del Sol | Tipo de cambio: 17.1182", phone.Do("tap Nueva cuenta del destinatario"));
            // A new account's type caption follows the switch both ways.
            phone.Do("tap Banco del Sol", "tap off");
            Assert.Contains("off\nAhorros\nCheques", phone.Do("tap on").Replace("\r", ""));
            // Going back twice returns to the recipient's saved accounts, and tapping the saved
            // number goes straight to payment.
            Assert.Contains("== SelectPaymentMethodPage ==", phone.Do("back", "back", "tap 12345678"));

            var prep = PrepOf(email);
            // 3 is the type the preparation takes once bank deposit has been chosen through
            // AmountThenNext.
            Assert.Equal(3, prep.TranTypeId);
            Assert.Equal(luis.RecipientId, prep.RecipientId);
            Assert.Equal(luis.BankAccounts[0].AccountId, prep.BankAccountId);

            // The summary's delivery shows the recipient's bank.
            Assert.Contains("Depósito bancario\nBanco del Sol\nEditar #L32", PaymentTests.PayByBank(phone).Replace("\r", ""));
        }

        [Fact]
        public void NewRecipientCashPickupBranchAndRequiredInfo()
        {
            var phone = Phone.SignedIn(out var email);
            var branches = BackendServer.Store.Seed.Branches;
            // The seed is shared between tests, so the five Zapopan branches (ids 19001 to 19005)
            // are added only the first time this runs.
            if (!branches.Any(b => b.City == "Zapopan"))
            {
                branches.AddRange(Enumerable.Range(1, 5).Select(i => new Backend.Branch { BranchId = 19000 + i, PayerCode = "MX-0001", City = "Zapopan", BrPlaceName = "Zapopan " + i, BrAddress = "Calle " + i }));
            }

            AmountThenNext(phone, false);
            Assert.Contains("== CashPickupHomeDeliveryPage ==", phone.Do("tap Nuevo destinatario", "type NameEntry Maria", "type Last1Entry Perez", "tap Siguiente"));
            phone.Do("type cityEntry Zapo", "tap Zapopan, Jalisco");
            var screen = phone.Do("tap Banco del Sol");
            // Unselected branches are lines starting "( )": four show at first, and "Cargar más"
            // brings the fifth.
            Assert.Equal(4, screen.Split('\n').Count(l => l.StartsWith("( )")));
            screen = phone.Do("tap Cargar más");
            Assert.Equal(5, screen.Split('\n').Count(l => l.StartsWith("( )")));
            phone.Do("tap Zapopan 1");
            var prep = PrepOf(email);
            Assert.Equal("MX-0001", prep.PayerCode);
            // "Zapopan 1" is the branch with id 19000 + 1.
            Assert.Equal(19001, prep.BranchId);

            screen = phone.Do("tap Siguiente");
            Assert.Contains("== RecipientAdditionalInfoPage ==", screen);
            // State and city alone are not enough: the page stays put until the phone number is
            // given as well.
            Assert.Contains("== RecipientAdditionalInfoPage ==", phone.Do("pick StatePicker Jalisco", "pick CityPicker Zapopan", "tap Siguiente"));
            Assert.Contains("== SelectPaymentMethodPage ==", phone.Do("type PhoneEntry 3312345678", "tap Siguiente"));
            // The user starts with no recipients, so Single finds the one just made on this flow.
            var maria = BackendServer.Store.Users[email].Recipients.Single();
            Assert.Equal(maria.RecipientId, prep.RecipientId);
            Assert.Equal(("Zapopan", "3312345678"), (maria.F("City"), maria.F("Phone")));
        }

        [Fact]
        public void TransferInProgressIsKeptInTheDatabaseAndReadBackWhenSteppingBack()
        {
            var phone = Phone.SignedIn(out var email);
            AddLuis(email);
            AmountThenNext(phone, true);
            // The local transfer database is queried on a pool thread and waited on; exactly one
            // row should exist for the transfer in progress.
            var row = Assert.Single(System.Threading.Tasks.Task.Run(() => App.TransactionFlowDatabase.Get()).Result);
            Assert.Equal(Xamarin.Essentials.Preferences.Get("PreparationId", ""), row.PreparationId.ToString());
            // The row holds the destination, the 100 USD typed and the bank-deposit type.
            Assert.Equal(("MEX", 100d, 3), (row.DestCountryAbbr, row.OriAmount, row.TranTypeId));

            // Closing the recipients step starts the amount step again from the saved row.
            Assert.Contains("#searchBar: MEXICO", phone.Do("tap cancelButtonLabel"));
            // So is the style chosen.
            phone.Do("tap _switchDeliveryOption", "tap Fast", "tap Siguiente");
            // The style marked "(o)" after stepping back is the one read from the saved row, not
            // the default.
            Assert.Contains("(o) \nFast", phone.Do("back").Replace("\r", ""));
        }
    }
}
