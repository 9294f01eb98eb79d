// Body of POST /user/api/password/validatepasswordcode.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.ValidateResetPasswordInput
{
    public class ValidateResetPasswordInput
    {
        [JsonProperty("TransactionId")]
        public string TransactionId { get; set; }

        [JsonProperty("DeviceId")]
        public string DeviceId { get; set; }

        /// <summary>
        /// Held as a long, so the code is sent as a number and loses leading zeros; for example,
        /// 004512 goes out as 4512.
        /// </summary>
        [JsonProperty("VerificationCode")]
        public long VerificationCode { get; set; }
    }
}
