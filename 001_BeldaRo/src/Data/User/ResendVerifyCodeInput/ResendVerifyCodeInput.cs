// Body of POST /user/api/verificationcode/send and /resend.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.ResendVerifyCodeInput
{
    public class ResendVerifyCodeInput
    {
        /// <summary>
        /// Leaves TransactionId null. The properties are get-only, so only the constructors can set
        /// them. Newtonsoft still writes get-only properties, so a null TransactionId is sent as
        /// null under default settings.
        /// </summary>
        public ResendVerifyCodeInput(string deliveryMethod, string deviceId)
        {
            DeliveryMethod = deliveryMethod;
            DeviceId = deviceId;
        }

        /// <summary>
        /// Runs the two-argument constructor first, then sets TransactionId.
        /// </summary>
        public ResendVerifyCodeInput(string transactionId, string deliveryMethod, string deviceId) : this(deliveryMethod, deviceId)
        {
            TransactionId = transactionId;
        }

        [JsonProperty("TransactionId")]
        public string TransactionId { get; }

        /// <summary>
        /// "EMAIL" or "SMS".
        /// </summary>
        [JsonProperty("DeliveryMethod")]
        public string DeliveryMethod { get; }

        [JsonProperty("DeviceId")]
        public string DeviceId { get; }
    }
}
