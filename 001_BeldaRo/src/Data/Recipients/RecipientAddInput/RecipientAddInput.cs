// Body of POST /recipient/api/recipients: a new recipient's name and destination country.
using Newtonsoft.Json;

namespace BeldaRo.Data.Recipients.RecipientAddInput
{
    public class RecipientAddInput
    {
        [JsonProperty("FirstName")]
        public string FirstName { get; set; }

        [JsonProperty("Last1")]
        public string Last1 { get; set; }

        [JsonProperty("Last2")]
        public string Last2 { get; set; }

        /// <summary>
        /// Sent as its own field; nothing here builds it from FirstName, Last1 and Last2, so the
        /// caller fills it.
        /// </summary>
        [JsonProperty("FullName")]
        public string FullName { get; set; }

        [JsonProperty("Country")]
        public string Country { get; set; }

        [JsonProperty("CountryAbbr")]
        public string CountryAbbr { get; set; }
    }
}
