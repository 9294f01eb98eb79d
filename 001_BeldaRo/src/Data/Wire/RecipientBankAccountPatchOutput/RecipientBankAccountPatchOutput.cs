/*
 * Parses and writes the boolean result for the bank-account patch. Reading and writing both go
 * through the Converter settings below.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BeldaRo.Data.Wire.RecipientBankAccountPatchOutput
{
   public partial class RecipientBankAccountPatchOutput
{
    /// <summary>
    /// A missing key leaves false, while an explicit null in the reply cannot be read into bool and
    /// throws.
    /// </summary>
    [JsonProperty("result")]
        public bool Result { get; set; }
}

public partial class RecipientBankAccountPatchOutput
{
    /// <summary>
    /// Malformed JSON throws a JsonReaderException; the literal null returns null.
    /// </summary>
    public static RecipientBankAccountPatchOutput FromJson(string json) => JsonConvert.DeserializeObject<RecipientBankAccountPatchOutput>(json, BeldaRo.Data.Wire.RecipientBankAccountPatchOutput.Converter.Settings);
}

public static class Serialize
{
    public static string ToJson(this RecipientBankAccountPatchOutput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Wire.RecipientBankAccountPatchOutput.Converter.Settings);
}

internal static class Converter
{
    /// <summary>
    /// Built once per namespace and reused by both FromJson and ToJson.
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
