/*
 * Plain data holder for one best-rate option: origin and destination country, currency and logo
 * URL, the FX rate, a payer code id, and a command to run when the option is chosen.
 */
using System.Windows.Input;

namespace BeldaRo.ViewModels
{
    public class BestRateViewModel:BaseViewModel
    {
        public string OriCountryAbbr { get; set; }
        public string OriCurrency { get; set; }
        public string OriCurrencyLogoUrl { get; set; }
        public string DestCountryAbbr { get; set; }
        public string DestCurrency { get; set; }
        public string DestCurrencyLogoUrl { get; set; }
        public double FxRate { get; set; }
        public long PayerCodeId { get; set; }
        public ICommand SelectedCommand { get; set; }
    }
}
