/*
 * Holds promotion banners read from a JSON array, each with an image address, alternative text,
 * title, body and destination. FromJson and the ToJson extension both go through this file's
 * Converter settings, so reading and writing follow the same rules.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BeldaRo.Data.Media.PromotionBannerOutput
{
    public partial class PromotionBannerOutput
    {
        [JsonProperty("imageUrl")]
        public Uri ImageUrl { get; set; }

        [JsonProperty("altText")]
        public string AltText { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("body")]
        public string Body { get; set; }

        [JsonProperty("destinationURL")]
        public string DestinationUrl { get; set; }
    }

    public partial class PromotionBannerOutput
    {
        /// <summary>
        /// The input must be a JSON array; the literal null gives a null list, not an empty one.
        /// </summary>
        public static List<PromotionBannerOutput> FromJson(string json) => JsonConvert.DeserializeObject<List<PromotionBannerOutput>>(json, Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this List<PromotionBannerOutput> self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Metadata keys are read as ordinary data and date-like strings are left unparsed. The ISO
        /// converter assumes UTC, but no member here is a date.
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
