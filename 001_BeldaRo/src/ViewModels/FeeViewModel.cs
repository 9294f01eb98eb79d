/*
 * Plain data holder for a fee quote: the rate, the amounts, a disclaimer and the payment methods
 * offered. Its auto-properties raise no change notifications, so a bound view sees only the values
 * present when it reads them.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using BeldaRo.Utils;
using BeldaRo.Localization;
using BeldaRo.Helpers;
using BeldaRo.Views;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using Xamarin.CommunityToolkit.Extensions;
using BeldaRo.Data.SQLite;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    public class FeeViewModel : BaseViewModel
    {
        public double Rate { get; set; }
        public double? DollarEquals { get; set; }
        public double? OrigAmount { get; set; }
        public double? DestAmount { get; set; }
        public double? FeeAmount { get; set; }
        public double? TotalAmount { get; set; }
        public object FxDisclaimer { get; set; }
        /// <summary>
        /// Null until assigned; nothing in this class creates the collection.
        /// </summary>
        public ObservableCollection<PaymentMethodViewModel> PaymentMethods { get; set; }
    }
}
