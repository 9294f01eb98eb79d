/*
 * Carries a person's profile fields (names, birth date, address, contact, language and SMS
 * setting) and converts them to and from JSON with Newtonsoft. Properties marked JsonIgnore stay
 * on the object but never enter or leave the JSON, and the rest map to the keys in their
 * attributes. FromJson and ToJson both use the shared Converter.Settings, and ParseStringConverter
 * turns quoted numbers into long and back.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;
using Newtonsoft.Json.Converters;
using System.Globalization;

namespace BeldaRo.Data.Senders.SaveProfileInput
{
    public partial class SaveProfileInput: BindableObject
    {
        [JsonIgnore]
        public int? SenderId { get; set; }

        [JsonIgnore]
        public string FullName { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }

        /// <summary>
        /// Nullable, so an unset birth date serializes as JSON null rather than DateTime.MinValue.
        /// </summary>
        [JsonProperty("dob")]
        public DateTime? DOB { get; set; }
        [JsonIgnore]
        public string DOBShow
        {
            get;set; 
        } 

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
        /// Written under the key VerificationCode with a capital V, unlike the camelCase keys
        /// around it; it is nullable, so an absent code is sent as null.
        /// </summary>
        [JsonProperty("VerificationCode")]
        public int? VerificationCode { get; set; }

        [JsonProperty("transactionId")]
        public string TransactionId { get; set; }

        [JsonIgnore]
        public bool AddressNotAvailable { get; set; }

    }
}
namespace BeldaRo.Data.Senders.SaveProfileInput
{
    using System;
    using Newtonsoft.Json;

    public partial class SaveProfileInput
    {
        /// <summary>
        /// A JSON null literal yields null, while malformed JSON or a value that does not fit a
        /// property type throws a Newtonsoft exception.
        /// </summary>
        public static SaveProfileInput FromJson(string json) => JsonConvert.DeserializeObject<SaveProfileInput>(json, BeldaRo.Data.Senders.SaveProfileInput.Converter.Settings);
    }
    public static class Serialize
    {
        /// <summary>
        /// NullValueHandling is left at its default, so every non-ignored property is written,
        /// nulls included.
        /// </summary>
        public static string ToJson(this SaveProfileInput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Senders.SaveProfileInput.Converter.Settings);
    }
    internal static class Converter
    {
        /// <summary>
        /// DateParseHandling.None keeps date-like text as strings in the reader, so the ISO
        /// converter alone parses DOB and treats a value with no offset as UTC;
        /// MetadataPropertyHandling.Ignore turns $-prefixed keys into ordinary unknown keys.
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
            // TryParse uses the current culture and integer style: " -5 " or "42" parse, but
            // "1,000", "12.0" and values past the Int64 range fail.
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
            // Unboxing needs an actual long, and CanConvert limits calls to long and long? types.
            var value = (long)untypedValue;
            serializer.Serialize(writer, value.ToString());
            return;
        }
    }
}
