// Response of GET /senders/api/additionalinfo/idtypes.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BeldaRo.Data.Senders.IdTypesOutput
{
    public class IdTypesOutput
    {
        [JsonProperty("idTypes")]
        public List<IdTypex> IdTypes { get; set; }
    }

    public class IdTypex
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// The type code, e.g. "SS" for a social security number.
        /// </summary>
        [JsonProperty("idType")]
        public string IdType { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
