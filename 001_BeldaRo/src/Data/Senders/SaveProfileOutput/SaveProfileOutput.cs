/*
 * Maps a JSON profile record onto properties and back using Newtonsoft: sender id, names, address,
 * contact details, language, SMS setting and birth date. It repeats the input model's pattern in
 * its own namespace. FromJson and the ToJson extension share one Converter.Settings, and a
 * ParseStringConverter for quoted longs is declared alongside them.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Globalization;

namespace BeldaRo.Data.Senders.SaveProfileOutput
{
    public partial class SaveProfileOutput
    {
        /// <summary>
        /// Not nullable: a missing key leaves 0, and a JSON null makes FromJson throw;
        /// DefaultLanguageId and SmsNotification behave the same.
        /// </summary>
        [JsonProperty("senderId")]
        public int SenderId { get; set; }

        /// <summary>
        /// Typed object, so the value keeps its JSON form: 1234 arrives as a boxed long, "1234" as
        /// a string, and null as null. VerificationCode below works the same, so callers must check
        /// the runtime type.
        /// </summary>
        [JsonProperty("transactionId")]
        public object TransactionId { get; set; }

        [JsonProperty("verificationCode")]
        public object VerificationCode { get; set; }

        [JsonProperty("fullName")]
        public string FullName { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("last1")]
        public string Last1 { get; set; }

        [JsonProperty("last2")]
        public string Last2 { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("zip")]
        public string Zip { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("citizenship")]
        public string Citizenship { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("defaultLanguageId")]
        public int DefaultLanguageId { get; set; }

        [JsonProperty("smsNotification")]
        public bool SmsNotification { get; set; }

        /// <summary>
        /// Read through the ISO converter in the settings; it is nullable, so a JSON null is
        /// accepted here, unlike on SenderId.
        /// </summary>
        [JsonProperty("dob")]
        public DateTime? DOB { get; set; }
    }
}
namespace BeldaRo.Data.Senders.SaveProfileOutput
{
    using System;
    using Newtonsoft.Json;

    public partial class SaveProfileOutput
    {
        public static SaveProfileOutput FromJson(string json) => JsonConvert.DeserializeObject<SaveProfileOutput>(json, BeldaRo.Data.Senders.SaveProfileOutput.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this SaveProfileOutput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Senders.SaveProfileOutput.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Same options as the input model's settings: no metadata handling, no reader-level date
        /// parsing, and ISO dates with no offset read as UTC.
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

    internal class ParseStringConverter : JsonConverter
    {
        public static readonly ParseStringConverter Singleton = new ParseStringConverter();

        public override bool CanConvert(Type t) => t == typeof(long) || t == typeof(long?);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var value = serializer.Deserialize<string>(reader);
            long l;
            // Accepts text within the Int64 range in the current culture's integer format;
            // anything else ends in the generic exception below.
            if (Int64.TryParse(value, out l))
            {
                return l;
            }
            throw new Exception("Cannot unmarshal type long");
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null)
            {
                serializer.Serialize(writer, null);
                return;
            }
            var value = (long)untypedValue;
            serializer.Serialize(writer, value.ToString());
            return;
        }
    }
}
