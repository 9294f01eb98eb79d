/*
 * Describes one payer as read from JSON: availability, code, id, name, branch settings, exchange
 * rate and group, logo address and default branch. The members marked JsonIgnore hold display
 * state only. ShadowColor takes its default from the running application's resources. FromJson and
 * the ToJson extension share this file's Converter settings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BeldaRo.Data.Payer.PayerOutput
{
    public partial class PayerOutput
    {
        /// <summary>
        /// isAvailable, mustSelectBranch and homeDeliveryAvailable are ints, so callers compare
        /// them with numbers rather than test them as booleans.
        /// </summary>
        public int isAvailable { get; set; }
        public string payerCode { get; set; }
        public int payerId { get; set; }
        public string payerName { get; set; }
        public int mustSelectBranch { get; set; }
        public int branchCount { get; set; }
        public int homeDeliveryAvailable { get; set; }
        public double fxRate { get; set; }
        public bool fxGroupType { get; set; }
        public string fxGroupName { get; set; }
        public string logoUrl { get; set; }
        public int defaultBranchId { get; set; }

        [JsonIgnore]
        public bool IsBetterRate { get; set; }

        /// <summary>
        /// If Application.Current is null the color is black. Otherwise the CharcoalGray80 resource
        /// must exist and be a Color, or creating the payer throws.
        /// </summary>
        [JsonIgnore]
        public Color ShadowColor { get; set; } = Application.Current != null ? (Color)Application.Current.Resources["CharcoalGray80"] : Color.FromHex("#000000");

        [JsonIgnore]
        public string BranchCountLabel { get; set; }

        [JsonIgnore]
        public string FxRateLabel { get; set; }

        /// <summary>
        /// Display state that defaults to 0.0, which means fully transparent if bound as-is. It is
        /// not part of JSON.
        /// </summary>
        [JsonIgnore]
        public double opacity { get; set; }
    }

    public partial class PayerOutput
    {
        public static PayerOutput FromJson(string json) => JsonConvert.DeserializeObject<PayerOutput>(json, Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this PayerOutput self) => JsonConvert.SerializeObject(self, Converter.Settings);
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
