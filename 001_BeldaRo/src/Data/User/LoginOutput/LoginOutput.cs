// Response of POST /user/api/auth/login: a token, or a transaction id when a two-factor code is needed.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.LoginOutput
{
    public class LoginOutput
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("transactionId")]
        public string TransactionId { get; set; }

        [JsonProperty("userProfile")]
        public UserProfile UserProfile { get; set; }
    }

    public class UserProfile
    {
        [JsonProperty("webAgentUserId")]
        public string WebAgentUserId { get; set; }
    }
}
