// Response of GET /user/api/auth/validateemail.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.ValidateEmailOutput
{
    public class ValidateEmailOutput
    {
        /// <summary>
        /// True when an account with that email exists (sign in), false for a new one (sign up).
        /// </summary>
        [JsonProperty("exists")]
        public bool Exists { get; set; }
    }
}
