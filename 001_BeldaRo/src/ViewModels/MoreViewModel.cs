/*
 * Backs a settings-style screen whose bound commands open popups, pages and localized web pages,
 * sign the user out and delete the account. The constructor wires each command to its handler and
 * reads the global update flag once. Biometric login is managed through the HasActiveBiometrics
 * property: the view sets it, and its setter calls SetLogicBiometric, which copies or clears
 * stored credentials and preference flags. UpdateTypeBiometric refreshes the login and biometric
 * state and the label for the biometric kind. Sign-out and account deletion both end in
 * ClearSessionAsync, which empties the navigation stack, resets session state and routes to the
 * about page.
 */
using Acr.UserDialogs;
using BeldaRo.Data;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Helpers;
using BeldaRo.Localization;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.DeviceInfo;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    public class MoreViewModel : BaseViewModel
    {
        /// <summary>
        /// Used as the prefix for analytics event names, so DeleteAccountCommandExecute logs
        /// "MoreViewModel-DeleteAccountCommandExecute".
        /// </summary>
        public static string TAG = "MoreViewModel";

        public MoreViewModel()
        {
            ManageProfileCommand = new Xamarin.Forms.Command(() => ManageProfileCommandExecute());
            ManagePaymentsCommand = new Xamarin.Forms.Command(() => ManagePaymentsCommandExecute());
            ResetPasswordCommand = new Xamarin.Forms.Command(() => ResetPasswordCommandExecute());
            SignOutCommand = new Xamarin.Forms.Command(() => SignOutCommandExecute());

            SecurityTipsCommand = new Xamarin.Forms.Command(() => SecurityTipsCommandExecute());
            AgreementCommand = new Xamarin.Forms.Command(() => AgreementCommandExecute());
            DisclosureCommand = new Xamarin.Forms.Command(() => DisclosureCommandExecute());
            PrivacyCommand = new Xamarin.Forms.Command(() => PrivacyCommandExecute());
            LegalNoticesCommand = new Xamarin.Forms.Command(() => LegalNoticesCommandExecute());
            AcknowledgementCommand = new Xamarin.Forms.Command(() => AcknowledgementCommandExecute());
            ChatCommand = new Xamarin.Forms.Command(() => ChatCommandExecute());
            HelpCommand = new Xamarin.Forms.Command(() => HelpCommandExecute());
            // These two handlers return Task and are awaited inside the lambda, unlike the others,
            // which are async void methods called directly.
            DeleteAccountCommand = new Xamarin.Forms.Command(async () => await DeleteAccountCommandExecute());
            UpdateAppCommand = new Xamarin.Forms.Command(async () => await UpdateApp());
            // Runs only once, at construction, so a later change to GlobalValues.IsUpdateAvailable
            // is not shown until a new view model is created.
            VerifyUpdateVersion();
        }

        private void VerifyUpdateVersion()
        {
            if (GlobalValues.IsUpdateAvailable)
            {
                HasUpdateAvailable = true;
                // VersionUpdate is filled in only when an update exists; when there is none, it
                // keeps its previous value and only the flag is cleared.
                VersionUpdate = string.Format(AppResources.Version_Update, GlobalValues.UpdateVersionNumber);
            }
            else
            {
                HasUpdateAvailable = false;
            }
        }

        private async Task UpdateApp()
        {
            await OpenStore.OpenStoreForUpdate();
        }

        public Command ManageProfileCommand { get; set; }
        public Command ManagePaymentsCommand { get; set; }
        public Command ResetPasswordCommand { get; set; }
        public Command SignOutCommand { get; set; }
        public Command SecurityTipsCommand { get; set; }
        public Command AgreementCommand { get; set; }
        public Command DisclosureCommand { get; set; }
        public Command PrivacyCommand { get; set; }
        public Command LegalNoticesCommand { get; set; }
        public Command AcknowledgementCommand { get; set; }
        public Command ChatCommand { get; set; }
        public Command HelpCommand { get; set; }
        public Command DeleteAccountCommand { get; set; }
        public Command UpdateAppCommand { get; set; }

        public string Build
        {
            get => build;
            set => SetProperty(ref build, value);
        }

        public string Version
        {
            get => version;
            set => SetProperty(ref version, value);
        }

        public bool IsUserLogged
        {
            get => isUserLogged;
            set => SetProperty(ref isUserLogged, value);
        }

        public bool HasAvailableBiometrics
        {
            get => hasAvailableBiometrics;
            set => SetProperty(ref hasAvailableBiometrics, value);
        }

        public string BiometricType
        {
            get => biometricType;
            set => SetProperty(ref biometricType, value);
        }

        public string TypeString
        {
            get { return typeString; }
            set { SetProperty(ref typeString, value); }
        }

        /// <summary>
        /// The setter calls SetLogicBiometric on every assignment, not only when the value changes,
        /// so loading the saved flag in UpdateTypeBiometric also runs the enable or disable logic.
        /// </summary>
        public bool HasActiveBiometrics
        {
            get => hasActiveBiometrics;
            set
            {
                SetProperty(ref hasActiveBiometrics, value);
                SetLogicBiometric(value);
            }
        }

        /// <summary>
        /// Backed by updateVersion, a different field from the one behind VersionUpdate, which
        /// VerifyUpdateVersion fills.
        /// </summary>
        public string UpdateVersionPopup
        {
            get { return updateVersion; }
            set { SetProperty(ref updateVersion, value); }
        }

        public bool HasUpdateAvailable
        {
            get { return hasUpdateAvailable; }
            set { SetProperty(ref hasUpdateAvailable, value); }
        }

        public string VersionUpdate
        {
            get { return versionUpdate; }
            set { SetProperty(ref versionUpdate, value); }
        }

        /// <summary>
        /// Both values are read from VersionTracking when the instance is created.
        /// </summary>
        private string build = VersionTracking.CurrentBuild;
        private string version = VersionTracking.CurrentVersion;
        private bool isUserLogged;
        private bool hasAvailableBiometrics;
        private string biometricType;
        private string typeString = string.Empty;
        private bool hasActiveBiometrics;
        private string updateVersion;
        private bool hasUpdateAvailable;
        private string versionUpdate;

        /// <summary>
        /// Called from the HasActiveBiometrics setter; as async void, its awaits finish after the
        /// setter has already returned.
        /// </summary>
        public async void SetLogicBiometric(bool value)
        {
            if (value)
            {
                // Passes false here but true in UpdateTypeBiometric, so the check that enables
                // biometrics and the check that shows the option may disagree.
                bool isAvailableBiometrics = await CrossFingerprint.Current.IsAvailableAsync(false);
                if (isAvailableBiometrics)
                {
                    // Reads credentials kept under temporary keys and copies them to the biometric
                    // keys below; an empty email is used if none was saved.
                    var tempEmail = Preferences.Get("tempEmail", "");
                    var tempPassword = await SecureStorage.GetAsync("tempPassword");

                    // Credentials are copied only when biometrics were not already on and the
                    // shell reports a logged-in user; otherwise the stored biometric data stays
                    // unchanged.
                    if (!Preferences.Get("HasActiveBiometrics", false))
                    {
                        if (AppShell.IsLogged)
                        {
                            Preferences.Set("biometricsEmail", tempEmail);
                            Biometrics.BiometricUtils.StoreBiometricsPassword(tempPassword);
                            Preferences.Set("HasActiveBiometrics", true);
                            // Sets both the general flag and the iOS-specific flag, while turning
                            // biometrics off clears the iOS flag only when BiometricsAskBefore is
                            // set.
                            Preferences.Set("HasActiveBiometricsIOS", true);
                        }
                    }
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.PermissionFrom_Settings, AppResources.Warning, "OK");
                    // Resetting the property runs the setter again with false, which calls this
                    // method with false. For example, when biometrics are unavailable: this line
                    // runs, then "HasActiveBiometrics" is stored as false, and
                    // "HasActiveBiometricsIOS" is also cleared if BiometricsAskBefore is true.
                    HasActiveBiometrics = false;
                }
            }
            else
            {
                // Turning the switch off keeps the saved biometric email and password; only the
                // flags are cleared.
                Preferences.Set("HasActiveBiometrics", false);

                if (Preferences.Get("BiometricsAskBefore", false))
                {
                    Preferences.Set("HasActiveBiometricsIOS", false);
                }
            }
        }

        public async void HelpCommandExecute()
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

        public async void LegalNoticesCommandExecute()
        {
            try
            {
                // Only a stored language of exactly "en-US" picks the English page. Any other
                // value, including the "en-MX" default used when nothing is stored, opens the
                // localized path. The four handlers below follow the same rule.
                await Browser.OpenAsync(Preferences.Get("Language", "en-MX") == "en-US" ? "https://www.sendmoney.example/about-us/legal-notices" : "https://www.sendmoney.example/es/about-us/legal-notices", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void PrivacyCommandExecute()
        {
            try
            {
                await Browser.OpenAsync(Preferences.Get("Language", "en-MX") == "en-US" ? "https://www.sendmoney.example/about-us/privacy-policy" : "https://www.sendmoney.example/es/about-us/privacy-policy", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void DisclosureCommandExecute()
        {
            try
            {
                await Browser.OpenAsync(Preferences.Get("Language", "en-MX") == "en-US" ? "https://www.sendmoney.example/about-us/disclosure-consent" : "https://www.sendmoney.example/es/about-us/disclosure-consent", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void SecurityTipsCommandExecute()
        {
            try
            {
                await Browser.OpenAsync(Preferences.Get("Language", "en-MX") == "en-US" ? "https://www.sendmoney.example/about-us/security-tips" : "https://www.sendmoney.example/es/about-us/security-tips", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void AgreementCommandExecute()
        {
            try
            {
                await Browser.OpenAsync(Preferences.Get("Language", "en-MX") == "en-US" ? "https://www.sendmoney.example/about-us/user-agreement" : "https://www.sendmoney.example/es/about-us/user-agreement", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void SignOutCommandExecute()
        {
            try
            {
                // A session is cleared only after the user confirms; choosing No leaves all state
                // as it is.
                var confirm = await UserDialogs.Instance.ConfirmAsync(AppResources.ManageProfile_SingOut_Warning, AppResources.ManageProfile_SingOut_Title_Warning, AppResources.Yes, AppResources.No);
                if (confirm)
                {
                    await ClearSessionAsync();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void ResetPasswordCommandExecute()
        {
            try
            {
                // The loading overlay started here, and the ones in ChatCommandExecute and
                // ClearSessionAsync, are not hidden in these handlers; OnAppearing hides it when
                // this screen shows again.
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                await Navigation.PushAsync(new ResetPasswordPage(true));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void ManagePaymentsCommandExecute()
        {
            await Navigation.PushAsync(new ManagePaymentOptionsPage());
        }

        public async void AcknowledgementCommandExecute()
        {
            await Navigation.PushAsync(new AcknowledgementPage());
        }

        public async void ChatCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            // Opens ErrorPage rather than a chat view.
            await Navigation.PushAsync(new ErrorPage());
        }

        public async void ManageProfileCommandExecute()
        {
            await Navigation.PushAsync(new ManageProfilePage());
        }

        /// <summary>
        /// The view calls this when the page appears, which dismisses any loading overlay a handler
        /// left showing.
        /// </summary>
        public async void OnAppearing()
        {
            try
            {
                if (UserDialogs.Instance != null)
                {
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void UpdateTypeBiometric()
        {
            IsUserLogged = AppShell.IsLogged;
            // Assigning from preferences goes through the setter and so runs SetLogicBiometric
            // with the saved value.
            HasActiveBiometrics = Preferences.Get("HasActiveBiometrics", false);
            var isAvailableBiometrics = await CrossFingerprint.Current.IsAvailableAsync(true);
            // The biometric option is offered only to a logged-in user on a device that reports
            // availability; otherwise TypeString and BiometricType keep their last values.
            HasAvailableBiometrics = IsUserLogged && isAvailableBiometrics;

            if (HasAvailableBiometrics)
            {
                AuthenticationType authenticationType = await CrossFingerprint.Current.GetAuthenticationTypeAsync();

                // A fingerprint sensor shows the Touch ID label on iOS and the fingerprint label
                // elsewhere. Every other authentication type gets the Face ID label.
                TypeString = authenticationType == AuthenticationType.Fingerprint ?
                    DeviceInfo.Platform == DevicePlatform.iOS ? AppResources.Bimetric_Type_TouchID : AppResources.Bimetric_Type_Fingerprint
                    : AppResources.Bimetric_Type_FaceID;

                BiometricType = TypeString;
            }
        }

        private async Task ClearSessionAsync()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

            // ToList takes a snapshot first, because RemovePage changes NavigationStack while the
            // loop runs.
            foreach (Page page in Navigation.NavigationStack.ToList())
            {
                if (page is not null)
                {
                    Navigation.RemovePage(page);
                }
            }

            // Resets the in-memory shell state and the stored login preferences together, so a
            // restart also finds the user logged out.
            AppShell.DataInProcess = null;
            GlobalValues.IsLogIn = false;
            Preferences.Set("PreparationId", "");
            AppShell.IsLogged = false;
            Preferences.Set("IsLogged", false);
            Preferences.Set("BearerToken", "");
            AppShell.SendInProcess = false;

            // The "//" prefix makes this an absolute Shell route, which replaces the current
            // navigation state instead of pushing onto it.
            await Xamarin.Forms.Shell.Current.GoToAsync($"//AboutPage");

        }

        public async Task DeleteAccountCommandExecute()
        {
            try
            {
                Analytics.TrackEvent($"{TAG}-DeleteAccountCommandExecute");
                bool confirm = await Application.Current.MainPage.DisplayAlert("",
                                AppResources.Delete_Account_Alert_Message,
                                AppResources.Delete_Account_Alert_Button_OK,
                                AppResources.Delete_Account_Alert_Button_Cancel);

                if (confirm)
                {
                    // Sends the bearer token stored at login; the default is an empty string when
                    // none is stored.
                    var resultRequestServices = await UserApiService.DeleteUser("YOUR_API_KEY", Preferences.Get("BearerToken", ""));

                    // When the service returns Result false, no message is shown and the session
                    // stays active; only an exception reaches the error alert below.
                    if (resultRequestServices.Result)
                    {
                        await Application.Current.MainPage.DisplayAlert("",
                            AppResources.Delete_Account_Confirmation_Alert_Message,
                            AppResources.Delete_Account_Confirmation_Alert_Button_OK);
                        // The biometric flags are cleared here because ClearSessionAsync does not
                        // touch them and a deleted account must not offer biometric login.
                        Preferences.Set("HasActiveBiometrics", false);
                        Preferences.Set("HasActiveBiometricsIOS", false);

                        await ClearSessionAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether in the confirmation dialog, the service call or session
                // clearing, is logged and shows the same deletion error alert.
                Crashes.TrackError(ex);
                await Application.Current.MainPage.DisplayAlert("",
                       AppResources.Delete_Account_Confirmation_Alert_Error_Message,
                       AppResources.Delete_Account_Confirmation_Alert_Button_OK);
            }
        }
    }


}
