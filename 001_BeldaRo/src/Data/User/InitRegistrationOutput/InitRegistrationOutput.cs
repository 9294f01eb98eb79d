// Response of POST /user/api/registration/init.
using System;
using Newtonsoft.Json;

namespace BeldaRo.Data.User.InitRegistrationOutput
{
    public class InitRegistrationOutput
    {
        /// <summary>
        /// Guid.Empty means no registration was started.
        /// </summary>
        [JsonProperty("transactionId")]
        public Guid TransactionId { get; set; }

        [JsonProperty("sendCodeTo")]
        public string SendCodeTo { get; set; }
    }
}
