// Body of POST /user/api/auth/login.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.LoginInput
{
    public class LoginInput
    {
        [JsonProperty("Username")]
        public string Username { get; set; }

        [JsonProperty("Password")]
        public string Password { get; set; }

        /// <summary>
        /// Where a two-factor code goes, e.g. "EMAIL".
        /// </summary>
        [JsonProperty("DeliveryMethod")]
        public string DeliveryMethod { get; set; }

        [JsonProperty("DeviceId")]
        public string DeviceId { get; set; }

        [JsonProperty("TermsConditions")]
        public bool TermsConditions { get; set; }
    }
}
