/*
 * Defines the body that sets a recipient bank account on a preparation, with a payer code and an
 * optional branch. FromJson parses it back through this namespace's Converter.Settings.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BeldaRo.Data.Wire.RecipientBankAccountPatchInput
{
   public partial class RecipientBankAccountPatchInput
{
    [JsonProperty("preparationId")]
        public string PreparationId { get; set; }

        /// <summary>
        /// A long, so if it is never set it is written as 0.
        /// </summary>
        [JsonProperty("bankAccountId")]
        public long BankAccountId { get; set; }

        /// <summary>
        /// PayerCode and BranchId are written with capitalized keys, unlike preparationId and
        /// bankAccountId. Reading matches keys in any casing.
        /// </summary>
        [JsonProperty("PayerCode")]
        public string PayerCode { get; set; }

        /// <summary>
        /// Nullable, so a missing branch is sent as BranchId: null instead of 0.
        /// </summary>
        [JsonProperty("BranchId")]
        public int? BranchId { get; set; }
}

public partial class RecipientBankAccountPatchInput
{
    public static RecipientBankAccountPatchInput FromJson(string json) => JsonConvert.DeserializeObject<RecipientBankAccountPatchInput>(json, BeldaRo.Data.Wire.RecipientBankAccountPatchInput.Converter.Settings);
}

public static class Serialize
{
    public static string ToJson(this RecipientBankAccountPatchInput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Wire.RecipientBankAccountPatchInput.Converter.Settings);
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
