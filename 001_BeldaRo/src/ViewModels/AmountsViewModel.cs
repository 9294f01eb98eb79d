/*
 * Holds the amount-entry state for a transfer record that is stored in the local TransactionFlow
 * table, and keeps the origin and destination amounts in step with the pricing service. The
 * constructor starts onAppearing, which loads the record matching the saved PreparationId into
 * SqlData. GetFees_Rates reads that record to request fees and rates, then writes the returned
 * amounts into both SqlData and the bound properties. ApplyFiltersCommand saves SqlData and posts
 * DismissPopup. Each time OriginAmount is set, it is checked against AvailableAmount to drive the
 * button and the border color.
 */
using System;
using Acr.UserDialogs;
using BeldaRo.Data.Pricing.FeeRatesOutput;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.SQLite;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    public class AmountsViewModel : BaseViewModel
    {
        private double? originAmount;
        private double? destinationAmount;
        private string destinyFlag;
        private string destCurrency;
        private double availableAmount;
        private string destAmountAvailable;
        private TransactionFlow sqlData;
        /// <summary>
        /// Starts as the CharcoalGray80 resource and switches to Monza while OriginAmount exceeds
        /// AvailableAmount; the cast needs a Color stored under that key.
        /// </summary>
        private Color amountEntryBorderColor = (Color)Application.Current?.Resources["CharcoalGray80"];
        private bool isBtnEnable = true;
        public Command ApplyFiltersCommand { get; set; }
        public Command DeleteCommand { get; set; }
        public double? OriginAmount
        {
            get => originAmount;
            set
            {
                SetProperty(ref originAmount, value);

                // This is a lifted comparison on double?, so a null amount compares false and
                // clearing the entry re-enables the button. Example: with AvailableAmount 500,
                // setting 600 disables the button and paints the border Monza, while 400 or null
                // restores both. The value is stored first, so an amount over the limit still
                // reaches the binding.
                if (value > AvailableAmount)
                {
                    IsBtnEnable = false;
                    AmountEntryBorderColor = (Color)Application.Current?.Resources["Monza"];
                }
                else
                {
                    IsBtnEnable = true;
                    AmountEntryBorderColor = (Color)Application.Current?.Resources["CharcoalGray80"];
                }
            }
        }
        public double? DestinationAmount
        {
            get => destinationAmount;
            set
            {
                SetProperty(ref destinationAmount, value);
            }
        }
        public string DestinyFlag
        {
            get => destinyFlag;
            set
            {
                SetProperty(ref destinyFlag, value);
            }
        }
        public string DestCurrency
        {
            get => destCurrency;
            set
            {
                SetProperty(ref destCurrency, value);
            }
        }
        /// <summary>
        /// Changing the limit alone does not re-run the check; it is applied only when OriginAmount
        /// is next assigned.
        /// </summary>
        public double AvailableAmount
        {
            get => availableAmount;
            set
            {
                SetProperty(ref availableAmount, value);
            }
        }
        public string DestAmountAvailable
        {
            get => destAmountAvailable;
            set
            {
                SetProperty(ref destAmountAvailable, value);
            }
        }
        public TransactionFlow SqlData
        {
            get => sqlData;
            set
            {
                SetProperty(ref sqlData, value);
            }
        }
        public Color AmountEntryBorderColor {
            get => amountEntryBorderColor;
            set => SetProperty(ref amountEntryBorderColor, value);
        }
        public bool IsBtnEnable {
            get => isBtnEnable;
            set => SetProperty(ref isBtnEnable, value);
        }

        public AmountsViewModel ()
	    {
            // onAppearing is async void, so the constructor returns before SqlData is filled;
            // anything that reads SqlData right after construction can find it null.
            onAppearing();

            ApplyFiltersCommand = new Command(() => ApplyFiltersCommandExecute());
            DeleteCommand = new Command(() => DeleteCommandExecute());
        }
        internal async void onAppearing()
        {
            // The stored preference string must parse as a Guid for the lookup to run.
            Guid prepId = Guid.Parse(Preferences.Get("PreparationId", ""));
            var result = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);

            SqlData = result;
        }
        internal void DeleteCommandExecute()
        {
        }
        /// <summary>
        /// Saves the record as it stands, including amounts written by GetFees_Rates, before
        /// announcing DismissPopup. MessagingCenter delivers the message to subscribers registered
        /// for AmountsViewModel senders.
        /// </summary>
        internal async void ApplyFiltersCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(Localization.AppResources.Loading_Label);

            await App.TransactionFlowDatabase.Update(SqlData);
            MessagingCenter.Send(this, "DismissPopup");
        }
        /// <summary>
        /// Pass OriAmount to price from the sending side or DestAmount to price from the receiving
        /// side; the branch chosen decides which amount argument is filled and which is sent as
        /// null. Nothing is requested unless SqlData has its delivery type, destination country,
        /// currency and state set.
        /// </summary>
        public async void GetFees_Rates(double? OriAmount = null, double? DestAmount = null)
        {
            UserDialogs.Instance.ShowLoading(Localization.AppResources.Loading_Label);
            try
            {
                // If any of these four is empty, no request is made, and the finally block still
                // hides the loading dialog.
                if (!string.IsNullOrEmpty(SqlData.DeliveryType) &&
                    !string.IsNullOrEmpty(SqlData.DestCountry) &&
                    !string.IsNullOrEmpty(SqlData.DestCurrency) &&
                    !string.IsNullOrEmpty(SqlData.DestState))
                {
                    if (!string.IsNullOrEmpty(SqlData.PreparationId.ToString()))
                    {
                        // Only the exact value en-US selects English; the default en-MX and any
                        // other value select Spanish.
                        int languageId = Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish;
                        // The city argument comes from the tempActualState preference and is empty
                        // when that preference is unset.
                        string city = Preferences.Get("tempActualState", "");

                        FeeRatesOutput FeeRates_Output = null;
                        // This is the origin-side quote. It needs the OriAmount argument to be
                        // non-null, the current OriginAmount property to be above zero, and no
                        // DestAmount argument.
                        if (OriAmount != null && OriginAmount > 0 && DestAmount == null)
                        {
                            // In all three calls, a SenderPaymentMethodId of 0 is sent as null and
                            // an empty AgPayerCode is sent as null.
                            FeeRates_Output = await PricingApiService
                                .GetFeeRates(SqlData.PreparationId.ToString(),
                                        SqlData.DestCountryAbbr?.Trim(),
                                        SqlData.DestCurrency,
                                        "USA",
                                        city,
                                        SqlData.StyleId.ToString(),
                                        SqlData.TranTypeId.ToString(),
                                        SqlData.DeliveryType,
                                        "USD",
                                        "17",
                                        "YOUR_API_KEY",
                                        OriAmount.ToString(),
                                        null,
                                        SqlData.SenderPaymentMethodId == 0 ? (int?)null : SqlData.SenderPaymentMethodId,
                                        string.IsNullOrEmpty(SqlData.AgPayerCode) ? null : SqlData.AgPayerCode,
                                        languageId);
                        }
                        else if (DestAmount != null && DestAmount > 0 && OriAmount == null)
                        {
                            // This is the destination-side quote. It runs when DestAmount is
                            // positive and OriAmount is absent, so the origin argument is null.
                            FeeRates_Output = await PricingApiService
                                .GetFeeRates(SqlData.PreparationId.ToString(),
                                        SqlData.DestCountryAbbr?.Trim(),
                                        SqlData.DestCurrency,
                                        "USA",
                                        city,
                                        SqlData.StyleId.ToString(),
                                        SqlData.TranTypeId.ToString(),
                                        SqlData.DeliveryType,
                                        "USD",
                                        "17",
                                        "YOUR_API_KEY",
                                        null,
                                        DestAmount.ToString(),
                                        SqlData.SenderPaymentMethodId == 0 ? (int?)null : SqlData.SenderPaymentMethodId,
                                        string.IsNullOrEmpty(SqlData.AgPayerCode) ? null : SqlData.AgPayerCode,
                                        languageId);
                        }
                        else
                        {

                            // This is the fallback when neither single-amount case matches. It
                            // prices from the origin side, using OriAmount when that is above zero
                            // and the literal 1 otherwise. Example: GetFees_Rates(100, 50) has
                            // both arguments, so it lands here and sends 100; GetFees_Rates()
                            // sends 1, because null > 0 is false.
                            FeeRates_Output = await PricingApiService
                                .GetFeeRates(SqlData.PreparationId.ToString(),
                                        SqlData.DestCountryAbbr?.Trim(),
                                        SqlData.DestCurrency,
                                        "USA",
                                        city,
                                        SqlData.StyleId.ToString(),
                                        SqlData.TranTypeId.ToString(),
                                        SqlData.DeliveryType,
                                        "USD",
                                        "17",
                                        "YOUR_API_KEY",
                                        OriAmount > 0 ? OriAmount.ToString() : "1",
                                        null,
                                        SqlData.SenderPaymentMethodId == 0 ? (int?)null : SqlData.SenderPaymentMethodId,
                                        string.IsNullOrEmpty(SqlData.AgPayerCode) ? null : SqlData.AgPayerCode,
                                        languageId);
                        }

                        if (FeeRates_Output != null)
                        {
                            // The quoted amounts go into the stored record first and then into the
                            // bound properties; assigning OriginAmount re-runs the AvailableAmount
                            // check. If either amount comes back null, .Value throws and the catch
                            // records it, keeping whatever was written before the throw.
                            SqlData.OriAmount = FeeRates_Output.OrigAmount.Value;

                            SqlData.DestAmount = FeeRates_Output.DestAmount.Value;

                            OriginAmount = FeeRates_Output.OrigAmount;
                            DestinationAmount = FeeRates_Output.DestAmount;

                            // TotalAmount is optional in the response; when it is absent, the
                            // record keeps its previous total.
                            if (FeeRates_Output.TotalAmount != null)
                            {
                                SqlData.TotalAmount = (double)FeeRates_Output.TotalAmount;

                            }
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure, including a SqlData that is still null because the load has not
                // finished, is reported to App Center and swallowed, so callers get no signal.
                Crashes.TrackError(ex);
            }
            finally
            {
                // This runs on every path, so the dialog shown at the start of the method is
                // always dismissed.
                UserDialogs.Instance.HideLoading();
            }
        }

    }
}
