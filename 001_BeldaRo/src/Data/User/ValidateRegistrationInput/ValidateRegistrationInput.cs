// Body of POST /user/api/registration/validate.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.ValidateRegistrationInput
{
    /// <summary>
    /// Keys differ from InitRegistrationInput: LastName and SecondLastName instead of Last1 and
    /// Last2, Zip instead of ZipCode, and TermsAndConditions instead of AgreedTermsAndConditions.
    /// There is no Email, Country or CellPhone field, only Phone.
    /// </summary>
    public class ValidateRegistrationInput
    {
        [JsonProperty("FirstName")]
        public string FirstName { get; set; }

        [JsonProperty("LastName")]
        public string LastName { get; set; }

        [JsonProperty("SecondLastName")]
        public string SecondLastName { get; set; }

        [JsonProperty("Address")]
        public string Address { get; set; }

        [JsonProperty("City")]
        public string City { get; set; }

        [JsonProperty("State")]
        public string State { get; set; }

        [JsonProperty("Zip")]
        public string Zip { get; set; }

        [JsonProperty("Phone")]
        public string Phone { get; set; }

        [JsonProperty("Password")]
        public string Password { get; set; }

        [JsonProperty("TermsAndConditions")]
        public bool TermsAndConditions { get; set; }
    }
}
