/*
 * Reads a paged list of bank records from JSON. Each record carries payer and bank identifiers,
 * deposit requirement flags, destination, exchange rate, logo and account types. The members
 * marked JsonIgnore (a better-rate flag, a shadow color and a rate label) are never read from or
 * written to JSON. FromJson and ToJson both use this file's Converter settings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace BeldaRo.Data.Payer.GetBanksOutput
{
    public partial class GetBanksOutput
    {
        [JsonProperty("page")]
        public long Page { get; set; }

        [JsonProperty("pageSize")]
        public long PageSize { get; set; }

        [JsonProperty("hasNextPage")]
        public bool HasNextPage { get; set; }

        [JsonProperty("totalRecords")]
        public long TotalRecords { get; set; }

        [JsonProperty("totalPages")]
        public long TotalPages { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore means a JSON null for records leaves the property untouched
        /// when reading, and a null list is omitted when writing.
        /// </summary>
        [JsonProperty("records", NullValueHandling = NullValueHandling.Ignore)]
        public List<Record> Records { get; set; }
    }

    public class Record
    {
        [JsonProperty("agPayerCode")]
        public string AgPayerCode { get; set; }

        /// <summary>
        /// Nullable, so a missing or null id stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("agPayerId", NullValueHandling = NullValueHandling.Ignore)]
        public long? AgPayerId { get; set; }

        [JsonProperty("agPayerName")]
        public string AgPayerName { get; set; }

        /// <summary>
        /// BankId and BranchId are non-nullable longs: a JSON null for either makes deserialization
        /// throw, while a missing key leaves 0.
        /// </summary>
        [JsonProperty("bankID")]
        public long BankId { get; set; }
                        
        [JsonProperty("bankName")]
        public string BankName { get; set; }

        [JsonProperty("depositInHq")]
        public bool DepositInHq { get; set; }
        
        [JsonProperty("depositNeedAccountType")]
        public bool DepositNeedAccountType { get; set; }
        
        [JsonProperty("depositNeedCPF")]
        public bool DepositNeedCpf { get; set; }
        
        [JsonProperty("depositNeedBranchCode")]
        public bool DepositNeedBranchCode { get; set; }
        
        [JsonProperty("branchId")]
        public long BranchId { get; set; }
        
        [JsonProperty("destState")]
        public string DestState { get; set; }
        
        [JsonProperty("destCity")]
        public string DestCity { get; set; }
        
        [JsonProperty("exRate")]
        public double ExRate { get; set; }
        
        [JsonProperty("depositNeedRcvId")]
        public bool DepositNeedRcvId { get; set; }

        [JsonProperty("logoUrl")]
        public System.Uri LogoUrl { get; set; }

        [JsonProperty("fxGroupType")]
        public bool FxGroupType { get; set; }

        [JsonProperty("fxGroupName")]
        public string FxGroupName { get; set; }

        /// <summary>
        /// Items use the lowercase accountType class below, each holding an id and a name.
        /// </summary>
        [JsonProperty("accountTypes")]
        public List<accountType> AccountTypes { get; set; }

        /// <summary>
        /// Excluded from JSON in both directions, so it is false after parsing until other code
        /// sets it.
        /// </summary>
        [JsonIgnore]
        public bool IsBetterRate { get; set; }

        /// <summary>
        /// Set when each instance is created. If Application.Current is null the color is black
        /// (#000000). Otherwise the CharcoalGray80 resource is looked up and cast, so it must exist
        /// and hold a Color.
        /// </summary>
        [JsonIgnore]
        public Color ShadowColor { get; set; } = Application.Current != null ? (Color)Application.Current.Resources["CharcoalGray80"] : Color.FromHex("#000000");

        /// <summary>
        /// Display text only, never part of JSON, and null until assigned.
        /// </summary>
        [JsonIgnore]
        public string FxRateLabel { get; set; }
    }

    public class accountType 
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public partial class GetBanksOutput
    {
        /// <summary>
        /// Expects a top-level JSON object; the returned Records may still be null when the payload
        /// omits it.
        /// </summary>
        public static GetBanksOutput FromJson(string json) => JsonConvert.DeserializeObject<GetBanksOutput>(json, Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this GetBanksOutput self) => JsonConvert.SerializeObject(self, Converter.Settings);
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
