/*
 * Drives the debit-card step of a money transfer: the card goes to the CyberSource payment API,
 * and an authorized card is saved as the sender's payment method, written to the local
 * TransactionFlow row and patched onto the wire preparation before navigating onward. Card numbers
 * starting with "5" take a MasterCard path that charges 1.00 and calls
 * CyberSourceProcess.DoReversal in the finally block. OnAppearing must run first: it loads the
 * TransactionFlow row for the stored PreparationId that Next later updates, then fires LoadCommand
 * to fetch US states. Bearer token, language and preparation id are all read from Preferences, and
 * FromValidateInfo with Level decides where Close and a successful Next lead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using BeldaRo.Data.ConfigurationStatesOutput;
using BeldaRo.Data;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.SQLite;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Services;
using BeldaRo.Utils;
using Refit;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using System.Collections.ObjectModel;
using BeldaRo.Views;
using Xamarin.Essentials;
using Plugin.DeviceInfo;
using System.Security.Policy;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;

namespace BeldaRo.ViewModels
{
    public class DebitCardMethodViewModel : BaseViewModel
    {
        /// <summary>
        /// Passed as the key argument to every service call in this class.
        /// </summary>
        private const string ApiKey = "YOUR_API_KEY";

        public Command NextCommand { get; set; }
        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command LoadCommand { get; set; }
        public Command CloseCommand { get; set; }

        TransactionFlow sqlData = new TransactionFlow();
        public TransactionFlow SqlData { get { return sqlData; } set { SetProperty(ref sqlData, value); } }

        string cardName = string.Empty;
        public string CardName { get { return cardName; } set { SetProperty(ref cardName, value); } }

        /// <summary>
        /// Only the values 1 and 2 change where a successful Next leads when FromValidateInfo is
        /// set; any other value, including null, pops back one page.
        /// </summary>
        private int? level;
        public int? Level { get { return level; } set { SetProperty(ref level, value); } }

        /// <summary>
        /// True when the screen was opened from the validation step; it changes the Close target,
        /// the post-save fee flag and the Next routing.
        /// </summary>
        private bool fromValidateInfo;
        public bool FromValidateInfo { get => fromValidateInfo; set => SetProperty(ref fromValidateInfo, value); }


        ObservableCollection<StatesOutput> states = new ObservableCollection<StatesOutput>();
        public ObservableCollection<StatesOutput> States { get => states; set => SetProperty(ref states, value); }

        StatesOutput selectedState;
        public StatesOutput SelectedState { get => selectedState; set => SetProperty(ref selectedState, value); }

        public DebitCardMethodViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            // Typed command, so the view must bind a PaymentsInput as the command parameter.
            NextCommand = new Command<PaymentsInput>(NextCommandExecute);
            LoadCommand = new Command(Load);
        }

        /// <summary>
        /// Outside the validation flow, this resets the send-money flow and pushes a fresh
        /// SendMoneyPage; otherwise it only pops one level.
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


        public async void NextCommandExecute(PaymentsInput input)
        {
            bool withError = false;
            bool doReversal = false;
            bool isMasterCard = false;
            Data.Payment.AuthorizationInput forProcessPayment = new Data.Payment.AuthorizationInput();
            Data.Payment.AuthorizationInput forReversePayment = new Data.Payment.AuthorizationInput();


            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                ApiCyberSource apiCyberSource = new ApiCyberSource();


                // A leading "5" overwrites the request amount with "1.00" and prepares two records
                // with the same reference code, amount 1 for the charge and -1 for the reversal; a
                // null card number throws here and ends in the generic catch.
                if (input.PaymentInformation.Card.Number.StartsWith("5"))
                {
                    isMasterCard = true;
                    doReversal = true;
                    input.OrderInformation.AmountDetails.TotalAmount = "1.00";

                    forProcessPayment.referenceCode = input?.ClientReferenceInformation?.Code;
                    forProcessPayment.amount = 1;

                    forReversePayment.referenceCode = input?.ClientReferenceInformation?.Code;
                    forReversePayment.amount = -1;
                }

                // A null result or a blank Id is treated as a decline in the else branch below.
                var result = await apiCyberSource.Payments(input);

                if (result != null && !String.IsNullOrWhiteSpace(result.Id))
                {
                    forReversePayment.processPaymentId = result.Id;
                    forProcessPayment.processPaymentId = result.Id;
                    forProcessPayment.approvalCode = result.ProcessorInformation?.ApprovalCode;
                    forProcessPayment.status = result.Status;

                    // An ApiException here sets withError and shows the server errors, but
                    // execution still continues to the status check below.
                    try
                    {                        
                        if (isMasterCard)
                            await PaymentsApiService.PaymentReverseAuthorization(ApiKey, Preferences.Get("BearerToken", ""), forProcessPayment, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                    }
                    catch (ApiException apiEx)
                    {
                        withError = true;
                        Crashes.TrackError(apiEx);
                        UserDialogs.Instance.HideLoading();
                        await Utils.HandleError.GetErrors(Navigation, apiEx.Content);
                    }
                    // Any status other than "AUTHORIZED" shows the declined alert and sets
                    // withError, so the finally block does not navigate forward.
                    if (result.Status == "AUTHORIZED")
                    {
                        SaveMethodInput bankSaveMethod = new SaveMethodInput();

                        string PreparationId = Preferences.Get("PreparationId", "");
                        bankSaveMethod.PreparationId = PreparationId;
                        bankSaveMethod.StateFrom = input?.OrderInformation?.BillTo?.State;
                        bankSaveMethod.SenderPaymentMethodId = input.senderPaymentMethodId;
                        bankSaveMethod.GatewayId = 1;
                        bankSaveMethod.GatewayToken = result.TokenInformation?.Customer?.Id;

                        // The profile only supplies NameOnTheCard; with a null profile the
                        // concatenation yields a single space.
                        var profileName = await SendersApiService.GetProfile(ApiKey, Preferences.Get("BearerToken", ""), CrossDeviceInfo.Current.Id, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                        bankSaveMethod.NameOnTheCard = profileName?.FirstName + " " + profileName?.Last1;

                        bankSaveMethod.CardTypeCode = input?.CardTypeCode;

                        // For a 16-digit number the position is 12, so Substring(12, 4) takes the
                        // last four digits; a number shorter than four digits gives a negative
                        // position, and the throw lands in the generic catch.
                        int position = input.PaymentInformation.Card.Number.Length - 4;
                        bankSaveMethod.LastFourOfCard = input.PaymentInformation.Card.Number.Substring(position, 4);

                        bankSaveMethod.CardNumCopyPaste = true;
                        bankSaveMethod.BankAccountVerifiedOk = false;
                        bankSaveMethod.StatementAddress = input?.OrderInformation?.BillTo?.Address1;
                        bankSaveMethod.StatementCountry = input?.OrderInformation?.BillTo?.Country;
                        bankSaveMethod.StatementState = input?.OrderInformation?.BillTo?.State;
                        bankSaveMethod.StatementCity = input?.OrderInformation?.BillTo?.Locality;
                        bankSaveMethod.StatementZipCode = input?.OrderInformation?.BillTo?.PostalCode;

                        var token = Preferences.Get("BearerToken", "");
                        var resultB = await SendersApiService.SavePaymentMethod(bankSaveMethod, ApiKey, token, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                        if (resultB != null)
                        {
                            // The saved method id is copied into the reversal record, so
                            // DoReversal sees how far the flow got.
                            forReversePayment.userPaymentMethodInfoId = int.Parse(resultB.UserPaymentMethodInfoId.ToString());

                            if (FromValidateInfo)
                            {
                                // Set only in the validation flow, where the next page has to
                                // recompute fees and rates.
                                AppShell.ApplyFeesAndRates = true;
                            }
                            SqlData.SenderPaymentMethodId = int.Parse(GlobalValues.userPaymentMethodInfoId.ToString());
                            // The selected option is stored as JSON: the description is
                            // DebitCardDescription formatted with the last four digits, with
                            // IsBank true and the new method id.
                            SqlData.SenderSelectedBank = Newtonsoft.Json.JsonConvert.SerializeObject(new Data.Senders.PaymentOption.PaymentOption() { Description = string.Format(AppResources.DebitCardDescription, bankSaveMethod.LastFourOfCard.ToString()), UserPaymentMethodInfoId = int.Parse(resultB.UserPaymentMethodInfoId.ToString()), IsBank = true });

                            //Analitycs Payment Method
                            Dictionary<string, string> data = new Dictionary<string, string>
                            {
                                { "UserPaymentMethodInfoId", resultB.UserPaymentMethodInfoId.ToString() },
                                { "DebitCardDescription", string.Format(AppResources.DebitCardDescription, bankSaveMethod.LastFourOfCard.ToString()) }
                            };
                            // The same event name and payload go to App Center, Firebase and
                            // Branch.
                            Analytics.TrackEvent("Payment_method_selected", data);
                            firebaseAnalytics.LogEvent("Payment_method_selected", data);
                            BranchService.TrackEvent("Payment_method_selected", (resultB.UserPaymentMethodInfoId.ToString(), string.Format(AppResources.DebitCardDescription, bankSaveMethod.LastFourOfCard.ToString())));

                            // Persists the row loaded in OnAppearing; if that never ran, the
                            // default TransactionFlow created with the field is written instead.
                            await App.TransactionFlowDatabase.Update(SqlData);

                            Data.Wire.PaymentMethodInput.PaymentMethodInput input2 = new Data.Wire.PaymentMethodInput.PaymentMethodInput();

                            input2.PreparationId = PreparationId;
                            input2.UserPaymentMethodInfoId = resultB.UserPaymentMethodInfoId;
                            // Links the saved method to the preparation on the server, using the
                            // same token that was read for the save.
                            await WireApiService.PatchPaymentMethod(ApiKey, token, input2, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                        }
                        else
                        {
                            // A null save result blocks navigation but shows no message of its
                            // own.
                            withError = true;
                        }
                    }
                    else
                    {
                        // Clearing doReversal tells the finally block's DoReversal call not to
                        // reverse a charge that was declined.
                        doReversal = false;
                        withError = true;
                        await UserDialogs.Instance.AlertAsync(AppResources.DECLINED_CARD, "Error", AppResources.OutsideUsOk);
                    }
                }
                else
                {
                    // A missing response is reported as a decline and also suppresses any
                    // reversal.
                    withError = true;
                    doReversal = false;
                    await UserDialogs.Instance.AlertAsync("Response is Null - " + AppResources.DECLINED_CARD, "Error", AppResources.OutsideUsOk);
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (ApiException apiEx)
            {
                // A server error shows the parsed error content, while any other exception shows
                // its raw message; both suppress navigation.
                withError = true;
                Crashes.TrackError(apiEx);
                UserDialogs.Instance.HideLoading();
                await Utils.HandleError.GetErrors(Navigation, apiEx.Content);
            }
            catch (Exception ex)
            {
                withError = true;
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();

                string error = ex.Message;

                await UserDialogs.Instance.AlertAsync(error, "Error", AppResources.OutsideUsOk);
            }
            finally
            {
                // Runs for every MasterCard attempt, even after an error, with doReversal telling
                // DoReversal whether to reverse and forReversePayment carrying the -1 amount and
                // whatever ids were filled in.
                if (isMasterCard)
                    await CyberSourceProcess.DoReversal(doReversal, input, forReversePayment, Navigation);

                // Navigation happens only when no step reported an error; a declined card
                // counts as an error.
                if (!withError)
                {
                    // Routing: outside the validation flow it goes to ValidateWireTransferPage;
                    // inside it, Level 2 leads to SummaryPage, Level 1 to
                    // ValidateWireTransferPage, and anything else pops back.
                    if (!FromValidateInfo)
                    {
                        await Navigation.PushAsync(new ValidateWireTransferPage());
                    }
                    else
                    {
                        Acr.UserDialogs.UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                        if (Level == 2)
                        {
                            await Navigation.PushAsync(new SummaryPage());
                        }
                        else if (Level == 1)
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
        }

        public async void OnAppearing()
        {
            // An empty or malformed PreparationId preference makes Guid.Parse throw, and nothing
            // in this method catches it.
            var prepId = Guid.Parse(Preferences.Get("PreparationId", ""));
            var td = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);

            SqlData = td;

            // LoadCommand runs only after the await, so the states fetch starts once SqlData has
            // been set.
            LoadCommand.Execute(null);

        }
        public async void Load()
        {
            GetStates("USA");
        }

        public async void GetStates(string abbr)
        {

            try
            {
                // States are fetched only while the collection is empty, and an empty reply leaves
                // it untouched, so a later call tries again.
                if (States.Count == 0)
                {
                    var states = await ConfigurationApiService.GetStates(abbr.Trim(), ApiKey, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                    if (states.Count > 0)
                    {
                        States = new ObservableCollection<StatesOutput>(states);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void BackCommandExecute()
        {
            // The stack is copied first so pages can be removed while the copy is enumerated.
            List<Page> pages = (Navigation.NavigationStack).ToList<Page>();
            try
            {
                foreach (var page in pages)
                {
                    if (page != null)
                    {
                        // Pages are matched by type name, so every debit-card, credit-card or
                        // bank-account method page in the stack is removed, including the current
                        // one, which leaves the user on the page beneath them.
                        if (page.GetType().Name.Equals("DebitCardMethodPage") || page.GetType().Name.Equals("CreditCardMethodPage") || page.GetType().Name.Equals("BankAccountMethodPage"))
                        {
                            Navigation.RemovePage(page);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The original exception is wrapped as the inner exception so the report names
                // this method.
                Crashes.TrackError(new Exception("Telbedor - Error in DebitCardMethodViewModel -> BackCommandExecute", ex));
            }
        }

        public void HelpCommandExecute()
        {
            try
            {
                // A failure to show the popup is only reported to crash tracking.
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
