using System;
using Xunit;

namespace BeldaRo.Tests
{
    /// <summary>
    /// Paying for a transfer: payment method, card page, validation, summary, sending and result.
    /// </summary>
    public class PaymentTests
    {
        /// <summary>
        /// The card fields after the number, ending with Siguiente so that each run submits the
        /// card; the declined test submits it twice without typing the number again.
        /// </summary>
        static readonly string[] CardForm = { "type cardname Ana Lopez", "type expiration 12/29", "type cvv 123", "type street 100 Main Street", "type city Dallas", "pick StatePicker Texas", "type postalcode 75201", "tap Siguiente" };

        [Fact]
        public void DeclinedCardIsRefusedThenAnApprovedCardIsSavedWithItsCodeAndTheTransferIsSent()
        {
            // With style 2, AtPayment also taps Fast before the amount.
            var phone = AtPayment(2, out var user);
            phone.Do("tap Credit card", "type cardnumber 4111111111111111");
            // ApproveCards is false here, as every finally leaves it, so the backend refuses the
            // card and nothing is saved.
            Assert.Contains("La tarjeta fue rechazada", phone.Do(CardForm));
            Assert.Empty(user.PaymentMethods);
            // Accepting the alert leaves the phone on the card page, where the same form is sent
            // again below.
            Assert.Contains("== CreditCardMethodPage ==", phone.Do("answer Aceptar"));

            // This is a static flag seen by every later test, so the finally resets it even when
            // an assertion fails.
            Backend.BackendServer.ApproveCards = true;
            try
            {
                var summary = phone.Do(CardForm);
                // The approved card is the only saved method, and it carries type code 001.
                Assert.Equal("001", Assert.Single(user.PaymentMethods).CardTypeCode);
                // The summary opens with the terms box unchecked.
                Assert.Contains("#acceptCheck: [ ]", summary);

                var result = phone.Do("tap acceptCheck", "tap NextBtn2");
                Assert.Contains("== TransferConfirmationPage ==", result);
                // The PIN of the single stored transfer must appear on the confirmation screen.
                Assert.Contains(Assert.Single(user.Transfers).Pin, result);
                Assert.Contains("Tu transferencia fue enviada.", result);
                phone.Do("tap cancelButtonLabel");
            }
            finally
            {
                Backend.BackendServer.ApproveCards = false;
            }
        }

        /// <summary>
        /// Ends with iauthorize rather than Siguiente, so a caller can still change the form (such
        /// as the account type) before moving on.
        /// </summary>
        static readonly string[] BankForm = { "type routing 111000025", "type account 123456789", "type street 100 Main Street", "type city Dallas", "pick StatePicker Texas", "type postalcode 75201", "tap iauthorize" };

        /// <summary>
        /// Looked up on every use by the PreparationId preference, so after a repeat it points at
        /// the newer preparation.
        /// </summary>
        static Backend.Prep Prep => Backend.BackendServer.Store.Preps[Xamarin.Essentials.Preferences.Get("PreparationId", "")];

        /// <summary>
        /// Pays by a new bank account (checking) and returns the screen after Next.
        /// </summary>
        internal static string PayByBank(Phone phone)
        {
            phone.Do("tap Bank account");
            phone.Do(BankForm);
            return phone.Do("tap Siguiente");
        }

        [Fact]
        public void BankAccountWithItsHelpPageIsSavedAsSavingsAndPatchedIntoTheTransfer()
        {
            var phone = AtPayment(1, out var user);
            phone.Do("tap Bank account");
            // The help link opens the routing-number example, and back must return to the same
            // bank form with its hint text.
            Assert.Contains("== RoutingNumberPage ==", phone.Do("tap Ejemplo de cheque anulado"));
            var page = phone.Do("back");
            Assert.Contains("== BankAccountMethodPage ==", page);
            Assert.Contains("Continúa al siguiente paso", page);
            phone.Do(BankForm);
            // Toggling the switch turns checking into savings, which is stored as AccountType 2.
            phone.Do("tap _switchAccountType");

            Assert.Contains("== SummaryPage ==", phone.Do("tap Siguiente"));
            var method = Assert.Single(user.PaymentMethods);
            Assert.Equal(1, method.SenderPaymentMethodId);
            Assert.Equal("111000025", method.Input["AbaCode"]?.ToString());
            Assert.Equal("2", method.Input["AccountType"]?.ToString());
            // The new method's id must be patched into the current preparation.
            Assert.Equal(method.Id, Prep.PaymentMethodId);
        }

