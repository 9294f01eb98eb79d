// Response of POST /user/api/password/forgot.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.StartResetPasswordOutput
{
    public class StartResetPasswordOutput
    {
        /// <summary>
        /// Read from the lower-case transactionId key; null when the response lacks it.
        /// </summary>
        [JsonProperty("transactionId")]
        public string TransactionId { get; set; }
    }
}
