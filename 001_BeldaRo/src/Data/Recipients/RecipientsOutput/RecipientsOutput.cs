// Response of GET /recipient/api/recipients.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BeldaRo.Data.Recipients.RecipientsOutput
{
    public class RecipientsOutput
    {
        /// <summary>
        /// Null if the records key is missing and empty if it is an empty array, so both cases need
        /// handling before iterating.
        /// </summary>
        [JsonProperty("records")]
        public List<RecipientsRecord> Records { get; set; }
    }

    /// <summary>
    /// One row of the list, holding only the id, nickname, full name and image link.
    /// </summary>
    public class RecipientsRecord
    {
        [JsonProperty("recipientId")]
        public long RecipientId { get; set; }

        [JsonProperty("nickname")]
        public string Nickname { get; set; }

        [JsonProperty("fullName")]
        public string FullName { get; set; }

        [JsonProperty("imageUrl")]
        public string ImageUrl { get; set; }
    }
}