        [Fact]
        public void OverTheLimitTheAmountPopupReQuotesAndCancelGoesHome()
        {
            // 3500 is above what the sender may still send, so Next shows the limit popup with the
            // remaining 2999.00.
            var phone = AtPayment(1, out _, 3500);
            Assert.Contains("Puedes enviar hasta 2999.00 USD más en 30 días.", PayByBank(phone));
            phone.Do("tap Modificar", "answer Cambiar monto*");
            // An amount that is not a number is read as none.
            Assert.Contains("#OriginAmount: 0", phone.Do("type OriginAmount 1.2.3"));
            Assert.Contains("== SummaryPage ==", phone.Do("type OriginAmount 400", "tap Guardar"));
            // The expected quote is priced again with the same arguments for 400, so the
            // preparation must hold 400 with that rate and fee, which shows the amount was quoted
            // again.
            var quote = Backend.BackendServer.Store.Price("MEX", "MXN", 1, "MX-0001", 1, 400, null, null);
            Assert.Equal((400, quote.Rate, quote.Fee), (Prep.Quote.OriAmount, Prep.Quote.Rate, Prep.Quote.Fee));
            phone.Do("tap cancelButton");

            // A fresh phone checks the other way out of the popup: BtnCancel lands on Home, where
            // SeeMoreTransfersButton shows.
            phone = AtPayment(1, out _, 3500);
            PayByBank(phone);
            Assert.Contains("#SeeMoreTransfersButton", phone.Do("tap BtnCancel"));
        }

        [Fact]
        public void SenderInformationWithPhotosIsSubmittedThenItsAnswersGoWithTheWire()
        {
            // With 1200, paying leads to the sender information pages instead of the summary.
            var phone = AtPayment(1, out var user, 1200);
            Assert.Contains("== SenderAdditionalInfoOnePage ==", PayByBank(phone));
            var photo = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF });
            // Picks a photo: tap the tile, choose the gallery, type the temp file's path into the
            // chooser, confirm.
            string[] Photo(string tile) => new[] { "tap " + tile, "answer Elegir de la galería", "type x " + photo, "answer OK" };
            phone.Do("tap DOBDateEntry", "answer 1990-01-31", "tap IDPickerEntry", "answer Driver license", "type idnumber D1234567", "tap ExpirationDateEntry", "answer 2030-06-30",
                "tap CountryPickerEntry", "answer United States", "tap StatePickerEntry", "answer Texas");
            // L8 and L10 give the two identification images; L6 below gives the single income
            // proof, three uploads in all.
            phone.Do(Photo("L8"));
            phone.Do(Photo("L10"));
            // Each picker answer on these pages is expected later in the transfer's wire input.
            phone.Do("tap Siguiente", "tap TransferPickerEntry", "answer Family support", "tap Siguiente", "tap SourcePickerEntry", "answer Salary", "tap Siguiente", "tap RelationPickerEntry", "answer Sibling", "tap Siguiente");
            phone.Do("tap OccupationPickerEntry", "answer Construction", "type employername Acme Builders", "type employerphone 2145550199", "tap IncomesPickerEntry", "answer Pay stub");
            phone.Do(Photo("L6"));

            Assert.Contains("== SummaryPage ==", phone.Do("tap Siguiente"));
            var document = Assert.Single(user.Documents);
            Assert.Equal("D1234567", document["IdNumber"]?.ToString());
            Assert.True((bool)document["IdIsAvailable"]);
            Assert.StartsWith("2030-06-30", document["IdExpirationDate"]?.ToString());
            Assert.Equal(2, document["IdentificationImages"].AsArray().Count);
            Assert.Single(document["IncomeVerificationImages"].AsArray());
            // All three photos reach the backend as images.
            Assert.Equal(3, user.Images.Count);
            Assert.StartsWith("1990-01-31", user.Profile["dob"]?.ToString());

