// Body of POST /recipient/api/recipients/bankAccount.
using Newtonsoft.Json;

namespace BeldaRo.Data.Recipients.NewBankAccountInput
{
    public class NewBankAccountInput
    {
        /// <summary>
        /// Nullable, so when left unset it is still written, as JSON null under default serializer
        /// settings.
        /// </summary>
        [JsonProperty("AccountTypeId")]
        public int? AccountTypeId { get; set; }

        [JsonProperty("BankAccount")]
        public string BankAccount { get; set; }

        [JsonProperty("BankAdditionalInfo")]
        public string BankAdditionalInfo { get; set; }

        [JsonProperty("BankCountry")]
        public string BankCountry { get; set; }

        /// <summary>
        /// BranchId, RecipientId and TranTypeId are not nullable, so when unset they go out as 0
        /// rather than being left out.
        /// </summary>
        [JsonProperty("BranchId")]
        public int BranchId { get; set; }

        [JsonProperty("BankName")]
        public string BankName { get; set; }

        [JsonProperty("PayerCode")]
        public string PayerCode { get; set; }

        [JsonProperty("PreparationId")]
        public string PreparationId { get; set; }

        [JsonProperty("RecipientId")]
        public long RecipientId { get; set; }

        [JsonProperty("TranTypeId")]
        public int TranTypeId { get; set; }

        [JsonProperty("Clabe")]
        public string Clabe { get; set; }

        [JsonProperty("Cpf")]
        public string Cpf { get; set; }

        /// <summary>
        /// Nullable like AccountTypeId, so null, true and false are three distinct values in the
        /// body.
        /// </summary>
        [JsonProperty("UpdateClabe")]
        public bool? UpdateClabe { get; set; }
    }
}
