// Item of GET /configuration/api/config/cities.
using Newtonsoft.Json;

namespace BeldaRo.Data.Configuration
{
    public class CitiesOutput
    {
        /// <summary>
        /// Only name is mapped; other keys in an item are ignored.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
