/*
 * Defines the body that sets the recipient on a preparation by numeric recipient ID. FromJson and
 * ToJson share the same settings.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BeldaRo.Data.Wire.RecipientPatchInput
{
    public partial class RecipientPatchInput
    {
        [JsonProperty("preparationId")]
        public string PreparationId { get; set; }

        /// <summary>
        /// A non-nullable long, unlike PayerPatchInput.RecipientId. An unset recipient goes out as
        /// 0, and a null in incoming JSON throws.
        /// </summary>
        [JsonProperty("recipientId")]
        public long RecipientId { get; set; }
    }

public partial class RecipientPatchInput
{
    public static RecipientPatchInput FromJson(string json) => JsonConvert.DeserializeObject<RecipientPatchInput>(json, BeldaRo.Data.Wire.RecipientPatchInput.Converter.Settings);
}

public static class Serialize
{
    /// <summary>
    /// Resolves by parameter type, so it works alongside the other Wire namespaces' Serialize
    /// classes.
    /// </summary>
    public static string ToJson(this RecipientPatchInput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Wire.RecipientPatchInput.Converter.Settings);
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
