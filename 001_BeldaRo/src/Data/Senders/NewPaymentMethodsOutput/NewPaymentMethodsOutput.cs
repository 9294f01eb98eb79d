// Response of GET /senders/api/paymentmethod: methods the sender can add and those already saved.
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BeldaRo.Data.Senders.NewPaymentMethodsOutput
{
    public class NewPaymentMethodsOutput
    {
        [JsonProperty("newPaymentMethodOptions")]
        public List<NewPaymentMethodOption> NewPaymentMethodOptions { get; set; }

        [JsonProperty("senderPaymentMethods")]
        public List<NewPaymentMethodOption> SenderPaymentMethods { get; set; }
    }

    public class NewPaymentMethodOption
    {
        [JsonProperty("paymentMethodDescription")]
        public string PaymentMethodDescription { get; set; }

        [JsonProperty("fourDigits")]
        public string FourDigits { get; set; }

        [JsonProperty("feeAmount")]
        public double FeeAmount { get; set; }

        [JsonProperty("deliveryTime")]
        public string DeliveryTime { get; set; }

        /// <summary>
        /// 3 is a debit card, 4 a credit card, others a bank account.
        /// </summary>
        [JsonProperty("senderPaymentMethodId")]
        public long SenderPaymentMethodId { get; set; }

        [JsonProperty("isAvailable")]
        public bool IsAvailable { get; set; }

        /// <summary>
        /// Display state set by the payment method screen.
        /// </summary>
        [JsonIgnore]
        public string ImageUrl { get; set; }

        [JsonIgnore]
        public string FeeLabel { get; set; }

        [JsonIgnore]
        public Color FeeLabelColor { get; set; }

        [JsonIgnore]
        public bool IsBank { get; set; }

        [JsonIgnore]
        public bool IsCreditCard { get; set; }

        [JsonIgnore]
        public bool IsFirstOnList { get; set; }
    }
}
