/*
 * Serializes the body that links a preparation ID to a userPaymentMethodInfoId, and reads it back
 * with FromJson.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BeldaRo.Data.Wire.PaymentMethodInput
{
    public partial class PaymentMethodInput
    {
        [JsonProperty("preparationId")]
        public string PreparationId { get; set; }

        /// <summary>
        /// A long, so an unset ID is written as 0 rather than left out. A null in incoming JSON
        /// cannot be read into it and throws.
        /// </summary>
        [JsonProperty("userPaymentMethodInfoId")]
        public long UserPaymentMethodInfoId { get; set; }
    }

public partial class PaymentMethodInput
{
    public static PaymentMethodInput FromJson(string json) => JsonConvert.DeserializeObject<PaymentMethodInput>(json, BeldaRo.Data.Wire.PaymentMethodInput.Converter.Settings);
}

public static class Serialize
{
    /// <summary>
    /// Extension methods resolve by parameter type, so importing several of these Wire namespaces
    /// together still picks this overload.
    /// </summary>
    public static string ToJson(this PaymentMethodInput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Wire.PaymentMethodInput.Converter.Settings);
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
