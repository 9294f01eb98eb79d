// Response of POST /user/api/registration.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.VerifyCodeOutput
{
    public class VerifyCodeOutput
    {
        /// <summary>
        /// Read from the lower-case accessToken key; null when the key is missing.
        /// </summary>
        [JsonProperty("accessToken")]
        public string AccessToken { get; set; }
    }
}
