namespace BeldaRo.ViewModels
{
    /// <summary>
    /// Send-money choices kept in AppShell.DataInProcess while the user moves between pages:
    /// origin state, destination country and currency, amounts, delivery method and style.
    /// </summary>
    public class StylesAndAmountPageModel
    {
        public string currentStateCode { get; set; }
        public string destCountryAbbr { get; set; }
        public string destCurrencyCode { get; set; }
        public double oriAmount { get; set; }
        public double destAmount { get; set; }
        public long tranTypeId { get; set; }
        public string deliveryMethod { get; set; }
        public long styleId { get; set; }
    }
}
