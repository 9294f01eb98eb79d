/*
 * Reads a JSON object with two lists. Style options each have an id, a name, payment and delivery
 * texts, and availability and default flags. Delivery methods each have a transaction type id and
 * name. FromJson is declared on the class itself, and the matching ToJson lives in the sibling
 * Serialize file.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Globalization;

namespace BeldaRo.Data.Pricing.DeliveryMethodsOutput
{
    public class DeliveryMethodsOutput
    {
        [JsonProperty("styleOptionList")]
        public List<StyleOptionList> StyleOptionList { get; set; }

        [JsonProperty("deliveryMethodsList")]
        public List<DeliveryMethodsList> DeliveryMethodsList { get; set; }

        /// <summary>
        /// A missing list key leaves its property null, so callers must check both lists before
        /// iterating.
        /// </summary>
        public static DeliveryMethodsOutput FromJson(string json) => JsonConvert.DeserializeObject<DeliveryMethodsOutput>(json, Converter.Settings);
    }

    public class DeliveryMethodsList
    {
        [JsonProperty("tranTypeId")]
        public long TranTypeId { get; set; }

        [JsonProperty("deliveryMethod")]
        public string DeliveryMethod { get; set; }

        [JsonProperty("tranTypeName")]
        public string TranTypeName { get; set; }
    }

    public class StyleOptionList
    {
        [JsonProperty("styleId")]
        public long StyleId { get; set; }

        [JsonProperty("styleName")]
        public string StyleName { get; set; }

        [JsonProperty("paymentMethodTxt")]
        public string PaymentMethodTxt { get; set; }

        [JsonProperty("deliveryTxt")]
        public string DeliveryTxt { get; set; }

        /// <summary>
        /// IsAvailable and IsDefault are plain bools: a JSON null throws during parsing, while a
        /// missing key reads as false.
        /// </summary>
        [JsonProperty("isAvailable")]
        public bool IsAvailable { get; set; }

        [JsonProperty("isDefault")]
        public bool IsDefault { get; set; }
    }

    /// <summary>
    /// Internal, so the sibling Serialize file can share these settings.
    /// </summary>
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
