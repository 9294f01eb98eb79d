/*
 * Shows the signed-in user's saved payment methods, lets the user delete one, and offers help and
 * back navigation. GetPaymentsMethods fetches the list from the senders API, using the bearer
 * token and language stored in preferences, and gives each entry an icon name. It then publishes
 * the list through Payments and sets the ExistsPayments flag. DeleteCommandExecute calls the
 * delete endpoint and, only when that returns true, calls GetPaymentsMethods again so the list
 * matches the server. Both methods show a loading dialog and send exceptions to crash tracking
 * instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.Senders.PaymentOption;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using Analytics = Microsoft.AppCenter.Analytics.Analytics;
using Crashes = Microsoft.AppCenter.Crashes.Crashes;
using AppResources = BeldaRo.Localization.AppResources;
using CancellationTokenSource = System.Threading.CancellationTokenSource;
using BeldaRo.Views.PopUps;
using BeldaRo.Data;
using BeldaRo.Helpers;

namespace BeldaRo.ViewModels
{
    public class ManagePaymentOptionsViewModel : BaseViewModel
    {
        /// <summary>
        /// Passed as the first argument of every API call in this class.
        /// </summary>
        private const string AppToken = "YOUR_APP_TOKEN";
        private bool viewFonts;
        /// <summary>
        /// True only when the last fetch returned at least one option; a null, empty or failed
        /// fetch sets it false.
        /// </summary>
        private bool existsPayments;
        private ObservableCollection<PaymentOption> payments;
        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command DeleteCommand { get; set; }

        public ManagePaymentOptionsViewModel()
        {
            HelpCommand = new Command(() => { HelpCommandExecute(); });
            BackCommand = new Command(() => { BackCommandExecute(); });
            // Typed as int? so the binding may pass no id; a null id skips the API call and only
            // shows and hides the loading dialog.
            DeleteCommand = new Command<int?>((int? UserPaymentMethodInfoId) => { DeleteCommandExecute(UserPaymentMethodInfoId); });
        }

        public bool ViewFonts
        {
            get => viewFonts;
            set => SetProperty(ref viewFonts, value);
        }

        public bool ExistsPayments
        {
            get => existsPayments;
            set => SetProperty(ref existsPayments, value);
        }
        public ObservableCollection<PaymentOption> Payments
        {
            get => payments;
            set => SetProperty(ref payments, value);
        }

        public async void BackCommandExecute()
        {
            await Shell.Current.GoToAsync("..");
        }
        public void HelpCommandExecute()
        {
            try
            {
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void DeleteCommandExecute(int? userPaymentMethodInfoId)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                if (userPaymentMethodInfoId.HasValue)
                {
                    // Language rule: a stored "en-US" maps to English, and any other value,
                    // including the default "en-MX", maps to Spanish. The bearer token is an empty
                    // string if none was saved.
                    var deletionResult = await SendersApiService.DeletePaymentMethod(AppToken, Preferences.Get("BearerToken", ""), userPaymentMethodInfoId.Value, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                    if (deletionResult)
                    {
                        GetPaymentsMethods();
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public void OnAppearing()
        {
        }

        public async void GetPaymentsMethods()
        {
            // IsBusy stays true for the whole fetch and is cleared in the finally block, whatever
            // the outcome.
            IsBusy = true;
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                List<PaymentOption> paymentOptions = await SendersApiService.GetPaymentMethods(AppToken, Preferences.Get("BearerToken", ""), Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                if (paymentOptions != null && paymentOptions.Count > 0)
                {
                    foreach (var item in paymentOptions)
                    {
                        // The icon comes from a case-insensitive match on Description, with the
                        // bank words checked first. For example, "Banco Nacional" gives ic_bank. A
                        // "Tarjeta" entry with CardTypeCode "002" gives ic_mastercard. Every other
                        // entry gives ic_visa, including a card with another code.
                        item.ImageUrl = item.Description.ToUpper().Contains("ACH") || item.Description.ToUpper().Contains("BANK") || item.Description.ToUpper().Contains("BANCO") ? "ic_bank" :
                                    ((item.Description.ToUpper().Contains("CARD") || item.Description.ToUpper().Contains("TARJETA")) && item.CardTypeCode.ToLower().Equals("002") ? "ic_mastercard" : "ic_visa");
                    }
                    // A new collection replaces the old one, so the setter raises a change
                    // notification. An empty or failed result leaves the previous Payments in
                    // place and only changes ExistsPayments.
                    Payments = new ObservableCollection<PaymentOption>(paymentOptions);
                    ExistsPayments = true;
                }
                else
                {
                    ExistsPayments = false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                ExistsPayments = false;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                IsBusy = false;
            }
        }
    }
}
