/*
 * Lets the user pick one of a recipient's saved bank accounts for the transfer being prepared.
 * OnAppearing loads the transaction flow row keyed by the PreparationId preference, shows the
 * recipient's name from its stored JSON and fetches the saved accounts into ListOfBanks. When
 * SelectedBankChangedCommand runs, the chosen account's payer code is written to that row and sent
 * to the server, the account itself is stored in the row, and the server's
 * additional-recipient-info check is handed to BeneficiaryValidators, which picks the next screen.
 * SqlData is the state these steps share, so OnAppearing must have filled it before a bank is
 * chosen. The other commands navigate or show the help popup.
 */
using Acr.UserDialogs;
using BeldaRo.Data.Recipients.RecipientsDetails;
using BeldaRo.Data.Recipients.SavedBankAccountsOutput;
using static BeldaRo.Data.RestApiClient;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using BeldaRo.Views;
using BeldaRo.Data.SQLite;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Extensions;
using BeldaRo.Data.Wire.RecipientBankAccountPatchInput;
using Newtonsoft.Json;
using Xamarin.Essentials;
using BeldaRo.Helpers.SQLite;
using BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput;
using BeldaRo.Utils;
using BeldaRo.Data;
using Microsoft.AppCenter.Analytics;
using BeldaRo.Models;
using BeldaRo.Localization;
using Plugin.DeviceInfo;
using BeldaRo.Views.PopUps;

namespace BeldaRo.ViewModels
{
    public class RecipientBankViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the flow row read in OnAppearing; SelectedBankChangedCommandExecute then changes
        /// this same object in place before saving it.
        /// </summary>
        private TransactionFlow sqlData = new TransactionFlow();
        bool fromValidateInfo;
        /// <summary>
        /// Passed on to BankSelectionPage and BeneficiaryValidators; a value above zero makes the
        /// validator use the "ToOrigin" route instead of "..", while null and zero behave alike.
        /// </summary>
        int? level = null;
        public bool FromValidateInfo { get { return fromValidateInfo; } set { SetProperty(ref fromValidateInfo, value); } }
        public int? Level { get { return level; } set { SetProperty(ref level, value); } }

        string _RecipientName = string.Empty;
        /// <summary>
        /// Built from the RBP_SavedAccounts resource and the recipient's full name, while
        /// RecipientFullName keeps the bare name; both stay empty when the stored recipient JSON
        /// has no full name.
        /// </summary>
        public string RecipientName { get { return _RecipientName; } set { SetProperty(ref _RecipientName, value); } }

        string _RecipientFullName = string.Empty;
        public string RecipientFullName { get { return _RecipientFullName; } set { SetProperty(ref _RecipientFullName, value); } }

        public TransactionFlow SqlData { get { return sqlData; } set { SetProperty(ref sqlData, value); } }

        ObservableCollection<SavedBankAccountsOutput> listOfBanks;
        /// <summary>
        /// Rebuilt as a new collection each time OnAppearing fetches the saved accounts, and null
        /// until the first fetch succeeds.
        /// </summary>
        public ObservableCollection<SavedBankAccountsOutput> ListOfBanks { get { return listOfBanks; } set { SetProperty(ref listOfBanks, value); } }

        SavedBankAccountsOutput selectedBank;
        /// <summary>
        /// Read by SelectedBankChangedCommandExecute, which does nothing while this is null.
        /// </summary>
        public SavedBankAccountsOutput SelectedBank { get { return selectedBank; } set { SetProperty(ref selectedBank, value); } }

        public Command NewRecipientAccountCommand { get; set; }
        public Command HelpCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command SelectedBankChangedCommand { get; set; }

