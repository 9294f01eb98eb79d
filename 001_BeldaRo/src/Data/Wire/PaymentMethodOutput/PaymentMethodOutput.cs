/*
 * Parses and writes the boolean result for the payment-method call; a reply without result reads
 * as false.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BeldaRo.Data.Wire.PaymentMethodOutput
{
  public partial class PaymentMethodOutput
{
    [JsonProperty("result")]
        public bool Result { get; set; }
}

public partial class PaymentMethodOutput
{
    /// <summary>
    /// Throws on malformed JSON. The input null returns null, so reading Result from that return
    /// throws a NullReferenceException.
    /// </summary>
    public static PaymentMethodOutput FromJson(string json) => JsonConvert.DeserializeObject<PaymentMethodOutput>(json, BeldaRo.Data.Wire.PaymentMethodOutput.Converter.Settings);
}

public static class Serialize
{
    public static string ToJson(this PaymentMethodOutput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Wire.PaymentMethodOutput.Converter.Settings);
}

internal static class Converter
{
    /// <summary>
    /// DateParseHandling.None leaves date-looking text as strings, and the converter reads ISO
    /// dates without an offset as UTC.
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
