// Body of POST /user/api/registration and POST /user/api/auth/validatetwofactor.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.VerifyCodeInput
{
    /// <summary>
    /// One body for two endpoints. VerificationCode is a long, so 001234 is sent as 1234, and
    /// IsTrustedDevice is sent as false when unset.
    /// </summary>
    public class VerifyCodeInput
    {
        [JsonProperty("TransactionId")]
        public string TransactionId { get; set; }

        [JsonProperty("DeviceId")]
        public string DeviceId { get; set; }

        [JsonProperty("VerificationCode")]
        public long VerificationCode { get; set; }

        [JsonProperty("IsTrustedDevice")]
        public bool IsTrustedDevice { get; set; }
    }
}
