/*
 * Translates between the flat transaction record kept in SQLite, whose recipient, sender and bank
 * objects are JSON strings, and the in-memory form that holds them as typed objects. ConvertFrom
 * copies the scalar fields and deserializes the four JSON strings; ConvertBack copies them back
 * and serializes the objects. Both directions catch any exception, report it to crash tracking
 * and, as with null input, return a new empty instance, so neither method returns null.
 */
using BeldaRo.Data.Recipients.RecipientsDetails;
using BeldaRo.Data.SQLite;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace BeldaRo.Helpers.SQLite
{
    /// <summary>
    /// Stateless; both methods build fresh objects and leave their argument unchanged.
    /// </summary>
    public static class TransactionFlowConverter
    {
        /// <summary>
        /// Converts from the stored format.
        /// </summary>
        /// <returns>The transaction flow converted.</returns>
        /// <param name="transactionFlow">Transaction flow.</param>
        public static TransactionFlowConverted ConvertFrom(TransactionFlow transactionFlow)
        {
            try
            {
                if (transactionFlow != null)
                {
                    // Scalar fields copy across one to one. A field added to both types has to be
                    // added here and in ConvertBack's initializer, or it is lost on the round
                    // trip.
                    var transactionFlowConverted = new TransactionFlowConverted()
                    {
                        IsBetterRate = transactionFlow.IsBetterRate,
                        OriStateAbbr = transactionFlow.OriStateAbbr,
                        AgPayerCode = transactionFlow.AgPayerCode,
                        DeliveryType = transactionFlow.DeliveryType,
                        StyleId = transactionFlow.StyleId,
                        DestAmount = transactionFlow.DestAmount,
                        DestCity = transactionFlow.DestCity,
                        DestCountryAbbr = transactionFlow.DestCountryAbbr,
                        DestCountry = transactionFlow.DestCountry,
                        DestCurrency = transactionFlow.DestCurrency,
                        DestState = transactionFlow.DestState,
                        OriAmount = transactionFlow.OriAmount,
                        OriCurrency = transactionFlow.OriCurrency,
                        PreparationId = transactionFlow.PreparationId,
                        TranTypeId = transactionFlow.TranTypeId,
                        BranchId = transactionFlow.BranchId,
                        TotalAmount = transactionFlow.TotalAmount,
                        SenderPaymentMethodId = transactionFlow.SenderPaymentMethodId,
                        RecipientInfo = new RecipientsDetails()
                    };

                    // A null, empty or whitespace-only string yields null. The text "null", which
                    // ConvertBack writes for a missing object, also deserializes to null, so
                    // absent objects survive a round trip as null.
                    transactionFlowConverted.RecipientInfo = !string.IsNullOrWhiteSpace(transactionFlow.RecipientInfo) ?
                        JsonConvert.DeserializeObject<RecipientsDetails>(transactionFlow.RecipientInfo) : null;

                    transactionFlowConverted.SenderInfo = new Data.Senders.SaveProfileOutput.SaveProfileOutput();

                    // Same rule as RecipientInfo. Malformed JSON here throws into the catch, which
                    // discards every field already copied and returns an empty object.
                    transactionFlowConverted.SenderInfo = !string.IsNullOrWhiteSpace(transactionFlow.SenderInfo) ?
                        JsonConvert.DeserializeObject<Data.Senders.SaveProfileOutput.SaveProfileOutput>(transactionFlow.SenderInfo) : null;

                    transactionFlowConverted.RecipientSelectedBank = new Data.Recipients.SavedBankAccountsOutput.SavedBankAccountsOutput();

                    transactionFlowConverted.RecipientSelectedBank = !string.IsNullOrWhiteSpace(transactionFlow.RecipientSelectedBank) ?
                        JsonConvert.DeserializeObject<Data.Recipients.SavedBankAccountsOutput.SavedBankAccountsOutput>(transactionFlow.RecipientSelectedBank) : null;

                    transactionFlowConverted.SenderSelectedBank = new Data.Senders.PaymentOption.PaymentOption();

                    // SenderSelectedBank follows the same rule: a blank string becomes null,
                    // otherwise the JSON is deserialized.
                    transactionFlowConverted.SenderSelectedBank = !string.IsNullOrWhiteSpace(transactionFlow.SenderSelectedBank) ?
                        JsonConvert.DeserializeObject<Data.Senders.PaymentOption.PaymentOption>(transactionFlow.SenderSelectedBank) : null;

                    return transactionFlowConverted;
                }
                else
                {
                    // Null input yields an empty object instead of null, so callers can read its
                    // properties without a null check.
                    return new TransactionFlowConverted();
                }
            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
                // The caller cannot tell this empty result from the one returned for null input;
                // only crash tracking records the difference.
                return new TransactionFlowConverted();
            }
        }

        /// <summary>
        /// Converts back to the stored format.
        /// </summary>
        /// <returns>The back.</returns>
        /// <param name="transactionFlowConverted">Transaction flow converted.</param>
        public static TransactionFlow ConvertBack(TransactionFlowConverted transactionFlowConverted)
        {
            try
            {
                if (transactionFlowConverted != null)
                {
                    // AgPayerCode falls back to the selected recipient bank's PayerCode when
                    // blank. For example, AgPayerCode " " with a bank whose PayerCode is X1 stores
                    // X1, and with no bank selected it stores null. Null nested objects serialize
                    // to the text "null", not to an empty string.
                    var transactionFlow = new TransactionFlow()
                    {
                        IsBetterRate = transactionFlowConverted.IsBetterRate,
                        OriStateAbbr = transactionFlowConverted.OriStateAbbr,
                        AgPayerCode = !string.IsNullOrWhiteSpace(transactionFlowConverted.AgPayerCode) ?
                                       transactionFlowConverted.AgPayerCode :
                                       transactionFlowConverted.RecipientSelectedBank?.PayerCode,
                        DeliveryType = transactionFlowConverted.DeliveryType,
                        StyleId = transactionFlowConverted.StyleId,
                        DestAmount = transactionFlowConverted.DestAmount,
                        DestCity = transactionFlowConverted.DestCity,
                        DestCountryAbbr = transactionFlowConverted.DestCountryAbbr,
                        DestCountry = transactionFlowConverted.DestCountry,
                        DestCurrency = transactionFlowConverted.DestCurrency,
                        DestState = transactionFlowConverted.DestState,
                        OriAmount = transactionFlowConverted.OriAmount,
                        OriCurrency = transactionFlowConverted.OriCurrency,
                        PreparationId = transactionFlowConverted.PreparationId,
                        TranTypeId = transactionFlowConverted.TranTypeId,
                        BranchId = transactionFlowConverted.BranchId,
                        TotalAmount = transactionFlowConverted.TotalAmount,
                        SenderPaymentMethodId = transactionFlowConverted.SenderPaymentMethodId,

                        RecipientInfo = JsonConvert.SerializeObject(transactionFlowConverted.RecipientInfo),

                        SenderInfo = JsonConvert.SerializeObject(transactionFlowConverted.SenderInfo),

                        RecipientSelectedBank = JsonConvert.SerializeObject(transactionFlowConverted.RecipientSelectedBank),

                        SenderSelectedBank = JsonConvert.SerializeObject(transactionFlowConverted.SenderSelectedBank)
                    };

                    return transactionFlow;
                }
                else
                {
                    // Null input gives an empty record, mirroring ConvertFrom.
                    return new TransactionFlow();
                }
            }
            catch (System.Exception ex)
            {
                // Serialization failures are logged and replaced by an empty record, so every
                // field of this conversion is lost.
                Crashes.TrackError(ex);
                return new TransactionFlow();
            }
        }
    }
}
