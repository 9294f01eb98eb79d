/*
 * Holds the id of the saved method as a long.
 */
namespace BeldaRo.Models
{
    public class SaveMethodOutput
    {
        public long UserPaymentMethodInfoId { get; set; }
    }
}
