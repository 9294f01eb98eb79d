namespace BeldaRo
{
    /// <summary>
    /// Values match TranTypeId: 1 is cash pickup or home delivery.
    /// </summary>
    public enum PaymentWayEnum
    {
        CashPickup = 1,
    }
}
