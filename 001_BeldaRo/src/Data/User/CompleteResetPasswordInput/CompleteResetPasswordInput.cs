// Body of POST /user/api/password/reset.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.CompleteResetPasswordInput
{
    /// <summary>
    /// JSON keys are pinned by JsonProperty to the property names. IsTrustedDevice is a plain bool,
    /// so leaving it unset sends false rather than leaving the key out.
    /// </summary>
    public class CompleteResetPasswordInput
    {
        [JsonProperty("DeviceId")]
        public string DeviceId { get; set; }

        [JsonProperty("IsTrustedDevice")]
        public bool IsTrustedDevice { get; set; }

        [JsonProperty("NewPassword")]
        public string NewPassword { get; set; }

        [JsonProperty("TransactionId")]
        public string TransactionId { get; set; }
    }
}
