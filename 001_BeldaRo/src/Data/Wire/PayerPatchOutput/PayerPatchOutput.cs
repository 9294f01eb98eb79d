/*
 * Parses and writes the boolean result returned for a payer patch, using the Converter settings
 * below in both directions.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BeldaRo.Data.Wire.PayerPatchOutput
{
    public partial class PayerPatchOutput
    {
        /// <summary>
        /// A missing key leaves Result false, the same as an explicit false. A JSON null cannot be
        /// read into bool and throws.
        /// </summary>
        [JsonProperty("result")]
        public bool Result { get; set; }
    }

public partial class PayerPatchOutput
{
    /// <summary>
    /// Malformed JSON throws a JsonReaderException, and the literal null returns null instead of an
    /// object.
    /// </summary>
    public static PayerPatchOutput FromJson(string json) => JsonConvert.DeserializeObject<PayerPatchOutput>(json, BeldaRo.Data.Wire.PayerPatchOutput.Converter.Settings);
}

public static class Serialize
{
    public static string ToJson(this PayerPatchOutput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Wire.PayerPatchOutput.Converter.Settings);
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
