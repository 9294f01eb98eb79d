// Response of POST /user/api/verificationcode/resend.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.ResendVerifyCodeOutput
{
    public class ResendVerifyCodeOutput
    {
        /// <summary>
        /// Read from newTransactionId, not transactionId. sentCodeTo is also spelled differently
        /// from the send response's sendCodeTo.
        /// </summary>
        [JsonProperty("newTransactionId")]
        public string NewTransactionId { get; set; }

        [JsonProperty("sentCodeTo")]
        public string SentCodeTo { get; set; }
    }
}
