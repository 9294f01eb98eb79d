/*
 * Reads a JSON array of rate entries. Each entry pairs origin and destination country
 * abbreviations, currencies and currency logos with an exchange rate and a payer code id. The
 * ToJson extension lives in the sibling Serialize file and uses this file's internal Converter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Globalization;
using System;

namespace BeldaRo.Data.Pricing.BestRatesOutput
{
    public partial class BestRatesOutput
    {
        [JsonProperty("oriCountryAbbr")]
        public string OriCountryAbbr { get; set; }

        [JsonProperty("oriCurrency")]
        public string OriCurrency { get; set; }

        [JsonProperty("oriCurrencyLogoUrl")]
        public Uri OriCurrencyLogoUrl { get; set; }

        [JsonProperty("destCountryAbbr")]
        public string DestCountryAbbr { get; set; }

        [JsonProperty("destCurrency")]
        public string DestCurrency { get; set; }

        [JsonProperty("destCurrencyLogoUrl")]
        public Uri DestCurrencyLogoUrl { get; set; }

        [JsonProperty("fxRate")]
        public double FxRate { get; set; }

        /// <summary>
        /// A non-nullable long, so a JSON null here makes parsing throw, while a missing key reads
        /// as 0.
        /// </summary>
        [JsonProperty("payerCodeId")]
        public long PayerCodeId { get; set; }
    }

    public partial class BestRatesOutput
    {
        /// <summary>
        /// The literal null returns a null list rather than an empty one.
        /// </summary>
        public static List<BestRatesOutput> FromJson(string json) => JsonConvert.DeserializeObject<List<BestRatesOutput>>(json, Converter.Settings);
    }

    /// <summary>
    /// Internal, so the Serialize file in the same assembly can reuse these settings for writing.
    /// </summary>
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
