/*
 * Request shape that sends a preparation id and a promo code as JSON. ToJson writes it with this
 * file's Converter settings, and FromJson reads the same shape back.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Globalization;

namespace BeldaRo.Data.Pricing.PromoCodeInput
{
    public partial class PromoCodeInput
    {
        [JsonProperty("preparationId")]
        public string PreparationId { get; set; }

        [JsonProperty("promoCode")]
        public string PromoCode { get; set; }
    }

    public partial class PromoCodeInput
    {
        public static PromoCodeInput FromJson(string json) => JsonConvert.DeserializeObject<PromoCodeInput>(json, Converter.Settings);
    }

    public static class Serialize
    {
        /// <summary>
        /// Null members are written as JSON null, because these settings leave NullValueHandling at
        /// its default of Include.
        /// </summary>
        public static string ToJson(this PromoCodeInput self) => JsonConvert.SerializeObject(self, Converter.Settings);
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
