/*
 * Reads one page of transfer rows from JSON: paging figures plus a list of Record rows. Record and
 * the Style type beside it live in the enclosing BeldaRo.Data.Senders namespace and carry no
 * JsonProperty attributes. Newtonsoft therefore matches their keys by property name,
 * case-insensitively when reading, and writes them under the same camelCase names. FromJson and
 * the ToJson extension use this namespace's Converter.Settings.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Globalization;

namespace BeldaRo.Data.Senders.TransactionsOutput
{
    using System.Collections.Generic;

    public partial class TransactionsOutput
    {
        /// <summary>
        /// Paging values are stored as sent; HasNextPage and TotalPages are not recomputed from
        /// Page, PageSize and TotalRecords.
        /// </summary>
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
        /// A missing or null key leaves this null and an empty array gives an empty list, so check
        /// both before iterating.
        /// </summary>
        [JsonProperty("records")]
        public List<Record> Records { get; set; }
    }
}
namespace BeldaRo.Data.Senders
{
    public class Record
    {
        public int control { get; set; }
        public int webAgentUserId { get; set; }
        public string pinNumber { get; set; }
        /// <summary>
        /// Parsed by the ISO converter in the settings, so a timestamp without an offset is read as
        /// UTC; being non-nullable, a JSON null here throws.
        /// </summary>
        public DateTime wireDate { get; set; }
        public string recipientName { get; set; }
        public int recipientId { get; set; }
        public string oriCurrency { get; set; }
        public double oriAmount { get; set; }
        public string destCurrency { get; set; }
        public double destAmount { get; set; }
        public double wireTotalAmount { get; set; }
        public string payerName { get; set; }
        public int webAgentStatus { get; set; }
        public string webAgentWireStatusName { get; set; }
        public string wireStatusDesc { get; set; }
        public string agPayerCode { get; set; }
        public TransactionDetailOutput.Style style { get; set; }
    }
    /// <summary>
    /// Names repeat Record's, but the types differ, for example int destCurrency and bool
    /// webAgentWireStatusName. Record.style is not this class but TransactionDetailOutput.Style,
    /// the delivery style of the transfer details.
    /// </summary>
    public class Style
    {
        public int destCurrency { get; set; }
        public string destAmount { get; set; }
        public string wireTotalAmount { get; set; }
        public string payerName { get; set; }
        public int webAgentStatus { get; set; }
        public bool webAgentWireStatusName { get; set; }
    }
}
namespace BeldaRo.Data.Senders.TransactionsOutput
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public partial class TransactionsOutput
    {
        /// <summary>
        /// Malformed JSON, or a null in any non-nullable Record field such as control or wireDate,
        /// makes this throw.
        /// </summary>
        public static TransactionsOutput FromJson(string json) => JsonConvert.DeserializeObject<TransactionsOutput>(json, BeldaRo.Data.Senders.TransactionsOutput.Converter.Settings);
    }
    public static class Serialize
    {
        public static string ToJson(this TransactionsOutput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Senders.TransactionsOutput.Converter.Settings);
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
