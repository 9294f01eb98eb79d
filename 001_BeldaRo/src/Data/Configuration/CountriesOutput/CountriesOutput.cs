// Country of GET /pricing/api/countries and of GET /configuration/api/config/countries.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BeldaRo.Data.Configuration.CountriesOutput
{
    public class CountriesOutput
    {
        /// <summary>
        /// The country abbreviation, e.g. "USA"; callers send it as CountryAbbr.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("currencies")]
        public List<Currency> Currencies { get; set; }
    }

    public class Currency
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("flagUrl")]
        public string FlagUrl { get; set; }
    }
}
