// Response of GET /recipient/api/recipients/details (namespace as the callers and the Refit client spell it).
using Newtonsoft.Json;

namespace BeldaRo.Data.User.RecipientsDetailOutput
{
    /// <summary>
    /// Every field is a string bound to a lower-case key, so an absent key leaves null rather than
    /// failing the parse.
    /// </summary>
    public class RecipientsDetailOutput
    {
        /// <summary>
        /// Arrives as its own key next to FirstName, Last1 and Last2. This model does not build it
        /// from them, so the values can differ.
        /// </summary>
        [JsonProperty("fullName")]
        public string FullName { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("last1")]
        public string Last1 { get; set; }

        [JsonProperty("last2")]
        public string Last2 { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        /// <summary>
        /// Country and CountryAbbr are separate keys; nothing here keeps them consistent.
        /// </summary>
        [JsonProperty("countryAbbr")]
        public string CountryAbbr { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("zip")]
        public string Zip { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("nickname")]
        public string Nickname { get; set; }

        [JsonProperty("imageUrl")]
        public string ImageUrl { get; set; }
    }
}
