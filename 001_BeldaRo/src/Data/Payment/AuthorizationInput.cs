/*
 * Request fields for a payment authorization: reference code, nullable payment method info id,
 * amount, process id, status and approval code.
 */
namespace BeldaRo.Data.Payment
{
    public class AuthorizationInput
    {
        public string referenceCode { get; set; }
        public int? userPaymentMethodInfoId { get; set; }
        public double amount { get; set; }
        public string processPaymentId { get; set; }
        public string status { get; set; }
        public string approvalCode { get; set; }
    }
}
