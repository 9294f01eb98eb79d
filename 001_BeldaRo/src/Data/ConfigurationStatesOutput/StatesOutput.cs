// Item of GET /configuration/api/config/states.
using Newtonsoft.Json;

namespace BeldaRo.Data.ConfigurationStatesOutput
{
    /// <summary>
    /// AdditionalInfoInput.SelectedState keeps one of these on the phone without sending it.
    /// </summary>
    public class StatesOutput
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("abbr")]
        public string Abbr { get; set; }
    }
}
