/*
 * Serializes the delivery methods object with the Converter settings used for reading.
 */
using Newtonsoft.Json;

namespace BeldaRo.Data.Pricing.DeliveryMethodsOutput
{
    public static class Serialize
    {
        public static string ToJson(this DeliveryMethodsOutput self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }
}
