// Body of PATCH /recipient/api/recipients and PATCH /recipient/api/recipients/{id}/name.
using Newtonsoft.Json;

namespace BeldaRo.Data.Recipients.RecipientUpdateInput
{
    /// <summary>
    /// Every property is written on serialize, so the body always carries all eighteen keys. With
    /// default settings, strings left null go out as JSON null and the two NotAvailable flags go
    /// out as false.
    /// </summary>
    public class RecipientUpdateInput
    {
        [JsonProperty("RecipientId")]
        public long RecipientId { get; set; }

        [JsonProperty("FirstName")]
        public string FirstName { get; set; }

        [JsonProperty("Last1")]
        public string Last1 { get; set; }

        [JsonProperty("Last2")]
        public string Last2 { get; set; }

        [JsonProperty("FullName")]
        public string FullName { get; set; }

        [JsonProperty("Nickname")]
        public string Nickname { get; set; }

        /// <summary>
        /// A string rather than a bool, unlike AddressNotAvailable and PhoneNotAvailable.
        /// </summary>
        [JsonProperty("NoSecLastName")]
        public string NoSecLastName { get; set; }

        [JsonProperty("Address")]
        public string Address { get; set; }

        [JsonProperty("AddressNotAvailable")]
        public bool AddressNotAvailable { get; set; }

        [JsonProperty("City")]
        public string City { get; set; }

        [JsonProperty("State")]
        public string State { get; set; }

        [JsonProperty("Zip")]
        public string Zip { get; set; }

        [JsonProperty("Country")]
        public string Country { get; set; }

        [JsonProperty("CountryAbbr")]
        public string CountryAbbr { get; set; }

        [JsonProperty("Cpf")]
        public string Cpf { get; set; }

        [JsonProperty("Phone")]
        public string Phone { get; set; }

        [JsonProperty("PhoneNotAvailable")]
        public bool PhoneNotAvailable { get; set; }

        /// <summary>
        /// The same key name as RecipientsRecord.ImageUrl, which the list response returns.
        /// </summary>
        [JsonProperty("ImageUrl")]
        public string ImageUrl { get; set; }
    }
}
