/*
 * One page of branch results: paging counters, a next-page flag and the records list. FromJson and
 * the ToJson extension share this file's Converter settings in both directions.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Globalization;

namespace BeldaRo.Data.Payer.BranchesOutput
{
    public partial class BranchesOutput
    {
        public int page { get; set; }
        public int pageSize { get; set; }
        public bool hasNextPage { get; set; }
        public int totalRecords { get; set; }
        public int totalPages { get; set; }
        /// <summary>
        /// Resolves to BranchDetailOutput in the enclosing BeldaRo.Data.Payer namespace. A page
        /// without a records key leaves this list null, not empty.
        /// </summary>
        public List<BranchDetailOutput> records { get; set; }
    }

    public partial class BranchesOutput
    {
        public static BranchesOutput FromJson(string json) => JsonConvert.DeserializeObject<BranchesOutput>(json, Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this BranchesOutput self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Metadata keys are read as plain data, date strings stay strings, and the ISO converter
        /// assumes UTC.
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
