// Body of PATCH /user/api/allownotifications.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.AllowNotificationInput
{
    /// <summary>
    /// Each JsonProperty repeats the property's own name, so the JSON keys stay fixed if a C#
    /// property is renamed. Under Newtonsoft's default settings, unset strings are written as null,
    /// AllowNotifications as false and TypeId as 0.
    /// </summary>
    public class AllowNotificationInput
    {
        [JsonProperty("AllowNotifications")]
        public bool AllowNotifications { get; set; }

        [JsonProperty("CountryAbbr")]
        public string CountryAbbr { get; set; }

        [JsonProperty("DeviceId")]
        public string DeviceId { get; set; }

        /// <summary>
        /// The push token.
        /// </summary>
        [JsonProperty("Handle")]
        public string Handle { get; set; }

        [JsonProperty("Imei")]
        public string Imei { get; set; }

        [JsonProperty("OsVersion")]
        public string OsVersion { get; set; }

        [JsonProperty("Spec")]
        public string Spec { get; set; }

        [JsonProperty("TypeId")]
        public int TypeId { get; set; }
    }
}
