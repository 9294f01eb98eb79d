/*
 * Holds the display data for one payment-method option: its name, order, fee text, bank or card
 * image and an availability color. It has no logic, and its auto-properties raise no change
 * notifications, so values should be set before binding.
 */
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    public class PaymentMethodViewModel : BaseViewModel
    {
        public double? StyleId { get; set; }
        public double? SenderPaymentMethodId { get; set; }
        public string SenderPaymentMethodName { get; set; }
        public bool IsAvailable { get; set; }
        public string AvailableLabel { get; set; }
        public double? SenderPaymentMethodOrder { get; set; }
        public string FeeAmount { get; set; }
        public string FeeAmountLabel { get; set; }
        public string BankImg { get; set; }
        public string CardImg { get; set; }
        public bool ShowBankImg { get; set; }
        public bool ShowCardImg { get; set; }
        public Color ColorAvailable { get; set; }
    }
}