            phone.Do("tap acceptCheck", "tap NextBtn2");
            var wire = Assert.Single(user.Transfers).Input;
            // The four answers from the information pages must reach the wire fields in this
            // order.
            Assert.Equal("Family support|Salary|Sibling|Construction", string.Join("|", wire["wirePurpose"], wire["foundSource"], wire["sndRevRelationship"], wire["occupation"]));
            phone.Do("tap cancelButton");
        }

        [Fact]
        public void SummaryShowsEachValueUnderItsCaptionAndEditsThePromoCodeThePaymentMethodAndTheRecipient()
        {
            var phone = AtPayment(1, out var user);
            // Removing carriage returns lets caption and value be matched across a plain newline.
            var summary = PayByBank(phone).Replace("\r", "");
            Assert.Contains("Confirmación", summary);
            Assert.Contains("Monto\n100.0", summary);
            // 100 at a rate of 17.1182 gives 1711.82.
            Assert.Contains("Enviando a\n1711.82", summary);
            Assert.Contains("Tipo de cambio: 17.1182\nImpuesto sobre la comisión\n0\nComisión total\n3.99", summary);
            Assert.Contains("Efectivo\nPunto de retiro", summary);
            // L26 is the Edit link next to the payment method.
            Assert.Contains("Editar #L26\nCuenta bancaria", summary);

            phone.Do("tap promoCodeBtn", "type x WELCOME");
            Assert.Contains("WELCOME", phone.Do("answer Aplicar"));
            Assert.Equal("WELCOME", Prep.PromoCode);
            // Tapping the applied code removes it, and the preparation's code becomes null.
            Assert.Contains("#promoCodeBtn", phone.Do("tap WELCOME"));
            Assert.Null(Prep.PromoCode);
            Assert.Contains("== SelectPaymentMethodPage ==", phone.Do("tap L26"));
            // The saved account is listed by its last four digits, 6789 of 123456789, and picking
            // it returns to the summary.
            Assert.Contains("== SummaryPage ==", phone.Do("tap Bank account ****6789"));

            // A new recipient from the summary's Edit is added, and the transfer goes on with it.
            Assert.Contains("== CashPickupHomeDeliveryPage ==", phone.Do("tap L10", "tap Nuevo destinatario", "type NameEntry Rosa", "type Last1Entry Diaz", "tap Siguiente"));
            // The new recipient is added after Luis rather than replacing him.
            Assert.Equal("Luis Gomez|Rosa Diaz", string.Join("|", user.Recipients.ConvertAll(r => r.FullName)));
            Assert.Equal(user.Recipients[1].RecipientId, Prep.RecipientId);
        }

        [Fact]
        public void SummaryTotalCountsAStateTaxTheServerLeavesOutAsNone()
        {
            var summary = BeldaRo.Data.Wire.SummaryOutput.SummaryOutput.FromJson("{\"oriAmount\":100,\"feeAmount\":3.99,\"stateTax\":null,\"destAmount\":1705}");
            // The null state tax counts as 0, so the total is 100 + 3.99 = 103.99, compared to two
            // decimals.
            Assert.Equal(103.99, (double)summary.TotalAmmount, 2);
        }

        [Fact]
        public void PaymentOptionsAreOfferedInWhateverOrderTheServerGivesThem()
        {
            var phone = AtPayment(1, out _);
            var options = Backend.BackendServer.Store.Seed.PaymentMethods;
            // Reverses the seeded list in place; the finally reverses it again to give later tests
            // the original order.
            options.Reverse();
            try
            {
                // Back then Siguiente loads the options again after the order has changed.
                var screen = phone.Do("back", "tap Siguiente");
                Assert.Contains("Bank account", screen);
                Assert.Contains("Debit card", screen);
                Assert.Contains("Credit card", screen);
            }
            finally
            {
                options.Reverse();
            }
        }

        /// <summary>
        /// Accepts the terms on the summary and sends; returns the screen after it.
        /// </summary>
        static string Send(Phone phone)
        {
            return phone.Do("tap acceptCheck", "tap NextBtn2");
        }

        [Fact]
        public void ConfirmationShowsTheReceiptAndSendsTheInstructions()
        {
            var phone = AtPayment(1, out var user);
            PayByBank(phone);
            Assert.Contains("== TransferConfirmationPage ==", Send(phone));
            var pin = Assert.Single(user.Transfers).Pin;

            Assert.Contains("PIN " + pin, phone.Do("tap ViewReceiptBtn"));
            phone.Do("back", "tap NotifyRecipientBtn");
            // Printed collects console output, where the Spanish share message shows the amount
            // with a thousands separator.
            Assert.Contains("te envio 1,711.82 MXN por medio de Banco del Sol. PIN: " + pin, phone.Printed("answer En español"));
        }

        [Fact]
        public void RepeatFromHomeAsksAboutTheDuplicate()
        {
            var phone = AtPayment(1, out var user);
            PayByBank(phone);
            Send(phone);

            // Leaving the confirmation and tapping the recipient on Home repeats the transfer
            // straight to the summary, under a new preparation.
            var repeat = phone.Do("tap cancelButtonLabel", "tap Luis Gomez");
            Assert.Contains("== SummaryPage ==", repeat);
            Assert.NotEqual(user.Transfers[0].Prep.Id, Prep.Id);
            // Sending the same transfer again asks about a duplicate, and confirming makes a
            // second transfer.
            Assert.Contains("== DuplicateWirePopup ==", Send(phone));
            Assert.Contains("== TransferConfirmationPage ==", phone.Do("tap Sí, continuar"));
            Assert.Equal(2, user.Transfers.Count);
        }

        [Fact]
        public void OverTheHoldAmountTheTransferIsOnHold()
        {
            // 600 is enough to put the transfer on hold.
            var phone = AtPayment(1, out _, 600);
            PayByBank(phone);
            // Send stays disabled until the terms are accepted.
            Assert.Contains("== SummaryPage ==", phone.Do("tap NextBtn2"));
            var result = phone.Do("tap acceptCheck", "tap NextBtn2");
            Assert.Contains("== TransferOnHoldPage ==", result);
            Assert.Contains("Tu transferencia está retenida para revisión.", result);
            var details = phone.Do("tap ViewTransferDetailsBtn");
            Assert.Contains("== TransferDetails ==", details);
            // The date shows as the es-MX abbreviated month and day, upper-cased, taken from
            // today's local date.
            Assert.Contains("Fecha\n" + DateTime.Now.ToString("MMM dd", new System.Globalization.CultureInfo("es-MX")).ToUpper() + "\n", details.Replace("\r", ""));
            Assert.Contains("Cualquier sucursal", details);
            // Cash pickup details have no account row.
            Assert.DoesNotContain("Cuenta\n", details.Replace("\r", ""));
        }

        /// <summary>
        /// A signed-in phone on the payment step of a cash pickup of 100 USD (or the amount given) at
        /// Banco del Sol Centro, Guadalajara, in the style given, reached from Home as a person does it,
        /// for a saved recipient.
        /// </summary>
        internal static Phone AtPayment(int styleId, out Backend.User user, double amount = 100)
        {
            var phone = Phone.SignedIn(out var email);
            user = Backend.BackendServer.Store.Users[email];
            // Stores Luis Gomez as a saved recipient of this account in the backend.
            SendMoneyTests.AddLuis(email);
            phone.Do("tap SendMoneyText", "type searchBar Mex", "tap Mexico");
            if (styleId == 2)
            {
                phone.Do("tap Fast");
            }
            // Amount, recipient, city search, bank and branch, then Next onto the payment step.
            phone.Do("type OriginAmount " + amount, "tap Siguiente", "tap Luis Gomez", "type cityEntry Guada", "tap Guadalajara, Jalisco", "tap Banco del Sol", "tap Banco del Sol Centro", "tap Siguiente");
            return phone;
        }
    }
}
