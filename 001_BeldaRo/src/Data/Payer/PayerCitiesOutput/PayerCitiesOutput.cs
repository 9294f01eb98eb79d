/*
 * One page of payer cities read from JSON: paging counters, a next-page flag and a list of city
 * details. FromJson and the ToJson extension share the Converter settings below.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Globalization;

namespace BeldaRo.Data.Payer.PayerCitiesOutput
{
    public partial class PayerCitiesOutput
    {
        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("pageSize")]
        public int PageSize { get; set; }

        [JsonProperty("hasNextPage")]
        public bool HasNextPage { get; set; }

        [JsonProperty("totalRecords")]
        public int TotalRecords { get; set; }

        [JsonProperty("totalPages")]
        public int TotalPages { get; set; }

        /// <summary>
        /// Elements come from the enclosing BeldaRo.Data.Payer namespace. Their CityState member is
        /// JsonIgnore, so it is null after parsing and absent when writing.
        /// </summary>
        [JsonProperty("records")]
        public List<PayerCityDetailsOutput> Records { get; set; }
    }

    public partial class PayerCitiesOutput
    {
        /// <summary>
        /// No NullValueHandling is set on records, so a JSON null here simply assigns null.
        /// </summary>
        public static PayerCitiesOutput FromJson(string json) => JsonConvert.DeserializeObject<PayerCitiesOutput>(json, Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this PayerCitiesOutput self) => JsonConvert.SerializeObject(self, Converter.Settings);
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
