/*
 * JSON payload holding one string under the lowercase key "signature".
 */
using Newtonsoft.Json;

namespace BeldaRo.Abstractions
{
    public class SignatureOutput
    {
        [JsonProperty("signature")]
        public string Signature { get; set; }
    }
}
