/*
 * Parses and writes the boolean result for the recipient patch under this namespace's
 * Converter.Settings.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BeldaRo.Data.Wire.RecipientPatchOutput
{
    public partial class RecipientPatchOutput
    {
        /// <summary>
        /// A reply without result gives false, and a null result throws during reading.
        /// </summary>
        [JsonProperty("result")]
        public bool Result { get; set; }
    }

public partial class RecipientPatchOutput
{
    /// <summary>
    /// Returns null for the JSON literal null, so check for null before reading Result.
    /// </summary>
    public static RecipientPatchOutput FromJson(string json) => JsonConvert.DeserializeObject<RecipientPatchOutput>(json, BeldaRo.Data.Wire.RecipientPatchOutput.Converter.Settings);
}

public static class Serialize
{
    public static string ToJson(this RecipientPatchOutput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Wire.RecipientPatchOutput.Converter.Settings);
}

internal static class Converter
{
    /// <summary>
    /// Metadata keys are not handled as metadata, date strings stay unparsed, and ISO dates without
    /// an offset are read as UTC.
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
