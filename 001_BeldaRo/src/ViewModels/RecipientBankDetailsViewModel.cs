/*
 * Backs the page where the user enters a recipient's bank account number during a send-money flow.
 * OnAppearing stores the chosen bank and loads the current transaction flow record from the local
 * SQLite database by the "PreparationId" preference. Next then works in this order: it resolves
 * the account type id, saves the chosen bank into that local record, posts the new account to the
 * recipients API and patches the wire preparation with the returned account id. It then asks the
 * API which extra recipient data is still required, logs analytics and hands navigation to
 * BeneficiaryValidators. OnAppearing must have run with a bank before Next can build a request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeldaRo.Data.Recipients.NewBankAccountInput;
using BeldaRo.Data.Recipients.SavedBankAccountsOutput;
using BeldaRo.Data.SQLite;
using Xamarin.Forms;
using Xamarin.Essentials;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using BeldaRo.Helpers.SQLite;
using Refit;
using static BeldaRo.Data.RestApiClient;
using Language = BeldaRo.Enums.LanguagesEnum;
using Newtonsoft.Json;
using BeldaRo.Data.Wire.RecipientBankAccountPatchInput;
using BeldaRo.Utils;
using BeldaRo.Data.Payer.GetBanksOutput;
using BeldaRo.Views;
using System.Diagnostics;
using Xamarin.CommunityToolkit.Extensions;
using BeldaRo.Localization;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// Bindable state for the page; every property raises change notification through SetProperty,
    /// so the view refreshes when the code assigns to it.
    /// </summary>
    public class RecipientBankDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Sent as the first argument of each of the three REST calls made in NextCommandExecute.
        /// </summary>
        private const string ApiKey = "YOUR_API_KEY";

        #region properties

        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command NextCommand { get; set; }
        /// <summary>
        /// Chooses the route handed to FlowBeneficiaryAdditionalInfo: any value above zero gives
        /// "ToOrigin", while null or zero gives the relative route "../../..".
        /// </summary>
        private int? level;
        public int? Level
        {
            get { return level; }
            set { SetProperty(ref level, value); }
        }
        /// <summary>
        /// When true, Close goes back one page instead of resetting the send-money flow; it is also
        /// passed on to FlowBeneficiaryAdditionalInfo.
        /// </summary>
        private bool fromValidateInfo;
        public bool FromValidateInfo
        {
            get { return fromValidateInfo; }
            set { SetProperty(ref fromValidateInfo, value); }
        }

        private bool isCheckingToogled;
        public bool IsCheckingToogled
        {
            get { return isCheckingToogled; }
            set { SetProperty(ref isCheckingToogled, value); }
        }

        private string accountNumber;
        public string AccountNumber
        {
            get { return accountNumber; }
            set { SetProperty(ref accountNumber, value); }
        }

        private string additionalInfo;
        public string AdditionalInfo
        {
            get { return additionalInfo; }
            set { SetProperty(ref additionalInfo, value); }
        }

        /// <summary>
        /// Starts as an empty record and is replaced in OnAppearing; its PreparationId,
        /// DestCountry, TranTypeId and DefaultBranchId feed both API requests.
        /// </summary>
        private TransactionFlow sqlData = new TransactionFlow();
        public TransactionFlow SqlData
        {
            get { return sqlData; }
            set { SetProperty(ref sqlData, value); }
        }

        /// <summary>
        /// Set only by OnAppearing when it receives a bank; its AccountTypes, AgPayerCode and
        /// BranchId drive the request built in Next.
        /// </summary>
        private Data.Payer.GetBanksOutput.Record myBank;
        public Data.Payer.GetBanksOutput.Record MyBank
        {
            get { return myBank; }
            set { SetProperty(ref myBank, value); }
        }

        private bool showAccountType;
        public bool ShowAccountType
        {
            get { return showAccountType; }
            set { SetProperty(ref showAccountType, value); }
        }

        /// <summary>
        /// Read only when the bank offers more than one account type: on selects AccountTypeOp2,
        /// off selects AccountTypeOp1.
        /// </summary>
        private bool switchAccountTypeIsToggled;
        public bool SwitchAccountTypeIsToggled
        {
            get { return switchAccountTypeIsToggled; }
            set { SetProperty(ref switchAccountTypeIsToggled, value); }
        }

        private bool moreThanOneOptions;
        public bool MoreThanOneOptions
        {
            get { return moreThanOneOptions; }
            set { SetProperty(ref moreThanOneOptions, value); }
        }

        /// <summary>
        /// Compared to the names in MyBank.AccountTypes after upper-casing both sides, so
        /// "checking" matches "CHECKING".
        /// </summary>
        private string accountTypeOp1 = "";
        public string AccountTypeOp1
        {
            get { return accountTypeOp1; }
            set { SetProperty(ref accountTypeOp1, value); }
        }

        private string accountTypeOp2 = "";
        public string AccountTypeOp2
        {
            get { return accountTypeOp2; }
            set { SetProperty(ref accountTypeOp2, value); }
        }

        private string l7AccountTypeOp1 = "";
        public string L7AccountTypeOp1
        {
            get { return l7AccountTypeOp1; }
            set { SetProperty(ref l7AccountTypeOp1, value); }
        }

        private string l8AccountTypeOp2 = "";
        public string L8AccountTypeOp2
        {
            get { return l8AccountTypeOp2; }
            set { SetProperty(ref l8AccountTypeOp2, value); }
        }

        private string switchLabelCheckedText = "";
        public string SwitchLabelCheckedText
        {
            get { return switchLabelCheckedText; }
            set { SetProperty(ref switchLabelCheckedText, value); }
        }

        private string switchLabelCheckedTextOp1 = "";
        public string SwitchLabelCheckedTextOp1
        {
            get { return switchLabelCheckedTextOp1; }
            set { SetProperty(ref switchLabelCheckedTextOp1, value); }
        }

        private string switchLabelCheckedTextOp2 = "";
        public string SwitchLabelCheckedTextOp2
        {
            get { return switchLabelCheckedTextOp2; }
            set { SetProperty(ref switchLabelCheckedTextOp2, value); }
        }

        /// <summary>
        /// Next sets this only for banks with two or more account types; otherwise it keeps its
        /// earlier value, which is null unless assigned elsewhere.
        /// </summary>
        private int? accountTypeId;
        public int? AccountTypeId
        {
            get { return accountTypeId; }
            set { SetProperty(ref accountTypeId, value); }
        }

        #endregion

        /// <summary>
        /// Each command wraps one handler; the async void handlers run without being awaited, so
        /// they catch their own exceptions.
        /// </summary>
        public RecipientBankDetailsViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
        }

        /// <summary>
        /// Without FromValidateInfo, the stored flow is reset before SendMoneyPage is pushed; with
        /// it, the user just returns one level.
        /// </summary>
        private async void CloseCommandExecute()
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
        /// Runs when the user taps Next. Every failure path hides the loading dialog except the
        /// outer catch; every failure path except the outer catch and an expired session shows a
        /// message to the user.
        /// </summary>
        public async void NextCommandExecute()
        {
            try
            {
                // If no account type name matches, FirstOrDefault yields null and reading Id
                // throws. The outer catch records that, and the loading dialog has not been shown
                // yet at this point.
                if (MyBank != null && MyBank.AccountTypes != null && MyBank.AccountTypes.Count > 1)
                {
                    if (SwitchAccountTypeIsToggled)
                        AccountTypeId = MyBank.AccountTypes.FirstOrDefault(f => f.Name.ToUpper().Equals(AccountTypeOp2.ToUpper())).Id;
                    else
                        AccountTypeId = MyBank.AccountTypes.FirstOrDefault(f => f.Name.ToUpper().Equals(AccountTypeOp1.ToUpper())).Id;
                }

                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                // A blank or whitespace account number just hides the loading dialog, with no
                // message.
                if (!string.IsNullOrWhiteSpace(AccountNumber))
                {
                    try
                    {
                        NewBankAccountInput account = new NewBankAccountInput();

                        // Turns the stored flow record into an object exposing RecipientInfo and
                        // RecipientSelectedBank; ConvertBack below reverses this so the result can
                        // be written to the database.
                        var convertedData = TransactionFlowConverter.ConvertFrom(SqlData);

                        // Every request field depends on these values. If any is missing, no call
                        // is made and a diagnostic naming the missing pieces is sent to crash
                        // reporting instead.
                        if (MyBank != null && SqlData != null && convertedData != null && convertedData.RecipientInfo != null && convertedData.RecipientInfo.RecipientId != null && string.IsNullOrWhiteSpace(MyBank.AgPayerCode) == false)
                        {
                            // RecipientId is read by turning the stored id into a string and
                            // parsing it as long, and BranchId is converted to int. A value that
                            // does not parse throws into the generic catch below.
                            account = new NewBankAccountInput
                            {
                                AccountTypeId = AccountTypeId,
                                BankAccount = AccountNumber,
                                BankAdditionalInfo = AdditionalInfo,
                                BankCountry = SqlData.DestCountry,
                                BranchId = Convert.ToInt32(MyBank.BranchId),
                                BankName = MyBank.BankName,
                                PayerCode = MyBank.AgPayerCode,
                                PreparationId = SqlData.PreparationId.ToString(),
                                RecipientId = long.Parse(convertedData.RecipientInfo.RecipientId.ToString()),
                                TranTypeId = SqlData.TranTypeId,
                                Clabe = null,
                                Cpf = null,
                                UpdateClabe = null
                            };

                            // The chosen bank is written to the local flow record before the POST,
                            // so the record keeps this choice even if the API call fails.
                            SavedBankAccountsOutput recipientSelectedBank = new SavedBankAccountsOutput();
                            {
                                recipientSelectedBank.AccountType = account.AccountTypeId?.ToString();
                                recipientSelectedBank.AccountNumber = account.BankAccount;
                                recipientSelectedBank.Name = account.BankName;
                                recipientSelectedBank.Country = account.BankCountry;
                                recipientSelectedBank.RecipientId = account.RecipientId;
                                recipientSelectedBank.PayerCode = account.PayerCode;
                            }

                            convertedData.RecipientSelectedBank = recipientSelectedBank;
                            var flowConverterBack = TransactionFlowConverter.ConvertBack(convertedData);
                            await App.TransactionFlowDatabase.Update(flowConverterBack);

                            // Only a stored "en-US" preference selects English; anything else,
                            // including the "en-MX" default, selects Spanish. A missing token is
                            // sent as an empty string.
                            var postNewBankResponse = await RecipientsApiService.PostNewBankAccount(ApiKey, Preferences.Get("BearerToken", ""), account, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Language.English : (int)Language.Spanish);

                            // The new account counts as created only when the response carries
                            // ReceiverBankAccountId; otherwise a generic error is shown.
                            if (postNewBankResponse != null && postNewBankResponse.ReceiverBankAccountId != null)
                            {
                                // A DefaultBranchId of zero or less is sent as null. For example,
                                // 0 becomes null and 12 stays 12.
                                RecipientBankAccountPatchInput patchInput = new RecipientBankAccountPatchInput
                                {
                                    PreparationId = SqlData.PreparationId.ToString(),
                                    BankAccountId = postNewBankResponse.ReceiverBankAccountId,
                                    BranchId = SqlData.DefaultBranchId > 0 ? SqlData.DefaultBranchId : null,
                                    PayerCode = MyBank.AgPayerCode
                                };

                                // Serialized only to write the patch body to debug output; the API
                                // call serializes its own copy.
                                var json = JsonConvert.SerializeObject(patchInput);
                                Debug.WriteLine(json);

                                await WireApiService.UpdateRecipientBankAccount(ApiKey, Preferences.Get("BearerToken", ""), patchInput,
                                    Preferences.Get("Language", "en-MX") == "en-US" ? (int)Language.English : (int)Language.Spanish);

                                if (MyBank != null && SqlData != null && convertedData != null && convertedData.RecipientInfo != null && convertedData.RecipientInfo.RecipientId != null && string.IsNullOrWhiteSpace(MyBank.AgPayerCode) == false)
                                {
                                    // The answer tells FlowBeneficiaryAdditionalInfo whether more
                                    // recipient data is needed, and it decides which page comes
                                    // next.
                                    var validateAdditionalInfoResponse = await RecipientsApiService.GetValidateAdditionalRecipientInfo(ApiKey, Preferences.Get("BearerToken", ""),
                                            MyBank.AgPayerCode.Trim(), SqlData.TranTypeId, Convert.ToInt32(convertedData.RecipientInfo.RecipientId), SqlData.PreparationId.ToString(),
                                            Preferences.Get("Language", "en-MX") == "en-US" ? (int)Language.English : (int)Language.Spanish);

                                    if (MyBank != null)
                                    {
                                        // The same event name and payer code/name pair go to App
                                        // Center, Firebase and the Branch service.
                                        Dictionary<string, string> data = new Dictionary<string, string>();
                                        data.Add("AgPayerCode", MyBank.AgPayerCode.ToString());
                                        data.Add("AgPayerName", MyBank.AgPayerName);

                                        Analytics.TrackEvent("Payer_selected_cash_payer_or_bank", data);
                                        firebaseAnalytics.LogEvent("Payer_selected_cash_payer_or_bank", data);

                                        BranchService.TrackEvent("Payer_selected_cash_payer_or_bank", (MyBank.AgPayerCode.ToString(), MyBank.AgPayerName));
                                    }
                                    // The final false and the Level value are passed unchanged.
                                    // For example, Level 2 routes with "ToOrigin", and Level null
                                    // routes with "../../..".
                                    BeneficiaryValidators.FlowBeneficiaryAdditionalInfo(SqlData, Navigation, Level != null && Level > 0 ? "ToOrigin" : "../../..", validateAdditionalInfoResponse, FromValidateInfo, false, Level);
                                }
                                else
                                {
                                    // Only the failing checks add text, plus the PreparationId
                                    // whenever SqlData exists. So a null MyBank with a present
                                    // SqlData gives "MyBank is null; " followed by the id.
                                    var log = $"{(MyBank == null ? "MyBank is null; " : "")}{(SqlData == null ? "SqlData is null; " : "")}{(SqlData != null ? SqlData.PreparationId.ToString() : "")}{""}{(MyBank != null && string.IsNullOrWhiteSpace(MyBank.AgPayerCode) ? "SqlData.AgPayerCode is null or empty; " : "")}{(convertedData == null ? "convertedData is null; " : "")}{(convertedData != null && convertedData.RecipientInfo == null ? "convertedData.RecipientInfo is null; " : "")}{(convertedData != null && convertedData.RecipientInfo != null && convertedData.RecipientInfo.RecipientId == null ? "convertedData.RecipientInfo.RecipientId is null; " : "")}";
                                    Crashes.TrackError(new Exception($"Error RecipientBankDetailsViewModel -> NextCommandExecute -> GetValidateAdditionalRecipientInfo. Reason {log}"));
                                    UserDialogs.Instance.HideLoading();
                                    await HandleError.GetErrors(Navigation, AppResources.GenericUnhandledError_Label);
                                }
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                                await HandleError.GetErrors(Navigation, AppResources.GenericUnhandledError_Label);
                            }

                            convertedData = null;
                        }
                        else
                        {
                            // Same diagnostic as above, tagged with PostNewBankAccount because no
                            // request was sent.
                            var log = $"{(MyBank == null ? "MyBank is null; " : "")}{(SqlData == null ? "SqlData is null; " : "")}{(SqlData != null ? SqlData.PreparationId.ToString() : "")}{""}{(MyBank != null && string.IsNullOrWhiteSpace(MyBank.AgPayerCode) ? "SqlData.AgPayerCode is null or empty; " : "")}{(convertedData == null ? "convertedData is null; " : "")}{(convertedData != null && convertedData.RecipientInfo == null ? "convertedData.RecipientInfo is null; " : "")}{(convertedData != null && convertedData.RecipientInfo != null && convertedData.RecipientInfo.RecipientId == null ? "convertedData.RecipientInfo.RecipientId is null; " : "")}";
                            Crashes.TrackError(new Exception($"Error RecipientBankDetailsViewModel -> NextCommandExecute -> PostNewBankAccount. Reason {log}"));
                            UserDialogs.Instance.HideLoading();
                            await HandleError.GetErrors(Navigation, AppResources.GenericUnhandledError_Label);
                        }
                    }
                    catch (ApiException apiException)
                    {
                        // API errors show the server's response body to the user instead of the
                        // generic message.
                        Crashes.TrackError(apiException);
                        UserDialogs.Instance.HideLoading();
                        await HandleError.GetErrors(Navigation, apiException.Content);
                    }
                    catch (Exception ex)
                    {
                        // Any other failure, including a bad number conversion, is recorded and
                        // then reported with the generic message.
                        Crashes.TrackError(ex);
                        UserDialogs.Instance.HideLoading();
                        // An expired session already opens the sign-in page; no error is shown
                        // over it.
                        if (!ex.Message.Equals("403 - Unauthorized"))
                            await HandleError.GetErrors(Navigation, AppResources.GenericUnhandledError_Label);
                    }
                }
                else
                    UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// A null bank leaves MyBank and SqlData unchanged. Guid.Parse throws FormatException when
        /// the "PreparationId" preference is empty or not a GUID.
        /// </summary>
        public async void OnAppearing(Data.Payer.GetBanksOutput.Record selectedBank = null)
        {
            UserDialogs.Instance.HideLoading();
            if (selectedBank != null)
            {
                MyBank = selectedBank;
                Guid prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
                // Loads the flow record whose PreparationId equals the stored one; this becomes
                // the data Next later updates and sends.
                var sql = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);

                SqlData = sql;
            }
        }

        public void OnDisappearing()
        {
            
        }

        /// <summary>
        /// Pops one page; navigation errors are only recorded.
        /// </summary>
        public async void BackCommandExecute()
        {
            try
            {
                await Shell.Current.GoToAsync("..");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Opens the help popup over the current page; a failure is only recorded.
        /// </summary>
        public void HelpCommandExecute()
        {
            try
            {
                Navigation.ShowPopup(new Views.PopUps.HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
