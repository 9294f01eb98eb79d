// Response of POST /user/api/password/validatepasswordcode.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.ValidateResetPasswordOutput
{
    public class ValidateResetPasswordOutput
    {
        /// <summary>
        /// Read from the lower-case transactionId key; null when it is absent from the response.
        /// </summary>
        [JsonProperty("transactionId")]
        public string TransactionId { get; set; }
    }
}
