/*
 * Card fields such as GatewayToken and LastFourOfCard sit beside bank fields such as AbaCode and
 * AccountNumber, and the group not in use stays null or zero. No JSON attributes are set, so the
 * key names depend on the caller's serializer settings.
 */
namespace BeldaRo.Models
{
    /// <summary>
    /// A new card or bank account for the sender, sent to POST /senders/api/paymentmethod.
    /// </summary>
    public class SaveMethodInput
    {
        public string PreparationId { get; set; }
        public int SenderPaymentMethodId { get; set; }
        public string StateFrom { get; set; }
        public int GatewayId { get; set; }
        public string GatewayToken { get; set; }
        public string NameOnTheCard { get; set; }
        public string CardTypeCode { get; set; }
        public string LastFourOfCard { get; set; }
        public bool CardNumCopyPaste { get; set; }
        public bool BankAccountVerifiedOk { get; set; }
        public string AbaCode { get; set; }
        public string AccountNumber { get; set; }
        public int AccountType { get; set; }
        public string StatementAddress { get; set; }
        public string StatementCountry { get; set; }
        public string StatementState { get; set; }
        public string StatementCity { get; set; }
        public string StatementZipCode { get; set; }
    }
}
