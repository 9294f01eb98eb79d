// Item of GET /recipient/api/recipients/bankAccount; also kept in TransactionFlow.RecipientSelectedBank.
using Newtonsoft.Json;

namespace BeldaRo.Data.Recipients.SavedBankAccountsOutput
{
    public class SavedBankAccountsOutput
    {
        /// <summary>
        /// AccountId and RecipientId are longs, and a missing key leaves 0.
        /// </summary>
        [JsonProperty("accountId")]
        public long AccountId { get; set; }

        [JsonProperty("accountNumber")]
        public string AccountNumber { get; set; }

        [JsonProperty("accountType")]
        public string AccountType { get; set; }

        [JsonProperty("branchCode")]
        public string BranchCode { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// A string, the same type that NewBankAccountInput.PayerCode sends.
        /// </summary>
        [JsonProperty("payerCode")]
        public string PayerCode { get; set; }

        [JsonProperty("recipientId")]
        public long RecipientId { get; set; }

        /// <summary>
        /// Stays null when the key is absent from an item.
        /// </summary>
        [JsonProperty("logoUrl")]
        public string LogoUrl { get; set; }
    }
}
