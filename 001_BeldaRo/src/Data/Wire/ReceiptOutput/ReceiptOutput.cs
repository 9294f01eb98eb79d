/*
 * Reads and writes a reply whose only field is a receipt held in a pdf string.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BeldaRo.Data.Wire.ReceiptOutput
{
   public partial class ReceiptOutput
{
    /// <summary>
    /// Kept as the raw string from the reply, and nothing here decodes or checks its content. A
    /// missing key leaves it null.
    /// </summary>
    [JsonProperty("pdf")]
    public string Pdf { get; set; }
}

public partial class ReceiptOutput
{
    public static ReceiptOutput FromJson(string json) => JsonConvert.DeserializeObject<ReceiptOutput>(json, BeldaRo.Data.Wire.ReceiptOutput.Converter.Settings);
}

public static class Serialize
{
    public static string ToJson(this ReceiptOutput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Wire.ReceiptOutput.Converter.Settings);
}

internal static class Converter
{
    /// <summary>
    /// Same settings as each other Converter here: metadata keys are not handled as metadata, and
    /// dates are left as strings.
    /// </summary>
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