        public RecipientBankViewModel()
        {
            NewRecipientAccountCommand = new Command(() => NewRecipientAccountCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            HelpCommand = new Command(() => HelpCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            SelectedBankChangedCommand = new Command(() => SelectedBankChangedCommandExecute());
        }

        /// <summary>
        /// Shows the loading dialog, then either restarts the send-money flow and opens
        /// SendMoneyPage, or, when reached from validate-info, pops back one level.
        /// </summary>
        private async void CloseCommandExecute()
        {

            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

            if (!FromValidateInfo)
            {
                await AppShell.resetFlowToSendMoney();
                await Shell.Current.Navigation.PushAsync(new SendMoneyPage());

                return;
            }

            await Shell.Current.GoToAsync("..");
        }

        private async void SelectedBankChangedCommandExecute()
        {
            if (SelectedBank != null)
            {

                // The same event name is sent to App Center, Firebase and Branch; a null payer
                // code goes to App Center and Firebase as an empty string.
                var eventAppCenter = new Dictionary<string, string>
            {
                { "AgPayerCode", SelectedBank.PayerCode?.ToString() ?? string.Empty },
                { "AgPayerName", SelectedBank.Name }
            };
                Analytics.TrackEvent("Payer_selected_cash_payer_or_bank", eventAppCenter);

                firebaseAnalytics.LogEvent("Payer_selected_cash_payer_or_bank", eventAppCenter);

                BranchService.TrackEventExtraData("Payer_selected_cash_payer_or_bank", "payer_Bank Payer", SelectedBank.Name);

                if (AppShell.SummaryEdit && SqlData != null)
                {
                    // True only when the stored payer code is non-null and differs from the chosen
                    // one: stored "A" with chosen "B" gives true, equal codes give false, and a
                    // null stored code gives null, whose negation compared with true is false.
                    AppShell.ValidateByEditigInfo = !SqlData.AgPayerCode?.Equals(SelectedBank.PayerCode) == true ? true : false;
                }

                SqlData.IsBetterRate = false;

                // Blank or whitespace codes are stored as null and others are trimmed, so " AB1 "
                // becomes "AB1".
                SqlData.AgPayerCode = !string.IsNullOrWhiteSpace(SelectedBank.PayerCode) ? SelectedBank.PayerCode.Trim() : null;

                // Uses the already trimmed code, so the server patch and the local row carry the
                // same value.
                RecipientBankAccountPatchInput inputPatch = new RecipientBankAccountPatchInput
                {
                    PreparationId = SqlData.PreparationId.ToString(),
                    BankAccountId = SelectedBank.AccountId,
                    PayerCode = SqlData.AgPayerCode
                };

                try
                {
                    // The row is saved before the server patch, so a failing patch still leaves
                    // the new payer code stored locally.
                    await App.TransactionFlowDatabase.Update(SqlData);

                    //................
                    //patch savedBankAccount
                    //...............
                    await WireApiService.UpdateRecipientBankAccount("YOUR_API_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), inputPatch);

                    // patch sqlData

                    var convertedData = TransactionFlowConverter.ConvertFrom(SqlData);

                    // The selected account is attached to the converted form of the row;
                    // converting it back gives the row that is saved a second time with the
                    // account included.
                    convertedData.RecipientSelectedBank = selectedBank;
                    var f = TransactionFlowConverter.ConvertBack(convertedData);

                    await App.TransactionFlowDatabase.Update(f);

                    if (SqlData != null)
                    {
                        if (!string.IsNullOrWhiteSpace(SqlData.PreparationId.ToString()))
                        {
                            // The validation call needs the payer code, the converted data, its
                            // recipient info and the recipient id; if any is missing, the code
                            // falls through to the error report below.
                            if (!string.IsNullOrWhiteSpace(SqlData.AgPayerCode) && convertedData != null && convertedData.RecipientInfo != null && convertedData.RecipientInfo.RecipientId != null)
                            {
                                ValidateAdditionalRecipientInfoOutput output = await RecipientsApiService.GetValidateAdditionalRecipientInfo("YOUR_API_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), SqlData.AgPayerCode.Trim(), SqlData.TranTypeId, Convert.ToInt32(convertedData.RecipientInfo.RecipientId), SqlData.PreparationId.ToString());

                                // The chosen account id is copied onto the validation result
                                // before BeneficiaryValidators receives it, together with the flow
                                // row and the navigation route.
                                output.AccountId = SelectedBank.AccountId;
                                BeneficiaryValidators.FlowBeneficiaryAdditionalInfo(SqlData, Navigation, Level != null && Level > 0 ? "ToOrigin" : "..", output, FromValidateInfo: FromValidateInfo, Shortcut: false, Level: Level);
                                return;
                            }
                        }
                    }

                    // Each message names one failed precondition, and the non-empty ones are
                    // joined into a single tracked error; a missing recipient id, for example,
                    // gives "Reason convertedData.RecipientInfo.RecipientId is null; ".
                    var message1 = SqlData == null ? "SqlData is null; " : "";
                    var message2 = SqlData == null || SqlData.PreparationId != null ? "" : "SqlData.PreparationId is null; ";
                    var message3 = SqlData != null && string.IsNullOrWhiteSpace(SqlData.AgPayerCode) ? "SqlData.AgPayerCode is null or empty; " : "";
                    var message4 = convertedData == null ? "convertedData is null; " : "";
                    var message5 = convertedData != null && convertedData.RecipientInfo == null ? "convertedData.RecipientInfo is null; " : "";
                    var message6 = convertedData != null && convertedData.RecipientInfo != null && convertedData.RecipientInfo.RecipientId == null ? "convertedData.RecipientInfo.RecipientId is null; " : "";

                    Crashes.TrackError(new Exception($"Error RecipientBankViewModel -> SelectedBankChangedCommandExecute. Reason {message1}{message2}{message3}{message4}{message5}{message6}"));

                    // The loading dialog is hidden before the generic error page opens.
                    UserDialogs.Instance.HideLoading();
                    await Utils.HandleError.GetErrors(Navigation, AppResources.GenericUnhandledError_Label);
                }
                catch (Exception ex)
                {
                    // Exceptions are tracked, the loading dialog is hidden and the user is shown
                    // the generic error, except for an expired session, which already opens the
                    // sign-in page.
                    Crashes.TrackError(ex);
                    UserDialogs.Instance.HideLoading();
                    if (!ex.Message.Equals("403 - Unauthorized"))
                        await Utils.HandleError.GetErrors(Navigation, AppResources.GenericUnhandledError_Label);
                }
            }
        }

        /// <summary>
        /// Opens BankSelectionPage with FromValidateInfo and Level passed on; navigation failures
        /// are only tracked.
        /// </summary>
        public async void NewRecipientAccountCommandExecute()
        {
            try
            {
                await Navigation.PushAsync(new BankSelectionPage(fromValidateInfo: FromValidateInfo, level: Level));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Refreshes SqlData from the local database and the account list from the server each time
        /// it runs.
        /// </summary>
        public async void OnAppearing()
        {
            try
            {
                // An empty or malformed PreparationId preference makes Guid.Parse throw, and the
                // outer catch only tracks the error.
                Guid prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());

                //................
                //get sqlData
                //...............
                var sqlDataTmp = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
                SqlData = sqlDataTmp;

                // RecipientInfo holds the recipient as JSON; the name labels change only when that
                // JSON and its FullName are non-empty, otherwise the earlier values stay.
                if (!string.IsNullOrEmpty(SqlData.RecipientInfo))
                {
                    var recipientDetailInfo = JsonConvert.DeserializeObject<RecipientsDetails>(SqlData.RecipientInfo);

                    if (!string.IsNullOrEmpty(recipientDetailInfo.FullName))
                    {
                        RecipientFullName = recipientDetailInfo.FullName;
                        RecipientName = string.Format(AppResources.RBP_SavedAccounts, recipientDetailInfo.FullName);
                    }
                }

                var convertedData = TransactionFlowConverter.ConvertFrom(SqlData);


                //................
                //Get List Of banks
                //...............
                try
                {
                    if (convertedData != null)
                    {
                        // The recipient id comes from the converted row; if RecipientInfo is null,
                        // reading it throws, and the catch below handles that.
                        List<SavedBankAccountsOutput> listOfBanksLocal = await RecipientsApiService.GetSavedBankAccounts("YOUR_API_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), Convert.ToInt32(convertedData.RecipientInfo.RecipientId));

                        ListOfBanks = new ObservableCollection<SavedBankAccountsOutput>(listOfBanksLocal);
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
                finally
                {
                    // Runs whether the fetch worked or not, so the loading dialog is cleared
                    // either way.
                    UserDialogs.Instance.HideLoading();
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void OnDisappearing()
        {

        }

        /// <summary>
        /// Pops one page; failures are tracked but not shown to the user.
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
        /// Failures to open the help popup are tracked but not shown.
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
