/*
 * Reads a fee quote from JSON. It has a rate, optional origin, destination, fee and total amounts,
 * a disclaimer of open shape, and payment methods that each carry their own fee. Nullable doubles
 * let the payload omit amounts without them turning into 0.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Globalization;

namespace BeldaRo.Data.Pricing.FeeRatesOutput
{
    public partial class FeeRatesOutput
    {
        /// <summary>
        /// Rate is the only non-nullable number: a JSON null for it throws, while a missing key
        /// reads as 0.
        /// </summary>
        [JsonProperty("rate")]
        public double Rate { get; set; }

        [JsonProperty("origAmount")]
        public double? OrigAmount { get; set; }

        [JsonProperty("destAmount")]
        public double? DestAmount { get; set; }

        [JsonProperty("feeAmount")]
        public double? FeeAmount { get; set; }

        [JsonProperty("totalAmount")]
        public double? TotalAmount { get; set; }

        /// <summary>
        /// Typed object, so whatever JSON appears is kept. A string stays a string and an object or
        /// array becomes a token tree that callers must inspect. Because DateParseHandling is None,
        /// a date-like string is not turned into a DateTime.
        /// </summary>
        [JsonProperty("fxDisclaimer")]
        public object FxDisclaimer { get; set; }

        [JsonProperty("paymentMethods")]
        public List<PaymentMethod> PaymentMethods { get; set; }
    }

    public class PaymentMethod
    {
        [JsonProperty("styleId")]
        public double? StyleId { get; set; }

        [JsonProperty("senderPaymentMethodId")]
        public double? SenderPaymentMethodId { get; set; }

        [JsonProperty("senderPaymentMethodName")]
        public string SenderPaymentMethodName { get; set; }

        /// <summary>
        /// The one non-nullable member of PaymentMethod, so a JSON null here throws during parsing.
        /// </summary>
        [JsonProperty("isAvailable")]
        public bool IsAvailable { get; set; }

        [JsonProperty("senderPaymentMethodOrder")]
        public double? SenderPaymentMethodOrder { get; set; }

        [JsonProperty("feeAmount")]
        public double? FeeAmount { get; set; }
    }

    public partial class FeeRatesOutput
    {
        public static FeeRatesOutput FromJson(string json) => JsonConvert.DeserializeObject<FeeRatesOutput>(json, Converter.Settings);
    }

    internal static class Converter
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }
}
