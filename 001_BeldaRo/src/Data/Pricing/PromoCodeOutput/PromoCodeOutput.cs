// Response of POST /pricing/api/promocode; same amounts as SummaryOutput.
using Newtonsoft.Json;

namespace BeldaRo.Data.Pricing.PromoCodeOutput
{
    /// <summary>
    /// Properties typed object take whatever the JSON holds: a number arrives boxed as long or
    /// double, a string as string and null as null, so readers must convert before doing
    /// arithmetic.
    /// </summary>
    public class PromoCodeOutput
    {
        [JsonProperty("oriAmount")]
        public object OriAmount { get; set; }

        /// <summary>
        /// Only Fxamount is a double; if it is absent from the JSON it stays 0.
        /// </summary>
        [JsonProperty("fxamount")]
        public double Fxamount { get; set; }

        [JsonProperty("destAmount")]
        public object DestAmount { get; set; }

        [JsonProperty("feeAmount")]
        public object FeeAmount { get; set; }

        [JsonProperty("stateTax")]
        public object StateTax { get; set; }

        [JsonProperty("fxdif")]
        public object Fxdif { get; set; }

        [JsonProperty("discountAmount")]
        public object DiscountAmount { get; set; }
    }
}
