// Item of GET /pricing/api/states.
using Newtonsoft.Json;

namespace BeldaRo.Data.Pricing
{
    /// <summary>
    /// The attributes fix the JSON keys, so renaming these lower-case properties keeps the mapping.
    /// </summary>
    public class PricingStateOutput
    {
        [JsonProperty("code")]
        public string code { get; set; }

        [JsonProperty("description")]
        public string description { get; set; }
    }
}
