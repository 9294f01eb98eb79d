// Response of POST /user/api/registration/validate.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.ValidateRegistrationOutput
{
    public class ValidateRegistrationOutput
    {
        /// <summary>
        /// Bound to validationsOk; a response that lacks the key leaves false.
        /// </summary>
        [JsonProperty("validationsOk")]
        public bool ValidationsOk { get; set; }
    }
}
