/*
 * Writes a list of rate entries back to JSON with the same settings FromJson uses.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BeldaRo.Data.Pricing.BestRatesOutput
{
    public static class Serialize
    {
        public static string ToJson(this List<BestRatesOutput> self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }
}
