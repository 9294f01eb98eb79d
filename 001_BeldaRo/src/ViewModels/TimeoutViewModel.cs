/*
 * Drives a password re-entry screen that signs a known user back in, using the email saved under
 * the "tempEmail" preference. The constructor builds the commands the view binds to. OnAppearing
 * loads the password rule, and OnLoginClicked posts the login and stores the resulting token and
 * flags. It then routes to a profile-edit page, the biometrics prompt or the two-factor page. Back
 * and Close either return inside the app or, when IsTimeoutVM is set, log the user out and restart
 * at AboutPage. State is shared with other screens only through Preferences, SecureStorage,
 * AppShell statics and GlobalValues.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using BeldaRo.Data;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.Senders.ProfileOutput;
using BeldaRo.Data.User.LoginInput;
using BeldaRo.Data.User.LoginOutput;
using BeldaRo.Data.User.PasswordRequirementsOutput;
using BeldaRo.Helpers;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using AppResources = BeldaRo.Localization.AppResources;
using AppCenter = Microsoft.AppCenter.AppCenter;
using Application = Xamarin.Forms.Application;
using Analytics = Microsoft.AppCenter.Analytics.Analytics;
using Crashes = Microsoft.AppCenter.Crashes.Crashes;
using CancellationTokenSource = System.Threading.CancellationTokenSource;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// View model whose bindable properties raise change notifications through SetProperty, so the
    /// view updates when they are assigned.
    /// </summary>
    public class TimeoutViewModel : BaseViewModel
    {
        /// <summary>
        /// Passed as the application token to every API call in this class:
        /// GetPasswordRequirements, PostLogin and GetProfile.
        /// </summary>
        private const string AppToken = "YOUR_APP_TOKEN";
        private bool fromTransferProcess;
        private bool isTimeoutVM;
        private string passwordEntry;
        private string titleMessage;
        /// <summary>
        /// Starts as the generic error-state text and is replaced with the incorrect-password text
        /// when a login attempt is rejected.
        /// </summary>
        private string errorMessage = AppResources.SignIn_PasswordEntry_ErrorState;
        private bool passwordHasError;
        public static string TAG = "TimeoutViewModel";
        /// <summary>
        /// The resource lookup needs a running Application, so Color.Default is used when
        /// Application.Current is null.
        /// </summary>
        private Color passwordEntryBorderColor = Application.Current != null ? (Color)Application.Current.Resources["CharcoalGray80"] : Color.Default;
        /// <summary>
        /// Sent as TermsConditions in the login request and cleared in OnDisappearing.
        /// </summary>
        private bool hasAcceptedTermns;

        public TimeoutViewModel()
        {
            // If creating a command throws, the error goes to Crashes and is not rethrown, so that
            // command and any built after it stay null.
            try
            {
                Analytics.TrackEvent(TAG + "-Constructor");
                LoginCommand = new Command(OnLoginClicked);
                HelpCommand = new Command(HelpCommandExecute);
                CloseCommand = new Command(CloseCommandExecute);
                BackCommand = new Command(BackCommandExecute);
                ForgotPasswordCommand = new Command(ForgotPasswordCommandExecute);
                TimeOutCommand = new Command(TimeOutExecute);
                // Wraps the parameterless ClickCommandExecute, so any command parameter from the
                // view is ignored.
                ClickCommand = new Command(() => { ClickCommandExecute(); });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public Command LoginCommand { get; }
        public Command HelpCommand { get; }
        public Command CloseCommand { get; }
        public Command BackCommand { get; }
        public Command ForgotPasswordCommand { get; }
        public Command TimeOutCommand { get; }

        /// <summary>
        /// Unlike the other commands this one has a setter, so it can be replaced after
        /// construction.
        /// </summary>
        public Command ClickCommand { get; set; }

        private async void ClickCommandExecute()
        {
            try
            {
                // ActionSheetAsync returns the text of the tapped button, which is matched against
                // the same three resource strings. Cancel returns the cancel text, which matches
                // no branch, so nothing opens.
                var promptResult = await UserDialogs.Instance.ActionSheetAsync(AppResources.ActionTitle,
                    AppResources.Common_Alert_CancelButton, string.Empty, default(System.Threading.CancellationToken),
                new string[] { AppResources.SignUp_ElectronicConsentLabel, AppResources.TransferSummary_UserAgreementAndTermsAndConditionsLabel, AppResources.TransferSummary_PrivacyPolicyLabel });

                if (promptResult == AppResources.SignUp_ElectronicConsentLabel)
                {
                    // The "Language" preference defaults to "en-MX". Only the exact value "en-US"
                    // selects the English page, and any other value opens the Spanish one. The
                    // same rule picks the language id for every API call below.
                    await Browser.OpenAsync(Preferences.Get("Language", "en-MX") == "en-US" ? "https://www.remitservice.example/about-us/disclosure-consent" : "https://www.remitservice.example/es/about-us/disclosure-consent", BrowserLaunchMode.SystemPreferred);
                }
                else if (promptResult == AppResources.TransferSummary_UserAgreementAndTermsAndConditionsLabel)
                {
                    await Browser.OpenAsync(Preferences.Get("Language", "en-MX") == "en-US" ? "https://www.remitservice.example/about-us/user-agreement" : "https://www.remitservice.example/es/about-us/user-agreement", BrowserLaunchMode.SystemPreferred);
                }
                else if (promptResult == AppResources.TransferSummary_PrivacyPolicyLabel)
                {
                    await Browser.OpenAsync(Preferences.Get("Language", "en-MX") == "en-US" ? "https://www.remitservice.example/about-us/privacy-policy" : "https://www.remitservice.example/es/about-us/privacy-policy", BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Declared async void, so exceptions are handled here rather than by the caller. The
        /// HideLoading call after the try block runs whether the request succeeds or throws.
        /// </summary>
        public async void OnAppearing()
        {
            Analytics.TrackEvent(TAG + "-OnAppearing");
            try
            {
                // The TitleMessage getter rebuilds this same string from "tempEmail" on every
                // read.
                TitleMessage = string.Format(AppResources.SignUp_SetPassword, Preferences.Get("tempEmail", ""));
                // The fetched regex is published on AppShell.RegExForPassword for use elsewhere. A
                // null response leaves the previous value in place.
                PasswordRequirementsOutput Input = await UserApiService.GetPasswordRequirements(AppToken, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                if (Input != null)
                {
                    AppShell.RegExForPassword = Input.PasswordRegEx;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            UserDialogs.Instance.HideLoading();
        }

        public String TitleMessage
        {
            // Formats the title from the stored email each time it is read, and returns an empty
            // string if formatting throws.
            get
            {
                try
                {
                    String tempMail = "";
                    tempMail = Preferences.Get("tempEmail", "");
                    return String.Format(AppResources.SignUp_SetPassword, tempMail);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    return string.Empty;
                }
            }
            set => SetProperty(ref titleMessage, value);
        }

        public bool FromTransferProcess
        {
            get => fromTransferProcess;
            set => SetProperty(ref fromTransferProcess, value);
        }
        public bool IsTimeoutVM
        {
            get => isTimeoutVM;
            set => SetProperty(ref isTimeoutVM, value);
        }

        /// <summary>
        /// Clears the typed password, the error flag and the terms acceptance, so the next visit
        /// starts blank. ErrorMessage and the border colour are left as they are.
        /// </summary>
        internal void OnDisappearing()
        {
            Analytics.TrackEvent(TAG + "-OnDisappearing");
            PasswordEntry = string.Empty;
            PasswordHasError = false;
            HasAcceptedTermns = false;
        }

        public async void ForgotPasswordCommandExecute(object obj)
        {
            try
            {
                await Navigation.PushAsync(new ResetPasswordPage(false));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }

        /// <summary>
        /// Shares its navigation logic with CloseCommandExecute. This version also hides the
        /// loading indicator at the end of the successful path.
        /// </summary>
        public async void BackCommandExecute(object obj)
        {
            Analytics.TrackEvent(TAG + "-CloseCommandExecute");
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // Outside the timeout case, a transfer flow is reset and SendMoneyPage is pushed.
                // Otherwise the app goes up one level with the relative route "..".
                if (IsTimeoutVM == false)
                {
                    if (FromTransferProcess)
                    {
                        await AppShell.resetFlowToSendMoney();
                        await Shell.Current.Navigation.PushAsync(new SendMoneyPage());
                    }
                    else
                    {
                        await Shell.Current.GoToAsync("..");
                    }
                }
                else
                {
                    // In the timeout case the user is logged out, both in memory and in
                    // Preferences, before the navigation stack is cleared.
                    AppShell.IsLogged = false;
                    Preferences.Set("IsLogged", false);
                    // ToList takes a snapshot because RemovePage changes NavigationStack, which
                    // cannot be enumerated while it is being modified.
                    foreach (var page in Navigation.NavigationStack.ToList())
                    {
                        if (page != null)
                            Navigation.RemovePage(page);
                    }
                    // The absolute "//" route resets the Shell to AboutPage instead of pushing it
                    // on top of the cleared stack.
                    await Shell.Current.GoToAsync($"//{nameof(AboutPage)}");
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }


        }

        public async void CloseCommandExecute(object obj)
        {
            Analytics.TrackEvent(TAG + "-CloseCommandExecute");
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // The same branching as in BackCommandExecute: navigate inside the app, or log out
                // and reset to AboutPage.
                if (IsTimeoutVM == false)
                {
                    if (FromTransferProcess)
                    {
                        await AppShell.resetFlowToSendMoney();
                        await Shell.Current.Navigation.PushAsync(new SendMoneyPage());
                    }
                    else
                    {
                        await Shell.Current.GoToAsync("..");
                    }
                }
                else
                {
                    AppShell.IsLogged = false;
                    Preferences.Set("IsLogged", false);
                    foreach (var page in Navigation.NavigationStack.ToList())
                    {
                        if (page != null)
                            Navigation.RemovePage(page);
                    }
                    await Shell.Current.GoToAsync($"//{nameof(AboutPage)}");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        public void HelpCommandExecute(object obj)
        {
            Analytics.TrackEvent(TAG + "-HelpCommandExecute");
            try
            {
                // Shows HelpPopUp over the current page; a failure is only reported to Crashes.
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Validates the entry, posts the login with a 90-second limit, then splits on whether a
        /// token came back. Most successful paths return before the final HideLoading.
        /// </summary>
        public async void OnLoginClicked(object obj)
        {
            Analytics.TrackEvent(TAG + "-OnLoginClicked");
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // An empty password shows an alert and sends no request. A non-empty password with
                // PasswordHasError set skips straight to the final HideLoading.
                if (string.IsNullOrEmpty(PasswordEntry))
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.Pending_InfoRequired, "Error", "Ok");
                }
                else if (!PasswordHasError)
                {
                    try
                    {
                        // The device id is saved in GlobalValues and sent with the login request.
                        string deviceId = CrossDeviceInfo.Current.Id;
                        GlobalValues.DeviceId = deviceId;
                        var email = Preferences.Get("tempEmail", "");
                        LoginInput loginInput = new LoginInput()
                        {
                            Username = Preferences.Get("tempEmail", ""),
                            Password = PasswordEntry,
                            DeliveryMethod = "EMAIL",
                            DeviceId = deviceId,
                            TermsConditions = HasAcceptedTermns
                        };
                        var values = JsonConvert.SerializeObject(loginInput);
                        // After 90 seconds the token cancels the request. The resulting
                        // exception's message is then checked in the inner catch to offer a retry.
                        CancellationTokenSource cts = new CancellationTokenSource();
                        cts.CancelAfter(TimeSpan.FromSeconds(90));
                        var token = cts.Token;
                        LoginOutput loginOutput = await UserApiService.PostLogin(loginInput, AppToken, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish, token);

                        // A null response does nothing here and falls through to the final
                        // HideLoading.
                        if (loginOutput != null)
                        {
                            // A non-empty token means the user is signed in. An empty token leads
                            // to the else branch, which stores TransactionId and pushes
                            // TwoFactorPage for a second step.
                            if (!string.IsNullOrEmpty(loginOutput.Token))
                            {
                                GlobalValues.IsLogIn = true;
                                // The token is stored with a "bearer " prefix and sent as-is to
                                // GetProfile below. It is marked valid for 30 minutes from the
                                // local time; for example, a login at 10:00 is valid to 10:30.
                                Preferences.Set("BearerToken", "bearer " + loginOutput.Token);
                                Preferences.Set("BearerTokenValidFrom", DateTime.Now);
                                Preferences.Set("BearerTokenValidTo", DateTime.Now.AddMinutes(30));
                                Preferences.Set("WebAgentUserId", loginOutput.UserProfile.WebAgentUserId);
                                AppShell.IsLogged = true;
                                Preferences.Set("IsLogged", true);
                                // The password is kept in SecureStorage under "tempPassword". The
                                // two-factor branch stores it the same way.
                                await SecureStorage.SetAsync("tempPassword", PasswordEntry);
                                var preparationId = Preferences.Get("PreparationId", "");
                                var tempEmail = Preferences.Get("tempEmail", "");

                                var _biometricsEmail = Preferences.Get("biometricsEmail", "");

                                // When the signed-in email differs from the one biometrics were
                                // set up for, that email becomes the biometrics email and the
                                // biometrics flags are cleared, so biometrics must be enabled
                                // again for the new account. "BiometricsAskBefore" is reset only
                                // on Android, while "BiometricsAskBeforeiOS" is reset on every
                                // platform.
                                if (Preferences.Get("tempEmail", "") != Preferences.Get("biometricsEmail", ""))
                                {
                                    Preferences.Set("biometricsEmail", tempEmail);
                                    Preferences.Set("HasActiveBiometrics", false);
                                    Preferences.Set("HasActiveBiometricsIOS", false);

                                    if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.Android)
                                    { 
                                        Preferences.Set("BiometricsAskBefore", false);
                                    }
                                    Preferences.Set("BiometricsAskBeforeiOS", false);
                                }


                                // Uses the bearer token stored just above, so this call has to
                                // come after the Preferences writes.
                                ProfileOutput profileOutput = await SendersApiService.GetProfile(AppToken, Preferences.Get("BearerToken", ""), CrossDeviceInfo.Current.Id, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                AppShell.AllowNotifications = profileOutput.AllowNotifications;
                                // In a transfer flow the profile is checked in order: name, then
                                // address, then phone. The first incomplete part pushes its edit
                                // page. A field counts as missing when it is null, empty, or
                                // "unknown" in any letter case; "UNKNOWN", for example, lowercases
                                // to "unknown".
                                if (FromTransferProcess)
                                {
                                    if (string.IsNullOrEmpty(profileOutput.FirstName) || profileOutput.FirstName.ToLower().Equals("unknown") || string.IsNullOrEmpty(profileOutput.Last1) || profileOutput.Last1.ToLower().Equals("unknown"))
                                    {
                                        // A blank or whitespace Last2 is normalized to an empty
                                        // string before the profile is handed to the edit page.
                                        if (string.IsNullOrWhiteSpace(profileOutput.Last2))
                                        {
                                            profileOutput.Last2 = string.Empty;
                                        }

                                        // Set before each edit page is pushed, so the edit pages
                                        // see the account as existing.
                                        GlobalValues.IsNotNewAccount = true;
                                        await Navigation.PushAsync(new EditSenderNamePage(profileOutput, false));
                                        return;
                                    }
                                    else if (string.IsNullOrEmpty(profileOutput.Address) || profileOutput.Address.ToLower().Equals("unknown") || string.IsNullOrEmpty(profileOutput.City) || profileOutput.City.ToLower().Equals("unknown") || string.IsNullOrEmpty(profileOutput.State) || profileOutput.State.ToLower().Equals("unknown") || string.IsNullOrEmpty(profileOutput.Zip) || profileOutput.Zip.ToLower().Equals("unknown"))
                                    {
                                        if (string.IsNullOrWhiteSpace(profileOutput.Last2))
                                        {
                                            profileOutput.Last2 = string.Empty;
                                        }

                                        GlobalValues.IsNotNewAccount = true;
                                        await Navigation.PushAsync(new EditSenderAddressPage(profileOutput, false));
                                        return;
                                    }
                                    else if (string.IsNullOrEmpty(profileOutput.Phone) || profileOutput.Phone.ToLower().Equals("unknown"))
                                    {
                                        if (string.IsNullOrWhiteSpace(profileOutput.Last2))
                                        {
                                            profileOutput.Last2 = string.Empty;
                                        }

                                        GlobalValues.IsNotNewAccount = true;
                                        await Navigation.PushAsync(new EditSenderPhoneSecondStepPage(profileOutput, false));
                                        return;
                                    }
                                    else
                                    {
                                        // With a complete profile, the biometrics prompt is shown
                                        // with the route suffix "true". Outside the transfer flow
                                        // the suffix is "false".
                                        Biometrics.BiometricUtils.AskBiometricAccess("TimeOutPage/true");
                                        return;
                                    }
                                }
                                else
                                {
                                    Biometrics.BiometricUtils.AskBiometricAccess("TimeOutPage/false");
                                    return;
                                }
                            }
                            else
                            {
                                // TransactionId is stored as a string under "tempTransactionId"
                                // before TwoFactorPage is pushed.
                                Preferences.Set("tempTransactionId", loginOutput.TransactionId.ToString());
                                await SecureStorage.SetAsync("tempPassword", PasswordEntry);
                                var tempEmail = Preferences.Get("tempEmail", "");
                                var _biometricsEmail = Preferences.Get("biometricsEmail", "");
                                if (Preferences.Get("tempEmail", "") != Preferences.Get("biometricsEmail", ""))
                                {
                                    Preferences.Set("biometricsEmail", tempEmail);
                                    Preferences.Set("HasActiveBiometrics", false);
                                    Preferences.Set("HasActiveBiometricsIOS", false);

                                    if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.Android)
                                    {
                                        Preferences.Set("BiometricsAskBefore", false);
                                    }

                                    Preferences.Set("BiometricsAskBeforeiOS", false);
                                }
                                await Navigation.PushAsync(new TwoFactorPage(false));
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are split by message. Cancellation and no-such-host messages,
                        // which cover the 90-second timeout and lost connectivity, go to the retry
                        // alert. Any other exception is treated as a wrong password: the error
                        // text is set and the border is coloured with the "Monza" resource.
                        Crashes.TrackError(ex);
                        if (!ex.Message.Contains(SomethingWentWrongAlertHelper.TaskWasCanceledError) &&
                            !ex.Message.Contains(SomethingWentWrongAlertHelper.TaskWasCanceledError2) &&
                            !ex.Message.Contains(SomethingWentWrongAlertHelper.NoSuchHostIsKnow))
                        {
                            ErrorMessage = AppResources.SignIn_Incorrect_Password;
                            PasswordHasError = true;
                            PasswordEntryBorderColor = (Color)Application.Current.Resources["Monza"];
                            UserDialogs.Instance.HideLoading();
                            return;
                        }
                        else
                        {
                            // If the user chooses to retry, OnLoginClicked is called again with
                            // the same parameter. It is not awaited, and the loading indicator is
                            // hidden first because the new call shows it again. If the user
                            // declines, the method ends at the final HideLoading.
                            bool _isTrySomethingAgain = await SomethingWentWrongAlertHelper.SomethigWentWrongAlert(ex);
                            if (_isTrySomethingAgain)
                            {
                                UserDialogs.Instance.HideLoading();
                                OnLoginClicked(obj);
                                return;
                            }
                        }
                    }
                }
                // Reached after the empty-password alert, when the error flag is set, on a null
                // response, or after a declined retry.
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        public String ErrorMessage
        {
            get => errorMessage;
            set => SetProperty(ref errorMessage, value);
        }
        public String PasswordEntry
        {
            get => passwordEntry;
            set => SetProperty(ref passwordEntry, value);
        }
        public bool PasswordHasError
        {
            get => passwordHasError;
            set => SetProperty(ref passwordHasError, value);
        }
        /// <summary>
        /// The getter only returns the field. It shows the default colour until a failed login sets
        /// "Monza", and OnDisappearing does not reset it.
        /// </summary>
        public Color PasswordEntryBorderColor
        {
            get
            {
                try
                {
                    return passwordEntryBorderColor;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    return Color.Default;
                }
            }
            set => SetProperty(ref passwordEntryBorderColor, value);
        }

        public async void TimeOutExecute(object obj)
        {
        }

        /// <summary>
        /// Bound to the terms checkbox. Its value is sent as TermsConditions with the next login
        /// and reset to false when the page disappears.
        /// </summary>
        public bool HasAcceptedTermns
        {
            get => hasAcceptedTermns;
            set => SetProperty(ref hasAcceptedTermns, value);
        }

    }
}
