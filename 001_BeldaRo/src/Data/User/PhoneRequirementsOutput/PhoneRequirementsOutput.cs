// Item of GET /user/api/phone/requirements.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.PhoneRequirementsOutput
{
    /// <summary>
    /// One country's entry: its name, a message and a phone pattern as a string. Each is left null
    /// when its key is absent.
    /// </summary>
    public class PhoneRequirementsOutput
    {
        [JsonProperty("countryName")]
        public string CountryName { get; set; }

        [JsonProperty("phoneRequirementsMessage")]
        public string PhoneRequirementsMessage { get; set; }

        [JsonProperty("phoneRegEx")]
        public string PhoneRegEx { get; set; }
    }
}
