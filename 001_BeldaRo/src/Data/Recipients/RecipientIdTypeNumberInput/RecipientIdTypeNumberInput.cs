// Body of PATCH /recipient/api/recipients/bankAccount: the recipient's ID document.
using Newtonsoft.Json;

namespace BeldaRo.Data.Recipients.RecipientIdTypeNumberInput
{
    public class RecipientIdTypeNumberInput
    {
        /// <summary>
        /// AccountId and RecipientId are longs like the ids in SavedBankAccountsOutput, and
        /// DocumentTypeId is an int like IdentificationType.IdType.
        /// </summary>
        [JsonProperty("AccountId")]
        public long AccountId { get; set; }

        [JsonProperty("DocumentNumber")]
        public string DocumentNumber { get; set; }

        [JsonProperty("DocumentTypeId")]
        public int DocumentTypeId { get; set; }

        [JsonProperty("RecipientId")]
        public long RecipientId { get; set; }
    }
}
