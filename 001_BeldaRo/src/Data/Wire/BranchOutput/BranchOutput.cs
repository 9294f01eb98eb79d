/*
 * Wraps a JSON reply whose only field is a boolean result, read with FromJson and written with
 * ToJson under one shared settings object.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BeldaRo.Data.Wire.BranchOutput
{
   public partial class BranchOutput
{
    [JsonProperty("result")]
        public bool Result { get; set; }
}

public partial class BranchOutput
{
    public static BranchOutput FromJson(string json) => JsonConvert.DeserializeObject<BranchOutput>(json, BeldaRo.Data.Wire.BranchOutput.Converter.Settings);
}

public static class Serialize
{
    public static string ToJson(this BranchOutput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Wire.BranchOutput.Converter.Settings);
}

internal static class Converter
{
    /// <summary>
    /// Metadata keys such as $type are not handled as metadata. Date-like strings are not turned
    /// into dates, and ISO dates without an offset are read as UTC.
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
