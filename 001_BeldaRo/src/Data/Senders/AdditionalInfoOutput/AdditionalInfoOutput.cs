// Response of POST /senders/api/additionalinfo.
using Newtonsoft.Json;

namespace BeldaRo.Data.Senders.AdditionalInfoOutput
{
    public class AdditionalInfoOutput
    {
        /// <summary>
        /// A long, left at 0 when the response lacks this key.
        /// </summary>
        [JsonProperty("compSenderIdRecordId")]
        public long CompSenderIdRecordId { get; set; }
    }
}
