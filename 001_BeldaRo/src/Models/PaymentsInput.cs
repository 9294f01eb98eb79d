/*
 * Object graph for a card authorization and for a reversal, serialized with camelCase names and
 * with null properties left out. OrderInformation holds the amount and the billing address of type
 * To. ReversalInput reuses ClientReferenceInformation and AmountDetails.
 */
using System.Collections.Generic;

namespace BeldaRo.Models
{
    /// <summary>
    /// Card payment request sent by ApiCyberSource; senderPaymentMethodId and CardTypeCode stay in
    /// the app.
    /// </summary>
    public class PaymentsInput
    {
        public ClientReferenceInformation ClientReferenceInformation { get; set; }
        public ProcessingInformation ProcessingInformation { get; set; }
        public PaymentInformation PaymentInformation { get; set; }
        public OrderInformation OrderInformation { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public int senderPaymentMethodId { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public string CardTypeCode { get; set; }
    }

    public class ClientReferenceInformation
    {
        public string Code { get; set; }
    }

    public class ProcessingInformation
    {
        /// <summary>
        /// A null list is left out of the JSON, while an empty list is sent as [].
        /// </summary>
        public List<string> ActionList { get; set; }
        public List<string> ActionTokenTypes { get; set; }
    }

    public class PaymentInformation
    {
        public Card Card { get; set; }
    }

    public class Card
    {
        public string Number { get; set; }
        public string ExpirationMonth { get; set; }
        public string ExpirationYear { get; set; }
        public string SecurityCode { get; set; }
    }

    public class OrderInformation
    {
        public AmountDetails AmountDetails { get; set; }
        public To BillTo { get; set; }
    }

    public class AmountDetails
    {
        /// <summary>
        /// A string, so the amount is sent exactly as the caller formatted it; nothing here checks
        /// the number or its decimals.
        /// </summary>
        public string TotalAmount { get; set; }
        public string Currency { get; set; }
    }

    /// <summary>
    /// Billing address of the card holder.
    /// </summary>
    public class To
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Address1 { get; set; }
        public string Locality { get; set; }
        public string AdministrativeArea { get; set; }
        /// <summary>
        /// State and AdministrativeArea are separate properties, and both are sent when both are
        /// set.
        /// </summary>
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// Reversal request of an authorized card payment.
    /// </summary>
    public class ReversalInput
    {
        /// <summary>
        /// These names are already lower-case, so the camelCase resolver leaves them unchanged.
        /// </summary>
        public ClientReferenceInformation clientReferenceInformation { get; set; }
        public ReversalInformation reversalInformation { get; set; }
    }

    public class ReversalInformation
    {
        public AmountDetails amountDetails { get; set; }
        public string reason { get; set; }
    }
}
