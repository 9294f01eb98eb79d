/*
 * Defines small lookup types mapped to JSON keys through Newtonsoft attributes: a transfer purpose
 * with its own id and name keys, and three id-and-description types. These three share one key
 * shape but are separate, non-interchangeable classes.
 */
using Newtonsoft.Json;

namespace BeldaRo.Data.Senders
{
    public class TransferPurpose
    {
        [JsonProperty("wirePurposeId")]
        public long WirePurposeId { get; set; }

        [JsonProperty("wirePurposeName")]
        public string WirePurposeName { get; set; }
    }

    public class SourceFound
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }

    public class Relation
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
    public class Occupation
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
