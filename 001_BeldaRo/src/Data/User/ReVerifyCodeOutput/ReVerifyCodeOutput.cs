// Response of POST /user/api/auth/validatetwofactor.
using BeldaRo.Data.User.LoginOutput;
using Newtonsoft.Json;

namespace BeldaRo.Data.User.ReVerifyCodeOutput
{
    public class ReVerifyCodeOutput
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// A nested object deserialized into the UserProfile type from the LoginOutput namespace;
        /// it is null when the userProfile key is absent.
        /// </summary>
        [JsonProperty("userProfile")]
        public UserProfile UserProfile { get; set; }
    }
}
