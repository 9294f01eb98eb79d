/*
 * Checks a prepared wire transfer against a remote validation service and decides which screen the
 * user should see next. On appearing, the view model loads the stored transaction flow row whose
 * PreparationId matches the saved preference, then runs ValidateWireTransfer unless the summary is
 * being edited. ValidateWireTransfer checks integrity, accumulators and compliance in that order,
 * and the first non-zero stage wins. It either pushes the next page straight away or records
 * GoToPage, IsChoice, DeleteCheckpoint and the messages to show. NavigationCommandExecute later
 * reads that state when the user acts on the error view, so validation must run before that
 * command is of use.
 */
using Acr.UserDialogs;
using BeldaRo.Data;
using BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput;
using BeldaRo.Data.Senders.AdditionalInfoInput;
using BeldaRo.Data.SQLite;
using BeldaRo.Data.Wire.WireValidateInput;
using BeldaRo.Data.Wire.WireValidateOutput;
using BeldaRo.Localization;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Refit;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// View model for the validation screen; several of its results are shared through static
    /// AppShell and GlobalValues fields that other pages read.
    /// </summary>
    public class ValidateWireTransferViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Prefix for every analytics event raised here, so events from this screen can be grouped.
        /// </summary>
        public static string TAG = "ValidateWireTransferViewModel";

        public Command HelpCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command CancelCommand { get; set; }
        public Command CallUsCommand { get; set; }
        public Command TryCommand { get; set; }
        public Command NavigationCommand { get; set; }
        /// <summary>
        /// Drives whether an error-code line is shown; nothing in this class sets it.
        /// </summary>
        private bool showCodeErrorMsj;
        public bool ShowCodeErrorMsj
        {
            get { return showCodeErrorMsj; }
            set { SetProperty(ref showCodeErrorMsj, value); }
        }

        private string codeErrorMsj;
        public string CodeErrorMsj
        {
            get { return codeErrorMsj; }
            set { SetProperty(ref codeErrorMsj, value); }
        }


        /// <summary>
        /// Name of the page NavigationCommandExecute should open, written by ValidateWireTransfer;
        /// it is never cleared here, so a result that sets no page leaves the earlier value in
        /// place.
        /// </summary>
        private string goToPage;
        public string GoToPage
        {
            get { return goToPage; }
            set { SetProperty(ref goToPage, value); }
        }

        /// <summary>
        /// User-facing text of the rule that failed, taken from whichever validation stage rejected
        /// the transfer, or from an API error body.
        /// </summary>
        private string messageBrokeRule;
        public string MessageBrokeRule
        {
            get { return messageBrokeRule; }
            set { SetProperty(ref messageBrokeRule, value); }
        }

        /// <summary>
        /// True when the outcome cannot be corrected in the flow and the user is sent back to
        /// AboutPage.
        /// </summary>
        private bool isErrorPage;
        public bool IsErrorPage
        {
            get { return isErrorPage; }
            set { SetProperty(ref isErrorPage, value); }
        }

        /// <summary>
        /// Set only by integrity result 7; it tells the SendMoneyPage branch to clear the
        /// navigation stack and end the in-process send first.
        /// </summary>
        private bool deleteCheckpoint;
        public bool DeleteCheckpoint
        {
            get { return deleteCheckpoint; }
            set { SetProperty(ref deleteCheckpoint, value); }
        }

        /// <summary>
        /// Set by accumulator result 2; it makes the navigation command offer a choice between
        /// changing payer and changing amount.
        /// </summary>
        private bool isChoice;
        public bool IsChoice
        {
            get { return isChoice; }
            set { SetProperty(ref isChoice, value); }
        }

        /// <summary>
        /// Remaining amount reported by the accumulator check; it is passed to the amount popup as
        /// the limit context.
        /// </summary>
        private double availableAmount;
        public double AvailableAmount
        {
            get { return availableAmount; }
            set { SetProperty(ref availableAmount, value); }
        }

        /// <summary>
        /// Shows the grid that holds the error details; it is set true on any failing stage and
        /// false just before leaving for a correction page.
        /// </summary>
        private bool isVisibleGrdPpal;
        public bool IsVisibleGrdPpal
        {
            get { return isVisibleGrdPpal; }
            set { SetProperty(ref isVisibleGrdPpal, value); }
        }

        /// <summary>
        /// Starts true and follows the appear and disappear events of the page.
        /// </summary>
        bool isCurrentView = true;
        public bool IsCurrentView
        {
            get { return isCurrentView; }
            set { SetProperty(ref isCurrentView, value); }
        }

        /// <summary>
        /// Local copy of the transaction flow row; several navigation branches null it before
        /// pushing another page.
        /// </summary>
        private TransactionFlow sqlData;
        public TransactionFlow SqlData
        {
            get { return sqlData; }
            set { SetProperty(ref sqlData, value); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Wires the commands; CancelCommand shares the close handler, so cancelling and closing
        /// both abandon the flow.
        /// </summary>
        public ValidateWireTransferViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            CancelCommand = new Command(() => CloseCommandExecute());
            CallUsCommand = new Command(() => CallUsCommandExecute());
            NavigationCommand = new Command(() => NavigationCommandExecute());
        }

        #endregion

        #region Methods

        /// <summary>
        /// Entry point called by the page; the loading dialog shown here is hidden in
        /// ValidateWireTransfer's finally block, or directly when validation is skipped.
        /// </summary>
        public async void OnAppearing()
        {
            Analytics.TrackEvent($"{TAG}-OnAppearing");
            // Clears the backup row that the SendMoneyPage branch stores, so a stale copy from an
            // earlier visit does not remain.
            AppShell.sqlDataBK = null;
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            // The current preparation is identified only through the PreparationId preference, and
            // each method here re-reads the row with it.
            Guid prepId = Guid.Parse(Preferences.Get("PreparationId", ""));
            TransactionFlow dataInDB = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
            SqlData = dataInDB;
           
            IsCurrentView = true;

            // When returning from a summary edit, the earlier validation result is kept and no new
            // request is sent.
            if (!AppShell.SummaryEdit)
            {
                ValidateWireTransfer();
            }
            else
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Marks the view as inactive and resets the status bar font colour through a platform
        /// service before the next page shows.
        /// </summary>
        public void OnDisappearing()
        {
            IsCurrentView = false;
            Analytics.TrackEvent($"{TAG}-OnDisappearing");
            DependencyService.Get<Platform.IDeviceStatusBarService>().SetColorFontStatusBar(Platform.StatusBarColor.White);
        }

        /// <summary>
        /// Popup failures are only reported to crash tracking; nothing is shown to the user.
        /// </summary>
        void HelpCommandExecute()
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

        /// <summary>
        /// Abandons the whole send: it resets the shared send flow, empties the navigation stack,
        /// then jumps to the AboutPage shell route.
        /// </summary>
        async void CloseCommandExecute()
        {
            Analytics.TrackEvent($"{TAG}-CloseCommandExecute");
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            await AppShell.resetFlowToSendMoney();
            // ToList takes a copy, so pages can be removed while the loop walks the snapshot
            // rather than the live stack.
            foreach (var page in Navigation.NavigationStack.ToList())//si existe la pagina en el stack la remueve de la navegacion
            {
                if (page != null)
                {
                    this.Navigation.RemovePage(page);
                }
            }
            await Shell.Current.GoToAsync($"//{nameof(AboutPage)}");
        }

        /// <summary>
        /// Opens the phone dialer with a fixed number and does not place the call itself.
        /// </summary>
        void CallUsCommandExecute()
        {
            Analytics.TrackEvent($"{TAG}-CallUsCommandExecute");
            PhoneDialer.Open("15555550100");
        }

        /// <summary>
        /// Acts on the state left by ValidateWireTransfer. With IsChoice set, the user first picks
        /// an option; otherwise the method goes straight to the page named in GoToPage.
        /// </summary>
        async void NavigationCommandExecute()
        {
            Analytics.TrackEvent($"{TAG}-NavigationCommandExecute");
            if (IsChoice)
            {
                string actionText = "";
                // The sheet has a cancel button and two options. Choosing Change_Amount reruns
                // validation after the popup, Cancel stops here, and Change_Payer falls through to
                // the normal GoToPage navigation.
                actionText = await UserDialogs.Instance.ActionSheetAsync(AppResources.TitleChoiceOption, AppResources.Transfer_Notify_Cancel, null, null, AppResources.Change_Payer, AppResources.Change_Amount);
                // Labels are compared in lower case, so the match does not depend on the casing of
                // the localized strings.
                if (!String.IsNullOrWhiteSpace(actionText) && actionText.ToLower() == AppResources.Change_Amount.ToLower())
                {
                    ChangeAmount();
                    return;
                }
                if(!String.IsNullOrWhiteSpace(actionText) && actionText.ToLower() == AppResources.Transfer_Notify_Cancel.ToLower())
                {
                    return;
                }
                
            }
            // The row is dropped here and read again below, so each branch works from the current
            // database contents.
            SqlData = null;
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            // With no target page, for example after a failed request, the command only hides the
            // loading dialog.
            if (string.IsNullOrEmpty(GoToPage))
            {
                UserDialogs.Instance.HideLoading();
                return;
            }
            if (!string.IsNullOrEmpty(GoToPage))
            {
                var updateDictionary = new Dictionary<string, string> {
                    { "GoToPage", GoToPage }
                };
                Analytics.TrackEvent($"{TAG}-NavigationCommandExecute-GoToPage", updateDictionary);
                Guid prepId = Guid.Parse(Preferences.Get("PreparationId", ""));
                TransactionFlow dataInDB = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
                SqlData = dataInDB;
                // The stack is captured before any navigation, so the branches that clear it
                // remove only the pages present at this moment.
                var existingPages = Navigation.NavigationStack.ToList();
                switch (GoToPage)
                {
                    // A result that cannot be corrected: the flow is reset, its stored row is
                    // deleted and the user returns to the root page.
                    case "AboutPage":
                        AppShell.SendInProcess = false;
                        AppShell.SendInProcess = false;

                        await AppShell.resetFlowToSendMoney();
                        // The row is deleted only after resetFlowToSendMoney has finished, so the
                        // reset never acts on a half-removed flow.
                        await App.TransactionFlowDatabase.Delete(SqlData);
                        if (existingPages != null)
                        {
                            foreach (var page in existingPages)//si existe la pagina en el stack la remueve de la navegacion
                            {
                                if (page != null)
                                {
                                    this.Navigation.RemovePage(page);
                                }
                            }
                        }
                        await Shell.Current.GoToAsync($"//{nameof(AboutPage)}");
                        break;
                    // Reopens the delivery selection; the page gets a true flag only for a
                    // cash-pickup transfer with delivery type "W". For example, TranTypeId equal
                    // to CashPickup with DeliveryType "W" passes true, and any other combination
                    // passes false.
                    case "CashPickupHomeDeliveryPage":
                        bool flowType = false;
                        if (SqlData != null && SqlData.TranTypeId == (int)PaymentWayEnum.CashPickup && SqlData != null && SqlData.DeliveryType.Equals("W"))
                        {
                            flowType = true;   
                        }
                        SqlData = null;
                        IsVisibleGrdPpal = false;
                        // The second constructor argument, true here and in the sibling branches,
                        // is passed by every correction page opened from this screen.
                        await Navigation.PushAsync(new CashPickupHomeDeliveryPage(flowType, true));
                        break;
                    // Lets the user choose a different recipient bank; it is reached from
                    // integrity result 2.
                    case "RecipientBankPage":
                        SqlData = null;
                        IsVisibleGrdPpal = false;
                        await Navigation.PushAsync(new RecipientBankPage(true));
                        break;
                    // Reached from integrity result 4 with one of three listed error codes; the
                    // recipient name editor opens with no preloaded data.
                    case "EditRecipientNamePage":
                        SqlData = null;
                        IsVisibleGrdPpal = false;
                        await Navigation.PushAsync(new EditRecipientNamePage(null, true, true));
                        break;
                    // Fetches the extra fields the recipient needs before opening the page, so the
                    // page starts with the server's list of requirements.
                    case "RecipientAdditionalInfoPage":
                        ValidateAdditionalRecipientInfoOutput information = new ValidateAdditionalRecipientInfoOutput();
                        try
                        {
                            // The stored row keeps the recipient details in a serialized form, and
                            // the converter turns them into objects so RecipientId can be read.
                            TransactionFlowConverted convertedData = Helpers.SQLite.TransactionFlowConverter.ConvertFrom(SqlData);
                            // Every value the request needs is checked first, and a missing one
                            // sends the user to the generic error instead of calling the API.
                            if (SqlData != null && SqlData.PreparationId != null &&
                               !String.IsNullOrWhiteSpace(SqlData.AgPayerCode) &&
                               convertedData != null && convertedData.RecipientInfo != null && convertedData.RecipientInfo.RecipientId != null)
                            {
                                // The payer code is trimmed, the recipient id is converted to an
                                // int, and the language is English only when the preference is
                                // exactly "en-US"; the default "en-MX" maps to Spanish.
                                information =
                                    await RestApiClient.RecipientsApiService
                                                       .GetValidateAdditionalRecipientInfo("YOUR_API_KEY",
                                                                                           Preferences.Get("BearerToken", ""),
                                                                                           SqlData.AgPayerCode.Trim(),
                                                                                           SqlData.TranTypeId,
                                                                                           Convert.ToInt32(convertedData.RecipientInfo.RecipientId),
                                                                                           SqlData.PreparationId.ToString(),
                                                                                           Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                            }
                            else
                            {
                                // Each string names one missing piece or is empty, so the logged
                                // reason lists only the checks that failed. For example, with a
                                // null RecipientInfo the reason reads "convertedData.RecipientInfo
                                // is null; ".
                                string reSqlData_IsNullOfEmpty = SqlData == null ? "SqlData is null; " : "";
                                string reSqlData_PreparationId_IsNullOfEmpty = SqlData != null ? String.IsNullOrWhiteSpace(SqlData.PreparationId.ToString()) ? "SqlData.PreparationId is null or empty; " : "" : "";
                                string reSqlData_AgPayerCode_IsNullOfEmpty = SqlData != null ? String.IsNullOrWhiteSpace(SqlData.AgPayerCode) ? "SqlData.AgPayerCode is null or empty; " : "" : "";
                                string reconvertedData_IsNull = convertedData == null ? "convertedData is null; " : "";
                                string reconvertedData_RecipientInfo_IsNull = convertedData != null ? convertedData.RecipientInfo == null ? "convertedData.RecipientInfo is null; " : "" : "";
                                string reconvertedData_RecipientInfo_RecipientId_IsNull = convertedData != null && convertedData.RecipientInfo != null ? convertedData.RecipientInfo.RecipientId == null ? "convertedData.RecipientInfo.RecipientId is null; " : "" : "";
                                Crashes.TrackError(new Exception($"Error ValidateWireTransferViewModel -> NavigationCommandExecute -> RecipientAdditionalInfoPage. Reason {reSqlData_IsNullOfEmpty}{reSqlData_PreparationId_IsNullOfEmpty}" +
                                                                 $"{reSqlData_AgPayerCode_IsNullOfEmpty}{reconvertedData_IsNull}{reconvertedData_RecipientInfo_IsNull}{reconvertedData_RecipientInfo_RecipientId_IsNull}"));
                                UserDialogs.Instance.HideLoading();
                                // The loading dialog is hidden before the error handler runs, so
                                // the error view is not hidden behind the spinner.
                                await HandleError.GetErrors(Navigation, AppResources.GenericUnhandledError_Label, false);
                                return;
                            }
                            // Only after a successful request is the row dropped and the error
                            // grid hidden, so a failure leaves this screen as it was.
                            SqlData = null;
                            IsVisibleGrdPpal = false;
                            await Navigation.PushAsync(new RecipientAdditionalInfoPage(AppShell.fieldsToShow, information, true, false));
                        }
                        catch (ApiException apiEx)
                        {
                            // The API error body is passed to the shared error handler, so the
                            // user sees the server's message; other exceptions below are only
                            // logged.
                            Crashes.TrackError(new Exception($"Error ValidateTransferViewModel when consume GetValidateAdditionalRecipientInfo", apiEx));
                            await HandleError.GetErrors(Navigation, apiEx.Content, false);
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                        }
                        break;
                    // Reached from integrity result 5; it lets the user pick another payment
                    // method.
                    case "SelectPaymentMethod":
                        SqlData = null;
                        IsVisibleGrdPpal = false;
                        await Navigation.PushAsync(new SelectPaymentMethodPage(true));
                        break;
                    // Reached from integrity results 1 and 7; the flow row is kept in
                    // AppShell.sqlDataBK before moving to the start of the send flow.
                    case "SendMoneyPage":
                        AppShell.sqlDataBK = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
                        // Only integrity result 7 sets this flag; the stack is then cleared and
                        // the in-process flag reset, while result 1 keeps the existing pages.
                        if (DeleteCheckpoint)
                        {
                            AppShell.SendInProcess = false;
                            if (existingPages != null)
                            {
                                foreach (var page in existingPages)//si existe la pagina en el stack la remueve de la navegacion
                                {
                                    if (page != null)
                                    {
                                        this.Navigation.RemovePage(page);
                                    }
                                }
                            }
                        }
                        // Navigates through the shell's navigation rather than this view model's,
                        // so the page is pushed even after the local stack was emptied.
                        await Shell.Current.Navigation.PushAsync(new SendMoneyPage(true, 1));
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Sends the preparation to the validation endpoint and reads three result blocks in a
        /// fixed order: integrity, then accumulators, then compliance. Integrity and accumulator
        /// failures only set state for the error view. Compliance results either push the next page
        /// at once or set state. Any exception ends in the error view, and the loading dialog is
        /// always hidden at the end.
        /// </summary>
        public async void ValidateWireTransfer()
        {
            Analytics.TrackEvent($"{TAG}-ValidateWireTransfer");
            try
            {
               // A missing or malformed PreparationId makes Guid.Parse throw, and the general
               // catch below turns that into the error view.
               Guid prepId = Guid.Parse(Preferences.Get("PreparationId", ""));
               TransactionFlow dataInDB = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
               SqlData = dataInDB;
               string BearerToken = Preferences.Get("BearerToken", "");
               var PreparationId = Preferences.Get("PreparationId", "");
               // Only the exact value "en-US" selects English; any other stored language,
               // including the default, selects Spanish.
               int lang = Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish;
               WireValidateOutput TransferResult = await RestApiClient.WireApiService.PostWireValidate("YOUR_API_KEY", BearerToken, new WireValidateInput { PreparationId = PreparationId }, lang, "2");
               // A null response shows the Response_null message in the error view and leaves the
               // navigation state unchanged.
               if (TransferResult != null)
               {
                    // The shared flags are reset first, so a passing stage does not carry flags
                    // from an earlier failed run. Each failing stage sets them again to true and
                    // 1.
                    AppShell.FromValidate = false;
                    AppShell.Level = null;
                    IsChoice = false;
                    DeleteCheckpoint = false;
                    // The full response is kept in a global for later pages, and it is cleared
                    // only on the paths that reach SummaryPage.
                    GlobalValues.WireValidateOutput = TransferResult;
                    var dic = new Dictionary<string, string>();
                    // Any non-zero integrity result stops the checks here, and accumulators and
                    // compliance are not looked at, even if they also failed.
                    if (TransferResult.IntegrityAndConsistency.ValidResult != 0)
                    {
                        AppShell.FromValidate = true;
                        AppShell.Level = 1;
                        CodeErrorMsj = "Integrity And Consistency: " + TransferResult.IntegrityAndConsistency.ErrorCode.ToString();
                        IsVisibleGrdPpal = true;
                        MessageBrokeRule = TransferResult.IntegrityAndConsistency.UserErrorMessage;
                        dic.Add("Type", "IntegrityAndConsistency");
                        dic.Add("ValidResult", TransferResult.IntegrityAndConsistency.ValidResult.ToString());
                        dic.Add("ErrorCode", TransferResult.IntegrityAndConsistency.ErrorCode);
                        Analytics.TrackEvent($"{TAG}-ValidateWireTransferDetails", dic);
                        switch (TransferResult.IntegrityAndConsistency.ValidResult)
                        {
                            // Result 1 returns to the send start unless the error code is 10794,
                            // which goes to delivery selection instead.
                            case 1:
                                IsErrorPage = false;
                                if (TransferResult.IntegrityAndConsistency.ErrorCode == "10794")
                                {
                                    GoToPage = "CashPickupHomeDeliveryPage";
                                    return;
                                }
                                DeleteCheckpoint = false;
                                GoToPage = "SendMoneyPage";
                                break;
                            // Result 2 goes to the bank page for codes 10824 or 10825, or for any
                            // transfer that is not cash pickup. For example, a cash-pickup
                            // transfer with code 10800 ends at CashPickupHomeDeliveryPage.
                            case 2:
                                IsErrorPage = false;
                                if (TransferResult.IntegrityAndConsistency.ErrorCode == "10824" || TransferResult.IntegrityAndConsistency.ErrorCode == "10825" || SqlData.TranTypeId != (int)PaymentWayEnum.CashPickup)
                                {
                                    GoToPage = "RecipientBankPage";
                                    return;
                                }
                                GoToPage = "CashPickupHomeDeliveryPage";
                                break;
                            case 3:
                                IsErrorPage = false;
                                GoToPage = "CashPickupHomeDeliveryPage";
                                break;
                            // Result 4 goes to name editing for codes 10813 to 10815, and to the
                            // additional-information page for any other code.
                            case 4:
                                IsErrorPage = false;
                                if (TransferResult.IntegrityAndConsistency.ErrorCode == "10813" ||
                                    TransferResult.IntegrityAndConsistency.ErrorCode == "10814" ||
                                    TransferResult.IntegrityAndConsistency.ErrorCode == "10815")
                                {
                                    GoToPage = "EditRecipientNamePage";
                                    return;
                                }
                                GoToPage = "RecipientAdditionalInfoPage";
                                break;
                            case 5:
                                IsErrorPage = false;
                                GoToPage = "SelectPaymentMethod";
                                break;
                            // Unlike result 1, this clears the stack on navigation, because
                            // DeleteCheckpoint is set true.
                            case 7:
                                IsErrorPage = false;
                                DeleteCheckpoint = true;
                                GoToPage = "SendMoneyPage";
                                break;
                            // Both codes leave the flow for the root page, and the AboutPage
                            // branch later deletes the stored row.
                            case 8:
                            case 500:
                                IsErrorPage = true;
                                GoToPage = "AboutPage";
                                break;
                            // Other values, including 6, set neither GoToPage nor IsErrorPage.
                            default:
                                break;
                        }
                        return;
                    }
                    // Accumulator results are checked only when integrity passed. The message
                    // shown is MessageToShow, and the error line shows the numeric result because
                    // there is no error code.
                    if (TransferResult.Accumulators.ValidResult != 0)
                    {
                        AppShell.FromValidate = true;
                        AppShell.Level = 1;
                        CodeErrorMsj = "Accumulators: " + TransferResult.Accumulators.ValidResult;
                        IsVisibleGrdPpal = true;
                        MessageBrokeRule = TransferResult.Accumulators.MessageToShow;
                        dic.Add("Type", "Accumulators");
                        dic.Add("ValidResult", TransferResult.Accumulators.ValidResult.ToString());
                        Analytics.TrackEvent($"{TAG}-ValidateWireTransferDetails", dic);
                        switch (TransferResult.Accumulators.ValidResult)
                        {
                            case 1:
                                IsErrorPage = false;
                                GoToPage = "CashPickupHomeDeliveryPage";
                                break;
                            // Result 2 is the only one that turns on IsChoice, so the user can
                            // lower the amount to the reported available amount or change the
                            // payer.
                            case 2:
                                IsChoice = true;
                                IsErrorPage = false;
                                AvailableAmount = TransferResult.Accumulators.AvailableAmount;
                                GoToPage = "CashPickupHomeDeliveryPage";
                                break;
                            default:
                                break;
                        }
                        return;
                    }
                    // Compliance is reached only when both earlier stages returned 0. Result 0
                    // goes straight to the summary, while 1 and 500 are handled below.
                    switch (TransferResult.Compliance.ValidResult)
                    {
                        case 0://success
                            GlobalValues.WireValidateOutput = null;
                            await Navigation.PushAsync(new SummaryPage());
                            break;
                        // Result 1 asks for more sender data; the error grid stays hidden because
                        // the user is moved on at once.
                        case 1:
                            dic.Add("Type", "Compliance");
                            dic.Add("ValidResult", TransferResult.Compliance.ValidResult.ToString());
                            AppShell.FromValidate = true;
                            AppShell.Level = 1;
                            // When the server sends no error code, the numeric result is shown in
                            // its place.
                            if (TransferResult.Compliance.ErrorCode != null)
                            {
                                CodeErrorMsj = "Compliance: " + TransferResult.Compliance.ErrorCode;
                                dic.Add("ErrorCode", TransferResult.Compliance.ErrorCode.ToString());
                            }
                            else
                            {
                                CodeErrorMsj = "Compliance: " + TransferResult.Compliance.ValidResult;
                            }
                            Analytics.TrackEvent($"{TAG}-ValidateWireTransferDetails", dic);
                            IsVisibleGrdPpal = false;
                            MessageBrokeRule = string.Empty;

                            // A photo-ID requirement counts only when neither PhotoIdInfo nor a
                            // positive PhotoIdRecordId is on file. For example, RequierePhotoId
                            // true with PhotoIdRecordId 42 and nothing else required leaves flag
                            // false and goes to the summary.
                            bool flag = false;
                            if ((TransferResult.Compliance.RequiereIncomeVerif == true) ||
                                             ((TransferResult.Compliance.RequierePhotoId == true) && ((String.IsNullOrEmpty(TransferResult.Compliance.PhotoIdInfo) && (TransferResult.Compliance.PhotoIdRecordId == null || TransferResult.Compliance.PhotoIdRecordId <= 0)))) ||
                                             ((TransferResult.Compliance.RequiereSs == true) ||
                                             (TransferResult.Compliance.RequireDob == true) ||
                                             (TransferResult.Compliance.RequireNationality == true) ||
                                             (TransferResult.Compliance.RequireWireAddInfo == true)))
                            {
                                flag = true;
                            }
                            // Checks run in priority order and the first match opens its page, so
                            // only one data page is opened per validation.
                            if (flag)
                            {
                                // RequirePhotoIdImage is not part of flag, so it is acted on only
                                // when another requirement already set flag.
                                if ((TransferResult.Compliance.RequirePhotoIdImage == true) && ((String.IsNullOrEmpty(TransferResult.Compliance.PhotoIdInfo) && (TransferResult.Compliance.PhotoIdRecordId == null || TransferResult.Compliance.PhotoIdRecordId <= 0))))
                                {
                                    AppShell.ShortCut = false;
                                    AppShell.RequireSendIdInfo = true;
                                    await Navigation.PushAsync(new SenderAdditionalInfoOnePage());
                                    return;
                                }
                                if ((TransferResult.Compliance.RequierePhotoId == true) && (String.IsNullOrEmpty(TransferResult.Compliance.PhotoIdInfo) && (TransferResult.Compliance.PhotoIdRecordId == null || TransferResult.Compliance.PhotoIdRecordId <= 0)))
                                {
                                    AppShell.ShortCut = false;
                                    AppShell.RequireSendIdInfo = true;
                                    await Navigation.PushAsync(new SenderAdditionalInfoOnePage());
                                    return;
                                }
                                if ((TransferResult.Compliance.RequireWireAddInfo == true))
                                {
                                    // A fresh input object is created so page two does not start
                                    // with values from an earlier send.
                                    GlobalValues.AdditionalInfoInput = new AdditionalInfoInput();
                                    AppShell.ShortCut = false;
                                    AppShell.RequireSendIdInfo = false;
                                    await Navigation.PushAsync(new SenderAdditionalInfoTwoPage(false));
                                    return;
                                }
                                if ((TransferResult.Compliance.RequiereIncomeVerif == true))
                                {
                                    AppShell.ShortCut = false;
                                    AppShell.RequireSendIdInfo = false;
                                    await Navigation.PushAsync(new SenderAdditionalInfoFivePage());
                                    return;
                                }
                                // Social security, birth date or nationality alone: the ID page asks for the
                                // birth date and goes on to the social security page.
                                AppShell.ShortCut = false;
                                AppShell.RequireSendIdInfo = true;
                                await Navigation.PushAsync(new SenderAdditionalInfoOnePage());
                                return;
                            }
                            else
                            {
                                // Every requirement is already met, so the run counts as success
                                // and goes to the summary.
                                GlobalValues.WireValidateOutput = null;
                                await Navigation.PushAsync(new SummaryPage());
                                return;
                            }
                        // Result 500 shows the server's user message in the error view and routes
                        // the navigation command back to the root page.
                        case 500:
                            dic.Add("Type", "Compliance");
                            dic.Add("ValidResult", TransferResult.Compliance.ValidResult.ToString());
                            if (TransferResult.Compliance.ErrorCode != null)
                            {
                                CodeErrorMsj = "Compliance: " + TransferResult.Compliance.ErrorCode;
                                dic.Add("ErrorCode", TransferResult.Compliance.ErrorCode.ToString());
                            }
                            else
                            {
                                CodeErrorMsj = "Compliance: " + TransferResult.Compliance.ValidResult;
                            }
                            Analytics.TrackEvent($"{TAG}-ValidateWireTransferDetails", dic);
                            IsVisibleGrdPpal = true;
                            MessageBrokeRule = TransferResult.Compliance.UserErrorMessage;
                            IsErrorPage = true;
                            GoToPage = "AboutPage";
                            break;
                        default:
                            break;
                    }
               }
               else
               {
                   // No response body: the error view shows a fixed localized message.
                   IsErrorPage = true;
                   IsVisibleGrdPpal = true;
                   MessageBrokeRule = AppResources.Response_null;
               }

            }
            catch (ApiException r)
            {
                // The API error content becomes the rule message, so the user sees the server's
                // text.
                Crashes.TrackError(r);
                IsErrorPage = true;
                IsVisibleGrdPpal = true;
                MessageBrokeRule = r.Content;
            }
            catch (Exception ex)
            {
                // For other failures the error view opens, but the rule message keeps whatever
                // value it had before.
                Crashes.TrackError(ex);
                IsErrorPage = true;
                IsVisibleGrdPpal = true;
            }
            finally
            {
                // Runs on every path, including early returns, and closes the loading dialog
                // opened in OnAppearing or ChangeAmount's caller.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Used for the accumulator choice: it opens the amount popup, waits for it to close, then
        /// runs the full validation again.
        /// </summary>
        public async void ChangeAmount()
        {
            // The popup gets the stored amounts, destination currency and flag, plus the available
            // amount reported by the accumulator check.
            await Navigation.ShowPopupAsync(new AmountPopup(SqlData.OriAmount, SqlData.DestAmount, GlobalValues.DestinyFlag, SqlData.DestCurrency, AvailableAmount));
            // ValidateWireTransfer reads the flow row from the database again, so the second
            // validation uses what is stored now and not this view model's copy.
            ValidateWireTransfer();
        }

        #endregion
    }
}
