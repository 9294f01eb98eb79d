// Body of POST /user/api/registration/init.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.InitRegistrationInput
{
    /// <summary>
    /// Keys are pinned by JsonProperty. The surnames travel as Last1 and Last2 and the postcode as
    /// ZipCode, while ValidateRegistrationInput uses LastName, SecondLastName and Zip. Code that
    /// fills both bodies must map the names itself.
    /// </summary>
    public class InitRegistrationInput
    {
        [JsonProperty("Email")]
        public string Email { get; set; }

        [JsonProperty("FirstName")]
        public string FirstName { get; set; }

        [JsonProperty("Last1")]
        public string Last1 { get; set; }

        [JsonProperty("Last2")]
        public string Last2 { get; set; }

        [JsonProperty("Address")]
        public string Address { get; set; }

        [JsonProperty("Country")]
        public string Country { get; set; }

        [JsonProperty("State")]
        public string State { get; set; }

        [JsonProperty("City")]
        public string City { get; set; }

        [JsonProperty("ZipCode")]
        public string ZipCode { get; set; }

        [JsonProperty("CellPhone")]
        public string CellPhone { get; set; }

        [JsonProperty("DeliveryMethod")]
        public string DeliveryMethod { get; set; }

        [JsonProperty("DeviceId")]
        public string DeviceId { get; set; }

        /// <summary>
        /// A bool, so an unset value is sent as false, not omitted.
        /// </summary>
        [JsonProperty("AgreedTermsAndConditions")]
        public bool AgreedTermsAndConditions { get; set; }

        /// <summary>
        /// Sent exactly as given; this model does not check it against any pattern, such as the one
        /// PasswordRequirementsOutput carries.
        /// </summary>
        [JsonProperty("Password")]
        public string Password { get; set; }
    }
}
