/*
 * Reads and writes a reply holding a single Status string, unlike the other outputs here, which
 * carry a boolean result.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BeldaRo.Data.Wire.PostPaymentOutput
{
  public partial class PostPaymentOutput
{
    /// <summary>
    /// Any string is accepted as it arrives, and a missing key leaves it null.
    /// </summary>
    [JsonProperty("status")]
        public string Status { get; set; }
}

public partial class PostPaymentOutput
{
    /// <summary>
    /// Malformed JSON throws; the literal null yields a null object.
    /// </summary>
    public static PostPaymentOutput FromJson(string json) => JsonConvert.DeserializeObject<PostPaymentOutput>(json, BeldaRo.Data.Wire.PostPaymentOutput.Converter.Settings);
}

public static class Serialize
{
    public static string ToJson(this PostPaymentOutput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Wire.PostPaymentOutput.Converter.Settings);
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
