// Response of GET /recipient/api/recipients/notify: the text shared with the recipient.
using Newtonsoft.Json;

namespace BeldaRo.Data.Recipients.NotifyOutput
{
    public class NotifyOutput
    {
        [JsonProperty("notice")]
        public string Notice { get; set; }
    }
}
