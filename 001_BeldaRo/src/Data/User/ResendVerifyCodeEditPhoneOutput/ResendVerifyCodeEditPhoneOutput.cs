// Response of POST /user/api/verificationcode/send.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.ResendVerifyCodeEditPhoneOutput
{
    /// <summary>
    /// The key here is sendCodeTo, while ResendVerifyCodeOutput reads sentCodeTo, so the two
    /// responses cannot stand in for each other.
    /// </summary>
    public class ResendVerifyCodeEditPhoneOutput
    {
        [JsonProperty("transactionId")]
        public string TransactionId { get; set; }

        [JsonProperty("sendCodeTo")]
        public string SendCodeTo { get; set; }
    }
}
