/*
 * Defines the JSON body that pairs a branch ID with a preparation ID. FromJson and ToJson both use
 * this namespace's Converter.Settings, so reading and writing share one configuration.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BeldaRo.Data.Wire.BranchInput
{
public partial class BranchInput
{
    /// <summary>
    /// If the key is missing from the JSON, BranchId stays 0. Json.NET matches the key
    /// case-insensitively when reading and writes it exactly as given here.
    /// </summary>
    [JsonProperty("branchId")]
        public long BranchId { get; set; }

        [JsonProperty("preparationId")]
        public string PreparationId { get; set; }
}

public partial class BranchInput
{
    public static BranchInput FromJson(string json) => JsonConvert.DeserializeObject<BranchInput>(json, BeldaRo.Data.Wire.BranchInput.Converter.Settings);
}

public static class Serialize
{
    public static string ToJson(this BranchInput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Wire.BranchInput.Converter.Settings);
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
