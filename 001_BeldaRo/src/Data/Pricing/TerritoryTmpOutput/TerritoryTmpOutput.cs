// Response of GET /pricing/api/startpreparation (and its by-IP variant).
using Newtonsoft.Json;

namespace BeldaRo.Data.Pricing.TerritoryTmpOutput
{
    /// <summary>
    /// All four values are strings, so the ids are kept as text, and any key missing from the
    /// response leaves its property null.
    /// </summary>
    public class TerritoryTmpOutput
    {
        [JsonProperty("preparationId")]
        public string preparationId { get; set; }

        [JsonProperty("transactionId")]
        public string transactionId { get; set; }

        [JsonProperty("origStateAbbr")]
        public string origStateAbbr { get; set; }

        [JsonProperty("origCountryAbbr")]
        public string origCountryAbbr { get; set; }
    }
}
