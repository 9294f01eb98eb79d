/*
 * Runs the card step of a transfer. Next sends the entered card through ApiCyberSource's Payments
 * call. When the result is authorized, it saves the card as a payment method with the senders API,
 * stores it in the local transaction flow row, patches the wire preparation and navigates on.
 * Cards whose number starts with "5" take the isMasterCard path, which sets a 1.00 charge and
 * builds matching process and reverse records; the finally block hands these to
 * CyberSourceProcess.DoReversal whatever the outcome. The withError flag collects failures from
 * every branch and catch, so navigation in finally runs only when the whole path succeeded.
 * OnAppearing must load SqlData before Next, and Level and FromValidateInfo, set by the caller,
 * choose the next page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using BeldaRo.Data;
using BeldaRo.Data.ConfigurationStatesOutput;
using BeldaRo.Data.Payment;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.Senders.PaymentOption;
using BeldaRo.Data.SQLite;
using BeldaRo.Data.Wire.PaymentMethodInput;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Services;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Refit;
using Rg.Plugins.Popup.Extensions;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Microsoft.AppCenter.Crashes.Crashes;

namespace BeldaRo.ViewModels
{
    public class CreditCardMethodViewModel : BaseViewModel
    {
        /// <summary>
        /// Sent as the company identifier on every API call made here.
        /// </summary>
        private const string CompanyId = "YOUR_COMPANY_ID";

        private int? level; //  1 = Validate Info  |  2 = Summary

        private bool fromValidateInfo;

        /// <summary>
        /// Replaced in OnAppearing by the stored row; NextCommandExecute writes the chosen card
        /// into it.
        /// </summary>
        private TransactionFlow sqlData = new TransactionFlow();

        private string cardName = string.Empty;
        private ObservableCollection<StatesOutput> states = new ObservableCollection<StatesOutput>();
        private StatesOutput selectedState;

        public CreditCardMethodViewModel()
        {
            HelpCommand = new Command(() =>
            {
                HelpCommandExecute();
            });
            CloseCommand = new Command(() =>
            {
                CloseCommandExecute();
            });
            BackCommand = new Command(() =>
            {
                BackCommandExecute();
            });
            // The view passes the filled PaymentsInput as the command parameter.
            NextCommand = new Command<PaymentsInput>(NextCommandExecute);
            LoadCommand = new Command(Load);
        }

        public Command NextCommand { get; set; }
        public Command HelpCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command LoadCommand { get; set; }

        public TransactionFlow SqlData
        {
            get => sqlData;
            set => SetProperty(ref sqlData, value);
        }

        public string CardName
        {
            get => cardName;
            set => SetProperty(ref cardName, value);
        }

        public int? Level
        {
            get => level;
            set => SetProperty(ref level, value);
        }
        public bool FromValidateInfo
        {
            get => fromValidateInfo;
            set => SetProperty(ref fromValidateInfo, value);
        }
        public ObservableCollection<StatesOutput> States
        {
            get => states;
            set => SetProperty(ref states, value);
        }

        public StatesOutput SelectedState
        {
            get => selectedState;
            set => SetProperty(ref selectedState, value);
        }

        /// <summary>
        /// Branches like the bank-account close: from the normal flow it resets and pushes
        /// SendMoneyPage, and from validate info it pops one level.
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
        /// Authorizes the card, saves it and navigates. withError starts false and is set by a
        /// declined or empty response, a null save result, an ApiException from the reverse call,
        /// or any caught exception. doReversal starts false and only the "5" prefix sets it. The
        /// two AuthorizationInput records are filled in as the steps run and are used by the
        /// reverse call and by DoReversal.
        /// </summary>
        public async void NextCommandExecute(PaymentsInput input)
        {
            bool withError = false;
            bool doReversal = false;
            var isMasterCard = false;
            AuthorizationInput paymentProcess = new AuthorizationInput();
            AuthorizationInput paymentReverse = new AuthorizationInput();
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                ApiCyberSource api = new ApiCyberSource();

                //IS MASTERCARD
                if (input.PaymentInformation.Card.Number.StartsWith("5"))
                {
                    isMasterCard = true;
                    doReversal = true;
                    input.OrderInformation.AmountDetails.TotalAmount = "1.00";
                    paymentProcess.referenceCode = input?.ClientReferenceInformation?.Code;
                    paymentProcess.amount = 1.00;
                    paymentReverse.referenceCode = input?.ClientReferenceInformation?.Code;
                    paymentReverse.amount = -1.00;
                }

                var response = await api.Payments(input);
                // Only a response with an Id counts as reached. Both records take that Id so the
                // reversal can point at this payment.
                if (response != null && !string.IsNullOrWhiteSpace(response.Id))
                {
                    paymentReverse.processPaymentId = response.Id;
                    paymentProcess.processPaymentId = response.Id;
                    paymentProcess.approvalCode = response.ProcessorInformation?.ApprovalCode;
                    paymentProcess.status = response.Status;

                    //IS MASTERCARD
                    try
                    {
                        // Errors here are handled in place: withError is set and the error is
                        // shown, but the status check below still runs. An authorized card is
                        // therefore still saved while the final navigation is skipped.
                        if (isMasterCard)
                        {
                            await PaymentsApiService.PaymentReverseAuthorization(CompanyId, Preferences.Get("BearerToken", ""), paymentProcess, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                        }
                    }
                    catch (ApiException e)
                    {
                        withError = true;
                        TrackError(e);
                        UserDialogs.Instance.HideLoading();
                        await HandleError.GetErrors(Navigation, e.Content, false);
                    }

                    // Only the exact status "AUTHORIZED" goes on to saving the method.
                    if (response.Status == "AUTHORIZED")
                    {
                        // The same preference value is used for the save request and for the wire
                        // patch.
                        string PreparationId = Preferences.Get("PreparationId", "");

                        SaveMethodInput obj = new SaveMethodInput();
                        obj.PreparationId = PreparationId;
                        obj.StateFrom = input?.OrderInformation?.BillTo?.State;
                        obj.SenderPaymentMethodId = input.senderPaymentMethodId;

                        obj.GatewayId = 1;
                        obj.GatewayToken = response.TokenInformation?.Customer?.Id;

                        // The profile is fetched with the device id from CrossDeviceInfo and is
                        // used here only to build the name on the card.
                        var profile = await SendersApiService.GetProfile(CompanyId, Preferences.Get("BearerToken", ""), CrossDeviceInfo.Current.Id, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                        // With a null profile both parts are null and the name becomes a single
                        // space.
                        obj.NameOnTheCard = profile?.FirstName + " " + profile?.Last1;
                        obj.CardTypeCode = input?.CardTypeCode;
                        // Start index for the last four digits, e.g. a 16-digit number gives index
                        // 12; a number shorter than four characters makes Substring throw.
                        var cardNumberlength = input.PaymentInformation.Card.Number.Length - 4;
                        obj.LastFourOfCard = input.PaymentInformation.Card.Number.Substring(cardNumberlength, 4);
                        obj.CardNumCopyPaste = true;
                        obj.BankAccountVerifiedOk = false;
                        obj.StatementAddress = input?.OrderInformation?.BillTo?.Address1;
                        obj.StatementCountry = input?.OrderInformation?.BillTo?.Country;
                        obj.StatementState = input?.OrderInformation?.BillTo?.State;
                        obj.StatementCity = input?.OrderInformation?.BillTo?.Locality;
                        obj.StatementZipCode = input?.OrderInformation?.BillTo?.PostalCode;

                        string token = Preferences.Get("BearerToken", "");
                        SaveMethodOutput pms = await SendersApiService.SavePaymentMethod(obj, CompanyId, token, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                        if (pms != null)
                        {
                            // The saved method id is added to the reverse record before DoReversal
                            // reads it in finally.
                            paymentReverse.userPaymentMethodInfoId = int.Parse(pms.UserPaymentMethodInfoId.ToString());

                            if (FromValidateInfo)
                            {
                                AppShell.ApplyFeesAndRates = true;
                            }
                            // Unlike the bank-account save, no SummaryEdit comparison is made. The
                            // id comes from GlobalValues and the description from the last four
                            // digits, with IsBank false.
                            SqlData.SenderPaymentMethodId = int.Parse(GlobalValues.userPaymentMethodInfoId.ToString());
                            SqlData.SenderSelectedBank = JsonConvert.SerializeObject(new Data.Senders.PaymentOption.PaymentOption() { Description = string.Format(AppResources.CreditCardDescription, obj.LastFourOfCard.ToString()), UserPaymentMethodInfoId = int.Parse(pms.UserPaymentMethodInfoId.ToString()), IsBank = false });
                            var data = new Dictionary<string, string>
                                    {
                                        { "UserPaymentMethodInfoId", pms.UserPaymentMethodInfoId.ToString() },
                                        { "CreditCardDescription", string.Format(AppResources.CreditCardDescription, obj.LastFourOfCard.ToString()) }
                                    };

                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Payment_method_selected", data);
                            firebaseAnalytics.LogEvent("Payment_method_selected", data);
                            BranchService.TrackEvent("Payment_method_selected", (pms.UserPaymentMethodInfoId.ToString(), string.Format(AppResources.CreditCardDescription, obj.LastFourOfCard.ToString())));

                            // The local row is written first, then the wire patch; a patch failure
                            // lands in the ApiException catch with the method already stored
                            // locally.
                            await App.TransactionFlowDatabase.Update(SqlData);


                            PaymentMethodInput paymentMethod = new PaymentMethodInput();
                            paymentMethod.PreparationId = PreparationId;
                            paymentMethod.UserPaymentMethodInfoId = pms.UserPaymentMethodInfoId;

                            await WireApiService.PatchPaymentMethod(CompanyId, token, paymentMethod, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                        }
                        else
                        {
                            // A null save result counts as failure and blocks navigation, but no
                            // alert is shown for it.
                            withError = true;
                        }
                    }
                    else
                    {
                        // A declined card has nothing to reverse. withError is set here, so
                        // navigation below does not proceed.
                        withError = true;
                        doReversal = false;
                        await UserDialogs.Instance.AlertAsync(AppResources.DECLINED_CARD, "Error", AppResources.OutsideUsOk);
                    }
                }
                else
                {
                    // No response or no Id means there is no payment to point at, so reversal is
                    // turned off and a decline alert is shown.
                    withError = true;
                    doReversal = false;
                    await UserDialogs.Instance.AlertAsync("Response is Null - " + AppResources.DECLINED_CARD, "Error", AppResources.OutsideUsOk);
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (ApiException e)
            {
                // An ApiException from Payments, the profile fetch, the save or the patch ends
                // here, and HandleError.GetErrors receives the response body.
                withError = true;

                TrackError(e);
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, e.Content, false);
            }
            catch (Exception e)
            {
                // Any other exception, including one from a null input, shows its message, and
                // withError blocks navigation.
                withError = true;
                TrackError(e);
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(e.Message, "Error", AppResources.OutsideUsOk);
            }
            finally
            {
                // Runs after every path, the catches included. On the isMasterCard path DoReversal
                // gets the flag, which stays true after an exception because only the decline and
                // no-response branches clear it.
                if (isMasterCard)
                {
                    await CyberSourceProcess.DoReversal(doReversal, input, paymentReverse, Navigation);
                }

                // Navigation waits until after the reversal step.
                if (!withError)
                {
                    // As on the bank account screen, pushing SummaryPage or
                    // ValidateWireTransferPage here is not followed by going back. Only other
                    // Level values go back.
                    if (!FromValidateInfo)
                    {
                        await Navigation.PushAsync(new ValidateWireTransferPage());
                    }
                    else
                    {
                        UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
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

        /// <summary>
        /// Requires the PreparationId preference to hold a GUID; the stored flow row is loaded
        /// before the states load starts.
        /// </summary>
        public async void OnAppearing()
        {
            Guid prepId = Guid.Parse(Preferences.Get("PreparationId", ""));
            TransactionFlow response = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
            SqlData = response;
            LoadCommand.Execute(null);
        }

        /// <summary>
        /// Starts the "USA" state load without awaiting it.
        /// </summary>
        public async void Load()
        {
            GetStates("USA");
        }

        /// <summary>
        /// Calls the configuration API only while States is empty and keeps the current list when
        /// the reply is empty; errors are tracked and ignored.
        /// </summary>
        public async void GetStates(string abbr)
        {
            try
            {
                if (States.Count == 0)
                {
                    List<StatesOutput> prefix = await ConfigurationApiService.GetStates(abbr.Trim(), CompanyId, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                    if (prefix.Count > 0)
                    {
                        States = new ObservableCollection<StatesOutput>(prefix);
                    }
                }
            }
            catch (Exception e)
            {
                TrackError(e);
            }
        }

        public void BackCommandExecute()
        {
            // Copied to a list so pages can be removed while looping.
            List<Page> stackNavigationPages = Navigation.NavigationStack.ToList();
            try
            {
                foreach (Page page in stackNavigationPages)
                {
                    if (page != null)
                    {
                        // Removes every debit, credit and bank payment-method page by type-name
                        // match, the current page included.
                        if (page.GetType().Name.Equals("DebitCardMethodPage") || page.GetType().Name.Equals("CreditCardMethodPage") || page.GetType().Name.Equals("BankAccountMethodPage"))
                        {
                            Navigation.RemovePage(page);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                var ci = new Exception("Telbedor - Error in CreditCardMethodViewModel -> BackCommandExecute", e);
                TrackError(ci);
            }
        }

        public void HelpCommandExecute()
        {
            try 
            {
                // Failures opening the help popup are only tracked.
                Navigation.ShowPopup(new Views.PopUps.HelpPopUp());
            }
            catch (Exception e) { TrackError(e); }
        }
    }
}
