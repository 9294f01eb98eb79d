// Response of GET /pricing/api/location.
using Newtonsoft.Json;

namespace BeldaRo.Data.Pricing
{
    public class LocationOutput
    {
        /// <summary>
        /// Passed on to startpreparation.
        /// </summary>
        [JsonProperty("hash")]
        public string hash { get; set; }
    }
}
