/*
 * A city and its state name read from JSON, plus a combined CityState text kept out of
 * serialization.
 */
using Newtonsoft.Json;

namespace BeldaRo.Data.Payer
{
    public class PayerCityDetailsOutput
    {
        [JsonProperty("stateName")]
        public string StateName { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonIgnore]
        public string CityState { get; set; }
    }
}
