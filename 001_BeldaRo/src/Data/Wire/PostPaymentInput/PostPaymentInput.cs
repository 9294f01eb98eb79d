/*
 * Shapes a JSON body carrying a transaction ID and a preparation ID, both as strings. FromJson and
 * ToJson share this namespace's Converter.Settings.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BeldaRo.Data.Wire.PostPaymentInput
{
    public partial class PostPaymentInput
        {
            /// <summary>
            /// Both IDs are strings, and Json.NET includes null members by default, so an unset ID
            /// is written as an explicit null.
            /// </summary>
            [JsonProperty("transactionId")]
            public string TransactionId { get; set; }

            [JsonProperty("preparationId")]
            public string PreparationId { get; set; }
    }

public partial class PostPaymentInput
{
    public static PostPaymentInput FromJson(string json) => JsonConvert.DeserializeObject<PostPaymentInput>(json, BeldaRo.Data.Wire.PostPaymentInput.Converter.Settings);
}

public static class Serialize
{
    /// <summary>
    /// Writes keys exactly as in the JsonProperty names: transactionId, then preparationId, in
    /// declaration order.
    /// </summary>
    public static string ToJson(this PostPaymentInput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Wire.PostPaymentInput.Converter.Settings);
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
