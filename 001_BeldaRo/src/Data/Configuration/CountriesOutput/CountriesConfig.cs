// Response of GET /configuration/api/config/countries.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BeldaRo.Data.Configuration.CountriesOutput
{
    public class CountriesConfig
    {
        /// <summary>
        /// Bound to the countryResponse key; if the key is missing, the property stays null.
        /// </summary>
        [JsonProperty("countryResponse")]
        public List<CountriesOutput> countryResponse { get; set; }
    }
}
