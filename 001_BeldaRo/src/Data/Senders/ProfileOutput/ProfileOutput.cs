// Response of GET /senders/api/profile; also kept in TransactionFlow.SenderInfo (JSON names as in SaveProfileInput).
using System;
using Newtonsoft.Json;

namespace BeldaRo.Data.Senders.ProfileOutput
{
    public class ProfileOutput
    {
        /// <summary>
        /// SenderId and DefaultLanguageId are ints, left at 0 when their key is missing.
        /// </summary>
        [JsonProperty("senderId")]
        public int SenderId { get; set; }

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

        [JsonProperty("allowNotifications")]
        public bool AllowNotifications { get; set; }

        /// <summary>
        /// Nullable, so a profile without a birth date stays null; DOBShow is a separate string and
        /// is not derived from it here.
        /// </summary>
        [JsonProperty("dob")]
        public DateTime? DOB { get; set; }

        /// <summary>
        /// The members below are filled on the phone (registration in progress, display text);
        /// they keep JSON names so the copy in TransactionFlow.SenderInfo round-trips.
        /// </summary>
        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }

        /// <summary>
        /// Its key starts with a capital letter, unlike the other keys, and is written exactly that
        /// way.
        /// </summary>
        [JsonProperty("VerificationCode")]
        public string VerificationCode { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// Nullable, so null stays distinct from false, unlike the plain bools above.
        /// </summary>
        [JsonProperty("agreedTermsAndConditions")]
        public bool? AgreedTermsAndConditions { get; set; }

        /// <summary>
        /// Its own string; this class does not build it from Address, City, State and Zip.
        /// </summary>
        [JsonProperty("fullAddress")]
        public string FullAddress { get; set; }

        [JsonProperty("dobShow")]
        public string DOBShow { get; set; }

        /// <summary>
        /// A separate bool; nothing here keeps it in step with DefaultLanguageId.
        /// </summary>
        [JsonProperty("isEnglishLang")]
        public bool IsEnglishLang { get; set; }
    }
}
