/*
 * Holds the integer authorization identifier returned by the call.
 */
namespace BeldaRo.Data.Payment
{
    public class AuthorizationOutput
    {
        public int paymentAuthorizationId { get; set; }
    }
}
