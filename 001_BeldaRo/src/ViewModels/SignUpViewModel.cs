/*
 * Drives the first sign-up screen. It loads the server's password pattern, checks the password
 * pair and the terms locally and then on the server, stores the new sender in the local
 * transfer-flow table, and moves on to the name step. NextCommandExecute is the main path: local
 * checks, then ValidatePassword, then SaveSender, then navigation, and each stage stops the chain
 * when it fails. Next checks against whatever AppShell.RegExForPassword holds, so the server's
 * pattern applies only once PasswordRequirements has stored it. Every handler is async void and
 * catches its own exceptions, reporting them to App Center.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BeldaRo.Data;
using BeldaRo.Data.Senders.ProfileOutput;
using BeldaRo.Data.SQLite;
using BeldaRo.Data.User.PasswordRequirementsOutput;
using BeldaRo.Data.User.ValidateRegistrationInput;
using BeldaRo.Extensions;
using BeldaRo.Localization;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Refit;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using static BeldaRo.Data.RestApiClient;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// View model of the first sign-up step: password, confirmation and terms. Next keeps the
    /// e-mail, password, device and terms in the transfer row's SenderInfo, which the name,
    /// address and phone steps read, and opens EditSenderNamePage.
    /// </summary>
    public class SignUpViewModel : BaseViewModel
    {
        /// <summary>
        /// Sent as the token argument on both UserApiService calls below.
        /// </summary>
        private const string AppToken = "YOUR_APP_TOKEN";
        /// <summary>
        /// Prefix for analytics event names, for example "SignUpViewModel-OnAppearing".
        /// </summary>
        public static string TAG = "SignUpViewModel";
        private bool fromTransferProcess;
        private string passwordEntry;
        private string passwordConfirmEntry;
        private bool passwordHasError;
        private bool passwordconfirmHasError;
        private bool hasAcceptedTermns;
        private bool isVisibleENGAgreements;
        private string titleMessage;

        public Command BackCommand { get; }
        public Command CloseCommand { get; }
        public Command HelpCommand { get; }
        public Command NextCommand { get; }
        public Command ClickCommand { get; }

        public SignUpViewModel()
        {
            // Each command wraps an async void method, so Execute returns before the work
            // finishes. Nothing awaits these methods, so each one catches its own exceptions.
            BackCommand = new Command(() => BackCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            HelpCommand = new Command(() => HelpCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            ClickCommand = new Command(() => ClickCommandExecute());
        }

        public bool FromTransferProcess
        {
            get => fromTransferProcess;
            set => SetProperty(ref fromTransferProcess, value);
        }

        public string PasswordEntry
        {
            get => passwordEntry;
            set => SetProperty(ref passwordEntry, value);
        }

        public string PasswordConfirmEntry
        {
            get => passwordConfirmEntry;
            set => SetProperty(ref passwordConfirmEntry, value);
        }

        public bool PasswordHasError
        {
            get => passwordHasError;
            set => SetProperty(ref passwordHasError, value);
        }

        public bool PasswordconfirmHasError
        {
            get => passwordconfirmHasError;
            set => SetProperty(ref passwordconfirmHasError, value);
        }

        public bool HasAcceptedTermns
        {
            get => hasAcceptedTermns;
            set => SetProperty(ref hasAcceptedTermns, value);
        }

        /// <summary>
        /// True when the app is in Spanish, where the agreements are only available in English.
        /// </summary>
        public bool IsVisibleENGAgreements
        {
            get => isVisibleENGAgreements;
            set => SetProperty(ref isVisibleENGAgreements, value);
        }

        public string TitleMessage
        {
            get => titleMessage;
            set => SetProperty(ref titleMessage, value);
        }

        public void OnAppearing()
        {
            Analytics.TrackEvent(TAG + "-OnAppearing");
            // Hides any loading dialog still showing when the page appears, including on return
            // from a later page.
            UserDialogs.Instance.HideLoading();
        }

        public void OnDisappearing()
        {
            Analytics.TrackEvent(TAG + "-OnDisappearing");
        }

        /// <summary>
        /// Reads the backend's password rule into AppShell.RegExForPassword, which the page checks
        /// the entries against.
        /// </summary>
        public async void PasswordRequirements()
        {
            try
            {
                // The language is English only when the stored preference is exactly "en-US". Any
                // other value, including the "en-MX" default used when none is stored, asks for
                // Spanish text.
                PasswordRequirementsOutput requirements = await UserApiService.GetPasswordRequirements(AppToken, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                // A null or blank pattern leaves the existing AppShell.RegExForPassword untouched,
                // so a failed or empty reply never clears the rule.
                if (requirements != null && !string.IsNullOrWhiteSpace(requirements.PasswordRegEx))
                {
                    AppShell.RegExForPassword = requirements.PasswordRegEx;
                }
            }
            catch (Exception ex)
            {
                // Failures are only reported, not shown, and the page keeps working with the
                // previous pattern.
                Crashes.TrackError(ex);
            }
        }

        public async void BackCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-BackCommandExecute");
            try
            {
                // ".." pops one page off the Shell stack.
                await Shell.Current.GoToAsync("..");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Inside the transfer flow this restarts Send money; otherwise it leaves the sign-up pages.
        /// </summary>
        public async void CloseCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-CloseCommandExecute");
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                if (FromTransferProcess)
                {
                    await AppShell.resetFlowToSendMoney();
                    await Shell.Current.Navigation.PushAsync(new SendMoneyPage());
                }
                else
                {
                    // "../.." goes back two levels, past this page and the one before it.
                    await Shell.Current.GoToAsync("../..");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // This sits outside the try, so the loading dialog closes whether navigation succeeded
            // or threw.
            UserDialogs.Instance.HideLoading();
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

        /// <summary>
        /// Legal documents, as on the password page.
        /// </summary>
        private async void ClickCommandExecute()
        {
            try
            {
                var english = Preferences.Get("Language", "en-MX") == "en-US";
                // The action sheet returns the chosen button's text, so the result is matched
                // against the same resource strings. Cancel or dismissal matches none of them and
                // opens nothing.
                var promptResult = await UserDialogs.Instance.ActionSheetAsync(AppResources.ActionTitle,
                    AppResources.Common_Alert_CancelButton, string.Empty, default(System.Threading.CancellationToken),
                    new string[] { AppResources.SignUp_ElectronicConsentLabel, AppResources.TransferSummary_UserAgreementAndTermsAndConditionsLabel, AppResources.TransferSummary_PrivacyPolicyLabel });

                if (promptResult == AppResources.SignUp_ElectronicConsentLabel)
                {
                    // Each document opens in the system's preferred browser, with the English or
                    // Spanish page chosen by the flag above.
                    await Browser.OpenAsync(english ? "https://www.remitservice.example/about-us/disclosure-consent" : "https://www.remitservice.example/es/about-us/disclosure-consent", BrowserLaunchMode.SystemPreferred);
                }
                else if (promptResult == AppResources.TransferSummary_UserAgreementAndTermsAndConditionsLabel)
                {
                    await Browser.OpenAsync(english ? "https://www.remitservice.example/about-us/user-agreement" : "https://www.remitservice.example/es/about-us/user-agreement", BrowserLaunchMode.SystemPreferred);
                }
                else if (promptResult == AppResources.TransferSummary_PrivacyPolicyLabel)
                {
                    await Browser.OpenAsync(english ? "https://www.remitservice.example/about-us/privacy-policy" : "https://www.remitservice.example/es/about-us/privacy-policy", BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void NextCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-NextCommandExecute");
            try
            {
                // Only the password is trimmed here. The confirmation is trimmed at the
                // comparison, so " abc1 " and "abc1" count as a match.
                var password = PasswordEntry?.Trim();
                // The untrimmed confirmation is checked for null or empty here, before Trim is
                // called on it below. A confirmation of only spaces passes this check and then
                // fails the match check.
                if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(PasswordConfirmEntry))
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.Pending_InfoRequired, "Error", "Ok");
                    return;
                }
                // The checks run in a fixed order: filled, pattern, match, terms. The first
                // failure shows its alert and returns, so one tap yields at most one alert.
                if (!password.IsValid(AppShell.RegExForPassword))
                {
                    PasswordHasError = true;
                    await UserDialogs.Instance.AlertAsync(AppResources.SignIn_PasswordEntry_ErrorState, "Error", "Ok");
                    return;
                }
                if (!password.Equals(PasswordConfirmEntry.Trim()))
                {
                    PasswordconfirmHasError = true;
                    await UserDialogs.Instance.AlertAsync(AppResources.SignUp_PasswordDontMatch, "Error", "Ok");
                    return;
                }
                if (!HasAcceptedTermns)
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.SignIn_Inaccept_agreements, "Error", "Ok");
                    return;
                }

                // Server validation runs only after every local check passes. The loading dialog
                // opened here is closed on a false result or in the catch.
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                if (!await ValidatePassword(password))
                {
                    UserDialogs.Instance.HideLoading();
                    return;
                }

                // Builds the sender from the tempEmail preference, the trimmed password, this
                // device's id and the terms flag. DefaultLanguageId follows the same en-US rule as
                // the API calls.
                var sender = new ProfileOutput
                {
                    Email = Preferences.Get("tempEmail", ""),
                    Password = password,
                    DeviceId = CrossDeviceInfo.Current.Id,
                    AgreedTermsAndConditions = HasAcceptedTermns,
                    DefaultLanguageId = Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish
                };
                // Awaited before the flags and navigation, so a storage failure jumps to the catch
                // and the name page never opens.
                await SaveSender(sender);

                // The two global flags are set together to opposite values, marking the session as
                // a new registration.
                GlobalValues.IsNewAccount = true;
                GlobalValues.IsNotNewAccount = false;
                Analytics.TrackEvent("Registrations");
                // The same sender object goes to the name page as well as into the stored row.
                await Navigation.PushAsync(new EditSenderNamePage(sender, false));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Asks the backend to check the password and the terms only; the other fields are sent
        /// empty, as the name step does for its own fields.
        /// </summary>
        private async Task<bool> ValidatePassword(string password)
        {
            try
            {
                var validators = new ValidateRegistrationInput
                {
                    Password = password,
                    TermsAndConditions = HasAcceptedTermns,
                    FirstName = string.Empty,
                    LastName = string.Empty,
                    SecondLastName = string.Empty,
                    Address = string.Empty,
                    City = string.Empty,
                    State = string.Empty,
                    Zip = string.Empty,
                    Phone = string.Empty
                };
                var validResult = await UserApiService.PostValidateRegistration(validators, AppToken, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                // A null response counts as failure, as does ValidationsOk being false. Only an
                // ApiException passes the server's errors on; other exceptions reach
                // NextCommandExecute's catch.
                return validResult != null && validResult.ValidationsOk;
            }
            catch (ApiException ex)
            {
                Crashes.TrackError(ex);
                // Loading is hidden before the error body is passed to HandleError.GetErrors along
                // with this page's navigation.
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, ex.Content);
                return false;
            }
        }

        /// <summary>
        /// Keeps one transfer row, keyed by the stored PreparationId, holding the new sender.
        /// </summary>
        private async Task SaveSender(ProfileOutput sender)
        {
            // The preparation id stored in preferences keys the row. Guid.Parse throws on a value
            // that is not a GUID, and NextCommandExecute's catch then reports it.
            Guid prepId = Guid.Parse(Preferences.Get("PreparationId", ""));
            var sqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
            if (sqlData != null)
            {
                // When a row exists, only SenderInfo is replaced; other columns and any other rows
                // stay as they are.
                sqlData.SenderInfo = JsonConvert.SerializeObject(sender);
                await App.TransactionFlowDatabase.Update(sqlData);
                return;
            }

            // When no row has this id, every row is deleted first, so after the insert the table
            // holds exactly this one row.
            foreach (var row in await App.TransactionFlowDatabase.Get())
            {
                await App.TransactionFlowDatabase.Delete(row);
            }
            await App.TransactionFlowDatabase.Insert(new TransactionFlow
            {
                PreparationId = prepId,
                SenderInfo = JsonConvert.SerializeObject(sender)
            });
        }
    }
}
