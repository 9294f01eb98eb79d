/*
 * Defines the JSON body that attaches a payer code and a branch to a preparation, optionally with
 * a recipient. FromJson reads it back using this namespace's settings.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BeldaRo.Data.Wire.PayerPatchInput
{
public partial class PayerPatchInput
        {
            /// <summary>
            /// Nullable, so an unset recipient is written as an explicit null rather than 0. The
            /// key keeps its capital R on output, unlike preparationId and payerCode.
            /// </summary>
            [JsonProperty("RecipientId")]
            public long? RecipientId { get; set; }

            [JsonProperty("preparationId")]
            public string PreparationId { get; set; }

            [JsonProperty("payerCode")]
            public string PayerCode { get; set; }

            /// <summary>
            /// Not nullable, so an unset branch is sent as 0; the key is capitalized on output.
            /// </summary>
            [JsonProperty("BranchId")]
            public int BranchId { get; set; }
    }

public partial class PayerPatchInput
{
    public static PayerPatchInput FromJson(string json) => JsonConvert.DeserializeObject<PayerPatchInput>(json, BeldaRo.Data.Wire.PayerPatchInput.Converter.Settings);
}

public static class Serialize
{
    public static string ToJson(this PayerPatchInput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Wire.PayerPatchInput.Converter.Settings);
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
