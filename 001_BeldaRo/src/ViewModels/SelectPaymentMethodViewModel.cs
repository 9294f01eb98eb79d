/*
 * Backs a screen where the sender picks how to pay for a wire transfer: either one of their saved
 * payment methods or a new method type to add. GetPayments reads the current transaction row from
 * the local database using the stored preparation id. It then asks the senders API for new and
 * saved methods and fills AvailablePayments and MyPaymentOptions with icons, flags and fee text.
 * Choosing a saved method writes it into SqlData, saves that row, patches the server preparation,
 * and then navigates according to FromValidateInfo and Level. Choosing a new method type stores
 * its id in GlobalValues and opens the matching entry page.
 */
using Acr.UserDialogs;
using BeldaRo.Data;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.Senders.NewPaymentMethodsOutput;
using BeldaRo.Data.Senders.PaymentOption;
using BeldaRo.Data.SQLite;
using BeldaRo.Data.Wire.PaymentMethodInput;
using BeldaRo.Helpers;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using XF.Material.Forms.UI.Dialogs;
using Xamarin.Forms.Shapes;
using Newtonsoft.Json.Linq;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// FromValidateInfo and Level are only read here, never assigned. The close, select and add
    /// handlers use them to decide which page comes next.
    /// </summary>
    public class SelectPaymentMethodViewModel : BaseViewModel
    {  
        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command NextCommand { get; set; }
        public Command AddNewPaymentSelectedCommand { get; set; }
        public Command MyPaymentsCommand { get; set; }
        /// <summary>
        /// Saved methods for display. GetPayments replaces the whole collection instead of adding
        /// items one by one, so bindings see a single property change.
        /// </summary>
        ObservableCollection<PaymentOption> myPaymentOptions = new ObservableCollection<PaymentOption>();
        ObservableCollection<PaymentOption> paymentOptions = new ObservableCollection<PaymentOption>();
        /// <summary>
        /// Stays null until GetPayments receives at least one new-method option from the server.
        /// </summary>
        ObservableCollection<NewPaymentMethodOption> availablePayments;
        /// <summary>
        /// MyPaymentsCommandExecute reads this only on the validation path. A value of 2 opens the
        /// summary page, 1 opens the wire validation page, and null or any other value pops back
        /// one level.
        /// </summary>
        private int? level;

        public int? Level { get => level; set => SetProperty(ref level, value); }
        private bool fromValidateInfo;

        public bool FromValidateInfo { get => fromValidateInfo; set => SetProperty(ref fromValidateInfo, value); }
        public ObservableCollection<PaymentOption> MyPaymentOptions { get => myPaymentOptions; set => SetProperty(ref myPaymentOptions, value); }
        public ObservableCollection<PaymentOption> PaymentOptions { get => paymentOptions; set => SetProperty(ref paymentOptions, value); }
        public ObservableCollection<NewPaymentMethodOption> AvailablePayments { get => availablePayments; set => SetProperty(ref availablePayments, value); }

        /// <summary>
        /// Starts as a blank row so handlers can write to it before any load. GetPayments replaces
        /// it with the row matching the stored preparation id, or with whatever the lookup returns
        /// when no row matches.
        /// </summary>
        private TransactionFlow sqlData = new TransactionFlow();

        public TransactionFlow SqlData { get => sqlData; set => SetProperty(ref sqlData, value); }

        public SelectPaymentMethodViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            // A null command parameter makes the handler do nothing.
            AddNewPaymentSelectedCommand = new Command<long?>((UserPaymentMethodInfoId) => AddNewPaymentSelectedCommandExecute(UserPaymentMethodInfoId));
            MyPaymentsCommand = new Command<int?>((UserPaymentMethodInfoId) => MyPaymentsCommandExecute(UserPaymentMethodInfoId));

        }
        /// <summary>
        /// Without FromValidateInfo, resets the send-money flow and pushes a fresh send page.
        /// Otherwise it pops back one route level. A loading dialog is shown first in both cases.
        /// </summary>
        public async void CloseCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            if (!FromValidateInfo)
            {
                await AppShell.resetFlowToSendMoney();
                await Shell.Current.Navigation.PushAsync(new SendMoneyPage());
            }
            else
            {
                await Shell.Current.GoToAsync("..");
            }
        }
        /// <summary>
        /// Finds the saved option with the given id in MyPaymentOptions; a null id does nothing.
        /// Any exception from the lookup, the database update or the API patch goes to crash
        /// tracking and is swallowed, which also skips the navigation at the end.
        /// </summary>
        public async void MyPaymentsCommandExecute(int? userPaymentMethodInfoId)
        {
            try
            {

                if (userPaymentMethodInfoId != null)
                {
                    var payment = MyPaymentOptions.Where(x => x.UserPaymentMethodInfoId == userPaymentMethodInfoId).FirstOrDefault();
                    if (payment != null)
                    {                                        
                        if (FromValidateInfo)
                        {
                            // Raises the shared ApplyFeesAndRates flag only on the validation
                            // path. Nothing here ever clears it.
                            AppShell.ApplyFeesAndRates = true;
                        }
                        if(AppShell.SummaryEdit && SqlData != null)
                        {
                            // Must run before SenderPaymentMethodId is overwritten on the next
                            // line. Picking the method already stored (e.g. 7 again) sets the flag
                            // to false; picking any other id sets it to true.
                            AppShell.ValidateByEditigInfo = SqlData.SenderPaymentMethodId == payment.SenderPaymentMethodId ? false : true;
                        }
                        SqlData.SenderPaymentMethodId = payment.SenderPaymentMethodId;
                        // The same key/value pairs are sent to App Center and to Firebase under
                        // one event name.
                        var dataAnalitics = new Dictionary<string, string>();
                        dataAnalitics.Add("UserPaymentMethodInfoId", payment.UserPaymentMethodInfoId.ToString());
                        dataAnalitics.Add("Description", payment.Description);
                        Analytics.TrackEvent("Payment_method_selected", dataAnalitics);
                        firebaseAnalytics.LogEvent("Payment_method_selected", dataAnalitics);
                        // Chooses the Branch category in order: bank first, then a description
                        // containing DEBIT in any case, and credit card for everything else. For
                        // example, "Visa debit" that is not a bank is tracked as a debit card.
                        if (payment.IsBank)
                        {
                            BranchService.TrackEventExtraData("Payment_method_selected", "payment_Bank Account" , payment.Description);
                        }
                        else if (payment.Description.ToUpper().Contains("DEBIT"))
                        {
                            BranchService.TrackEventExtraData("Payment_method_selected", "payment_Debit Card", payment.Description);
                        }
                        else
                        {
                            BranchService.TrackEventExtraData("Payment_method_selected", "payment_Credit Card", payment.Description);
                        }
                    }
                    // Stores the chosen option as JSON on the row and persists the row locally
                    // before the server is patched.
                    SqlData.SenderSelectedBank = JsonConvert.SerializeObject(payment);
                    await App.TransactionFlowDatabase.Update(SqlData);
                    var prepId = Preferences.Get("PreparationId", "");
                    var transactionId = Preferences.Get("TransactionId", "");
                    var token = Preferences.Get("BearerToken", "");
                    // The int id is converted to long by going through its string form. The
                    // language code is English only when the stored language is exactly en-US;
                    // otherwise it is Spanish, and en-MX is the default when nothing is stored.
                    var updationMethodID = await WireApiService.PatchPaymentMethod("YOUR_API_KEY", token, new PaymentMethodInput
                    {
                        PreparationId = prepId,
                        UserPaymentMethodInfoId = long.Parse(userPaymentMethodInfoId.ToString())
                    },
                    Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                    if (!FromValidateInfo)
                    {
                        await Navigation.PushAsync(new ValidateWireTransferPage());
                    }
                    else
                    {
                        // Shows the loading dialog again before pushing the next page or popping
                        // back.
                        UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                        if (Level !=null && Level == 2)
                        {
                            await Navigation.PushAsync(new SummaryPage());
                        }
                        else if (Level != null && Level == 1)
                        {
                            await Navigation.PushAsync(new ValidateWireTransferPage());
                        }
                        else
                        {
                            await Shell.Current.GoToAsync("..");
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }


        }

        /// <summary>
        /// Saves the chosen id in GlobalValues, then opens the entry page for that method type and
        /// passes FromValidateInfo and Level along. Id 4 opens the credit card page, 3 opens the
        /// debit card page, and any other non-null id opens the bank account page.
        /// </summary>
        public async void AddNewPaymentSelectedCommandExecute(long? userPaymentMethodInfoId)
        {
            if (userPaymentMethodInfoId != null)
            {
                GlobalValues.userPaymentMethodInfoId = userPaymentMethodInfoId;
                if (userPaymentMethodInfoId == 4)
                {
                    await Navigation.PushAsync(new CreditCardMethodPage(FromValidateInfo, Level));
                }
                else if (userPaymentMethodInfoId == 3)
                {
                    await Navigation.PushAsync(new DebitCardMethodPage(FromValidateInfo, Level));
                }
                else if (userPaymentMethodInfoId != 3 && userPaymentMethodInfoId != 4)
                {
                    await Navigation.PushAsync(new BankAccountMethodPage(FromValidateInfo, Level));
                }

            }
        }

        public async void NextCommandExecute()
        {

        }

        public async void OnAppearing()
        {

        }

        /// <summary>
        /// Any failure, including a stored preparation id that is not a GUID, is reported to crash
        /// tracking and the loading dialog is hidden. When the database lookup returns null, no API
        /// calls are made and both lists keep their previous contents.
        /// </summary>
        public async void GetPayments()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // A stored value that does not parse as a GUID throws here and goes straight to
                // the catch.
                var prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
                SqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
                if (SqlData != null)
                {
                    var op = SqlData.PreparationId;
                    // One response carries both the new-method options and the sender's saved
                    // methods; each is handled in its own branch below.
                    var payments = await SendersApiService.GetNewPaymentMethods(
                        "YOUR_API_KEY",
                        Preferences.Get("BearerToken", ""),
                        Preferences.Get("PreparationId", "").ToString(),
                        Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                    if (payments != null && payments?.NewPaymentMethodOptions?.Count > 0)
                    {
                        var availablePaymentsAux = new ObservableCollection<NewPaymentMethodOption>();

                        // Sorted by ascending fee, so the cheapest option comes first. For
                        // example, fees 3.99, 0 and 4.99 are processed as 0, 3.99, 4.99.
                        foreach (var payment in payments.NewPaymentMethodOptions.OrderBy(o => o.FeeAmount))
                        {
                            // The icon depends on the description containing "anco" or FourDigits
                            // containing "ount". IsBank and IsCreditCard test FourDigits alone,
                            // the latter case-insensitively.
                            payment.ImageUrl = payment.PaymentMethodDescription.Contains("anco") || payment.FourDigits.Contains("ount") ? "ic_bank" : "ic_credit_card";
                            payment.IsBank = payment.FourDigits.Contains("anco") || payment.FourDigits.Contains("ount") ? true : false;
                            payment.IsCreditCard = payment.FourDigits.ToUpper().Contains("BITO") || payment.FourDigits.ToUpper().Contains("CARD") || payment.FourDigits.ToUpper().Contains("ARD.") ? true : false;
                            
                            // The first option in fee order gets the best-fee label in green.
                            // Later options whose fee equals the flagged option's fee get the same
                            // label, because the sorted sequence holds the same objects. For
                            // example, fees 0, 0, 2.5 mark the first two as best and give the
                            // third the plain fee label.
                            if (payment == payments.NewPaymentMethodOptions.OrderBy(o => o.FeeAmount).First())
                            {
                                payment.IsFirstOnList = true;
                                payment.FeeLabel = string.Format(AppResources.TransferStylesAndAmount_BestFeeDetailsLabel, "USD", payment.FeeAmount);
                                payment.FeeLabelColor = (Color)Application.Current.Resources["FunGreen"];
                            }
                            else if (payments.NewPaymentMethodOptions.FirstOrDefault(f => f.IsFirstOnList).FeeAmount == payment.FeeAmount)
                            {
                                payment.IsFirstOnList = true;
                                payment.FeeLabel = string.Format(AppResources.TransferStylesAndAmount_BestFeeDetailsLabel, "USD", payment.FeeAmount);
                                payment.FeeLabelColor = (Color)Application.Current.Resources["FunGreen"];
                            }
                            else
                            {
                                payment.FeeLabel = string.Format(AppResources.TransferStylesAndAmount_FeeDetailsLabel, "USD", payment.FeeAmount);
                            }
                            availablePaymentsAux.Add(payment);
                        }
                        // The new collection replaces the bound one in a single assignment.
                        AvailablePayments = new ObservableCollection<NewPaymentMethodOption>(availablePaymentsAux.Distinct());
                    }
                    // Saved methods are only built when the server returns some. Their fee
                    // details come from AvailablePayments when it has been filled above.
                    if (payments?.SenderPaymentMethods?.Count > 0)
                    {
                        var languageRequest = Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish;
                        var token = Preferences.Get("BearerToken", "");
                        // Fetches the user's stored payment methods so they can be matched to the
                        // saved sender methods by FourDigits below.
                        var getPaymentMethods = await SendersApiService.GetPaymentMethods("YOUR_API_KEY", Preferences.Get("BearerToken", ""),
                  languageRequest);
                        var PaymentMethodsInDB = getPaymentMethods;
                        var MyPaymentOptionsAux = new ObservableCollection<PaymentOption>();
                        // Every saved method below copies its fee label, colour and delivery time
                        // from this flagged new-method option, when there is one. Saved methods show
                        // no fee of their own.
                        var firstOnList = AvailablePayments?.FirstOrDefault(f => f.IsFirstOnList);
                        foreach (NewPaymentMethodOption payment in payments?.SenderPaymentMethods)
                        {
                            var paymentOption = new PaymentOption();


                            paymentOption.Description = payment.PaymentMethodDescription;
                            // Only the first saved method in the server's order is flagged as
                            // first on the list.
                            if (payment.Equals(payments?.SenderPaymentMethods?.First()))
                            {
                                paymentOption.IsFirstOnList = true;
                            }
                            if (PaymentMethodsInDB != null && PaymentMethodsInDB.Count > 0)
                            {

                                // The first stored method with matching FourDigits supplies the
                                // id, card type code and DescriptionAux. When nothing matches,
                                // those fields keep their defaults.
                                int index = PaymentMethodsInDB.FindIndex(x => x.FourDigits == payment.FourDigits);
                                if (index != -1)
                                {
                                    paymentOption.UserPaymentMethodInfoId = PaymentMethodsInDB[index].UserPaymentMethodInfoId;
                                    paymentOption.CardTypeCode = PaymentMethodsInDB[index].CardTypeCode;
                                    paymentOption.DescriptionAux = PaymentMethodsInDB[index].Description;
                                }
                            }
                            // Bank keywords (ACH, BANK, BANCO) give ic_bank. Otherwise CARD or
                            // TARJETA together with card type code "002" gives ic_mastercard, and
                            // everything else gives ic_visa. For example, "Tarjeta" with code
                            // "001" gives ic_visa.
                            paymentOption.ImageUrl = paymentOption.DescriptionAux.ToUpper().Contains("ACH") ||
                                paymentOption.DescriptionAux.ToUpper().Contains("BANK") ||
                                paymentOption.DescriptionAux.ToUpper().Contains("BANCO") ? "ic_bank" : (paymentOption.DescriptionAux.ToUpper().Contains("CARD")
                                || paymentOption.DescriptionAux.ToUpper().Contains("TARJETA")) && paymentOption.CardTypeCode.ToLower().Equals("002") ? "ic_mastercard" : "ic_visa";

                            paymentOption.IsBank = paymentOption.DescriptionAux.ToUpper().Contains("ACH") ||
                                paymentOption.DescriptionAux.ToUpper().Contains("BANK") ||
                                paymentOption.DescriptionAux.ToUpper().Contains("BANCO") ? true : false;
                            // Tests only for CARD, so a description that contains only TARJETA
                            // leaves IsCreditCard false.
                            paymentOption.IsCreditCard = paymentOption.DescriptionAux.ToUpper().Contains("CARD") ? true : false;
                            if (firstOnList != null)
                            {
                                paymentOption.FeeLabel = firstOnList.FeeLabel;
                                paymentOption.FeeLabelColor = firstOnList.FeeLabelColor;
                                paymentOption.Delivery = firstOnList.DeliveryTime;
                            }
                            // The id is converted to int by going through its string form.
                            paymentOption.SenderPaymentMethodId = int.Parse(payment.SenderPaymentMethodId.ToString());
                            paymentOption.IsAvailable = payment.IsAvailable;
                            // Unavailable methods stay in the list but are drawn at half opacity.
                            paymentOption.opacity = payment.IsAvailable ? 1 : 0.5;
                            MyPaymentOptionsAux.Add(paymentOption);
                        }
                        MyPaymentOptions = new ObservableCollection<PaymentOption>(MyPaymentOptionsAux);
                    }
                    payments = null;
                }
                UserDialogs.Instance.HideLoading(); ;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }


        }

        public void OnDisappearing()
        {
        }

        /// <summary>
        /// Pops one level in the Shell route stack, whatever FromValidateInfo says.
        /// </summary>
        public async void BackCommandExecute()
        {
            await Shell.Current.GoToAsync("..");
        }
        /// <summary>
        /// Errors while opening the help popup are reported to crash tracking and not rethrown, so
        /// the command never faults the page.
        /// </summary>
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
    }
}
