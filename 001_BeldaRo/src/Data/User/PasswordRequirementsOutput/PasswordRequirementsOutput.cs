// Response of GET /user/api/password/requirements.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.PasswordRequirementsOutput
{
    public class PasswordRequirementsOutput
    {
        /// <summary>
        /// A regular expression received as plain text; nothing here compiles or checks it.
        /// </summary>
        [JsonProperty("passwordRegEx")]
        public string PasswordRegEx { get; set; }
    }
}
