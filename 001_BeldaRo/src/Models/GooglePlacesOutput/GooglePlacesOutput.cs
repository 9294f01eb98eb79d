/*
 * Models two JSON answers from the places service: a list of autocomplete predictions, each with
 * an id and a secondary text, and the address components of one place. The prediction classes map
 * snake_case keys to C# names through JsonProperty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BeldaRo.Models.GooglePlacesOutput
{
    /// <summary>
    /// Places autocomplete answer.
    /// </summary>
    public class GooglePlacesOutput
    {
        [JsonProperty("predictions")]
        public List<Prediction> Predictions { get; set; }
    }

    public class Prediction
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("place_id")]
        public string PlaceId { get; set; }

        [JsonProperty("structured_formatting")]
        public StructuredFormatting StructuredFormatting { get; set; }
    }

    public class StructuredFormatting
    {
        [JsonProperty("secondary_text")]
        public string SecondaryText { get; set; }
    }

    /// <summary>
    /// Place details answer; names follow the JSON as it comes.
    /// </summary>
    public class GoogleSearchPlaceIdOutput
    {
        public PlaceResult result { get; set; }
    }

    public class PlaceResult
    {
        public List<AddressComponent> address_components { get; set; }
    }

    public class AddressComponent
    {
        public string long_name { get; set; }
        public string short_name { get; set; }
        /// <summary>
        /// A component can carry several type names. The list is null when the key is absent, so
        /// check it before searching.
        /// </summary>
        public List<string> types { get; set; }
    }
}
