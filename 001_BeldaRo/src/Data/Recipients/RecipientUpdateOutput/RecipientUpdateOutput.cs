// Response of POST/PATCH /recipient/api/recipients.
using Newtonsoft.Json;

namespace BeldaRo.Data.Recipients.RecipientUpdateOutput
{
    public class RecipientUpdateOutput
    {
        /// <summary>
        /// The id of the recipient just added.
        /// </summary>
        [JsonProperty("recipientId")]
        public long RecipientId { get; set; }
    }
}
