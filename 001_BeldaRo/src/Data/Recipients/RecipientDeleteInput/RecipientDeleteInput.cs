// Body of DELETE /recipient/api/recipients/delete.
using Newtonsoft.Json;

namespace BeldaRo.Data.Recipients.RecipientDeleteInput
{
    public class RecipientDeleteInput
    {
        /// <summary>
        /// A long, the same type as RecipientsRecord.RecipientId, so ids pass across unchanged.
        /// </summary>
        [JsonProperty("RecipientId")]
        public long RecipientId { get; set; }
    }
}
