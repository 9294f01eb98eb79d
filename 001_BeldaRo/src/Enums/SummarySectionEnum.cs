/*
 * Summary sections numbered 1 to 6; zero matches no member, so defaults need checking.
 */
namespace BeldaRo.Enums
{
    public enum SummarySectionEnum
    {
        WireAmounts = 1,
        Beneficiary = 2,
        BeneficiaryAdditionalInfo = 3,
        BeneficiaryIDInfo = 4,
        PayerInfo = 5,
        PaymentMethodInfo = 6
    }

}
