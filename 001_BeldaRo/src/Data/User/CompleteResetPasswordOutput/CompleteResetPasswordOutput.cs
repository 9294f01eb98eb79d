// Response of POST /user/api/password/reset.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.CompleteResetPasswordOutput
{
    public class CompleteResetPasswordOutput
    {
        /// <summary>
        /// Read from the lower-case accessToken key; it stays null when the response lacks that
        /// key.
        /// </summary>
        [JsonProperty("accessToken")]
        public string AccessToken { get; set; }
    }
}
