// Stand-in for the missing payment-method save response (result of Senders.SavePaymentMethod).
namespace BeldaRo.Models
{
    public class SaveMethodOutput
    {
        public long UserPaymentMethodInfoId { get; set; }
    }
}
