// Item of GET /senders/api/profile/paymentmethods; also kept in TransactionFlow.SenderSelectedBank.
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BeldaRo.Data.Senders.PaymentOption
{
    public class PaymentOption
    {
        [JsonProperty("userPaymentMethodInfoId")]
        public int? UserPaymentMethodInfoId { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// "002" is a Mastercard.
        /// </summary>
        [JsonProperty("cardTypeCode")]
        public string CardTypeCode { get; set; }

        [JsonProperty("fourDigits")]
        public string FourDigits { get; set; }

        [JsonProperty("isAvailable")]
        public bool IsAvailable { get; set; }

        /// <summary>
        /// The members below are filled by the payment method screens; they keep JSON names so
        /// the stored copy round-trips.
        /// </summary>
        [JsonProperty("senderPaymentMethodId")]
        public int SenderPaymentMethodId { get; set; }

        [JsonProperty("descriptionAux")]
        public string DescriptionAux { get; set; }

        [JsonProperty("imageUrl")]
        public string ImageUrl { get; set; }

        [JsonProperty("feeLabel")]
        public string FeeLabel { get; set; }

        [JsonIgnore]
        public Color FeeLabelColor { get; set; }

        [JsonProperty("delivery")]
        public string Delivery { get; set; }

        [JsonProperty("isBank")]
        public bool IsBank { get; set; }

        [JsonProperty("isCreditCard")]
        public bool IsCreditCard { get; set; }

        [JsonProperty("isFirstOnList")]
        public bool IsFirstOnList { get; set; }

        [JsonProperty("opacity")]
        public double opacity { get; set; }
    }
}
