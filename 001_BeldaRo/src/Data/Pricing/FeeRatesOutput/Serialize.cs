/*
 * Writes a fee quote back to JSON using the same Converter settings.
 */
using Newtonsoft.Json;

namespace BeldaRo.Data.Pricing.FeeRatesOutput
{
    public static class Serialize
    {
        public static string ToJson(this FeeRatesOutput self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }
}
