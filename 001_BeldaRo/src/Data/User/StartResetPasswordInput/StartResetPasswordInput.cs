// Body of POST /user/api/password/forgot.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.StartResetPasswordInput
{
    /// <summary>
    /// Three strings pinned to their JSON keys. None is checked here, so a null Email or
    /// DeliveryMethod is sent as null.
    /// </summary>
    public class StartResetPasswordInput
    {
        [JsonProperty("Email")]
        public string Email { get; set; }

        [JsonProperty("DeviceId")]
        public string DeviceId { get; set; }

        [JsonProperty("DeliveryMethod")]
        public string DeliveryMethod { get; set; }
    }
}
