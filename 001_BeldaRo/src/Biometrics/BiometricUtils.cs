/*
 * Turns a stored email and password into a login unlocked by the device's fingerprint, Touch ID or
 * Face ID. After a normal sign-in, AskBiometricAccess may ask the user and then
 * SetBiometricPreferences copies the temporary credentials into the biometric keys and sets the
 * enable flags in Preferences. Later, ExecuteBiometrics checks those flags and runs the platform
 * prompt through DependencyService or MessagingCenter. On success, login posts the saved
 * credentials, stores the bearer token and runs FinishCommand. The shared state is Preferences,
 * SecureStorage, the static AuthType and FinishCommand, which must be set before either entry
 * point runs.
 */
using Plugin.Fingerprint.Abstractions;
using Plugin.Fingerprint;
using Xamarin.Essentials;
using Xamarin.Forms;
using BeldaRo.Localization;
using Xamarin.CommunityToolkit.Extensions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BeldaRo.Data;
using Plugin.DeviceInfo;
using BeldaRo.Data.User.LoginInput;
using System.Threading;
using System;
using BeldaRo.Helpers;
using BeldaRo.Data.User;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using BeldaRo.Views;

namespace BeldaRo.Biometrics
{
    public static class BiometricUtils
    {
        /// <summary>
        /// Run with the page name at the end of AskBiometricAccess and after a successful biometric
        /// login; if it is null, those calls throw.
        /// </summary>
        public static Command FinishCommand { get; set; }
        /// <summary>
        /// Set by ExecuteBiometrics on iOS just before GetAuthResults runs, which reads it to pick
        /// the login branch.
        /// </summary>
        private static string AuthType;

        /// <summary>
        /// With isClean false, copies the "tempEmail" preference and the "tempPassword" secure
        /// value into the biometric keys, then sets the enable flags by platform. On Android the
        /// flags become HasActiveBiometrics true, HasActiveBiometricsIOS false and
        /// BiometricsAskBefore true. With isClean true, it clears only the two active flags and
        /// leaves the stored email and password in place.
        /// </summary>
        private static async void SetBiometricPreferences(bool isClean = false)
        {
            if (!isClean)
            {
                var email = Preferences.Get("tempEmail", "");
                var password = await SecureStorage.GetAsync("tempPassword");
                Preferences.Set("biometricsEmail", email);
                // StoreBiometricsPassword is async void, so this method goes on before the secure
                // write has finished.
                StoreBiometricsPassword(password);
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    var info = Preferences.Get("BiometricsAskBefore", "");
                    // On iOS this is true only when BiometricsAskBefore, read with an empty-string
                    // default, holds non-blank text.
                    Preferences.Set("HasActiveBiometrics", !(string.IsNullOrWhiteSpace(info) && DeviceInfo.Platform == DevicePlatform.iOS));
                }
                else
                {
                    Preferences.Set("HasActiveBiometrics", !(DeviceInfo.Platform == DevicePlatform.iOS));
                }
                Preferences.Set("HasActiveBiometricsIOS", (DeviceInfo.Platform == DevicePlatform.iOS));
                // On iOS this leaves BiometricsAskBefore false, so a later AskBiometricAccess
                // takes its direct-enable branch again.
                Preferences.Set("BiometricsAskBefore", !(DeviceInfo.Platform == DevicePlatform.iOS));
            }
            else
            {
                Preferences.Set("HasActiveBiometrics", false);
                Preferences.Set("HasActiveBiometricsIOS", false);
            }
        }

        /// <summary>
        /// Removes any plain Preferences copy first, so the password ends up only in SecureStorage.
        /// An empty or null password deletes the secure entry instead of writing it. Errors are
        /// logged to App Center and never reach the caller.
        /// </summary>
        internal static async void StoreBiometricsPassword(string password)
        {
            try
            {
                Preferences.Remove("biometricsPassword");
                if (string.IsNullOrEmpty(password))
                {
                    SecureStorage.Remove("biometricsPassword");
                }
                else
                {
                    await SecureStorage.SetAsync("biometricsPassword", password);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Reads the secure password, and if it is blank, moves a non-blank plain Preferences value
        /// into SecureStorage and deletes the plain copy. If SecureStorage throws, it falls back to
        /// the Preferences value. It returns "" rather than null, so callers only need a whitespace
        /// check.
        /// </summary>
        internal static async Task<string> GetBiometricsPassword()
        {
            string password = null;
            try
            {
                password = await SecureStorage.GetAsync("biometricsPassword");
                if (string.IsNullOrWhiteSpace(password))
                {
                    var stored = Preferences.Get("biometricsPassword", "");
                    if (!string.IsNullOrWhiteSpace(stored))
                    {
                        password = stored;
                        await SecureStorage.SetAsync("biometricsPassword", stored);
                        Preferences.Remove("biometricsPassword");
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                if (string.IsNullOrWhiteSpace(password))
                {
                    password = Preferences.Get("biometricsPassword", "");
                }
            }
            return password ?? "";
        }

        /// <summary>
        /// Android with biometrics available always goes through ShowAlert, which decides from the
        /// flags whether to prompt. On iOS, when BiometricsAskBefore is false, biometrics are
        /// enabled with no prompt. When it is true but BiometricsAskBeforeiOS is not, the user is
        /// prompted once and both flags are set. FinishCommand runs on every path, including when
        /// no biometrics are available.
        /// </summary>
        public static async void AskBiometricAccess(string PageName)
        {
            var isAvailable = await CrossFingerprint.Current.IsAvailableAsync(false);
            if (isAvailable && DeviceInfo.Platform == DevicePlatform.Android)
            {
                await ShowAlert();
                Preferences.Set("BiometricsAskBefore", true);
            }
            else if (isAvailable && DeviceInfo.Platform == DevicePlatform.iOS)
            {
                if ((!Preferences.Get("BiometricsAskBefore", false) && !Preferences.Get("HasActiveBiometricsIOS", false)) || (!Preferences.Get("BiometricsAskBefore", false)))
                {
                    SetBiometricPreferences();
                }
                else if (!Preferences.Get("BiometricsAskBeforeiOS", false) && Preferences.Get("BiometricsAskBefore", false))
                {
                    await ShowAlert();
                    Preferences.Set("BiometricsAskBefore", true);
                    Preferences.Set("BiometricsAskBeforeiOS", true);
                }
            }
            FinishCommand.Execute(PageName);
        }

        public static async Task<bool> HaveBiometrics()
        {
            // Uses the library's default argument, unlike AskBiometricAccess, which passes false
            // explicitly.
            return await CrossFingerprint.Current.IsAvailableAsync();
        }

        /// <summary>
        /// Does anything only when the "IsInUS" preference is true, no one is logged in, at least
        /// one active flag is set and the hardware reports biometrics as available.
        /// </summary>
        public static async void ExecuteBiometrics(string PageName)
        {
            if (Preferences.Get("IsInUS", false))
            {
                var allowFingerpring = Preferences.Get("HasActiveBiometrics", false);
                var allowFaceFinger = Preferences.Get("HasActiveBiometricsIOS", false);
                if ((allowFingerpring && !AppShell.IsLogged) || (allowFaceFinger && !AppShell.IsLogged))
                {
                    var isAvailable = await CrossFingerprint.Current.IsAvailableAsync();
                    if (!isAvailable) return;
                    if (Device.RuntimePlatform == "iOS")
                    {
                        if(allowFaceFinger)
                        {
                            // Only "TouchId" and "FaceId" continue to GetAuthResults; "None" or
                            // any other value ends the attempt without a prompt.
                            AuthType = DependencyService.Get<IBiometricAuthenticateService>().GetAuthenticationType();
                            if(!AuthType.Equals("None"))
                            {
                                if(AuthType.Equals("TouchId") || AuthType.Equals("FaceId"))
                                {
                                    GetAuthResults(PageName);
                                }
                            }
                        }
                    }
                    else if (Device.RuntimePlatform == "Android")
                    {
                        // This service decides between the BiometricPrompt flow and the older
                        // fingerprint flow.
                        var checkSDKGreater29 = DependencyService.Get<IBiometricPieAuthenticate>();
                        if(checkSDKGreater29.CheckSDKGreater29())
                        {
                            var biometricAuthenticateService = DependencyService.Get<IBiometricAuthenticateService>();
                            if (biometricAuthenticateService.fingerprintEnabled())
                            {
                                // The handlers are subscribed before RegisterOrAuthenticate so
                                // they are in place when the prompt posts its result. Each one
                                // unsubscribes itself, so a single result triggers at most one
                                // login.
                                MessagingCenter.Subscribe<object>("BiometricPrompt", "Success", async (sender) =>
                                {
                                    MessagingCenter.Unsubscribe<object>("BiometricPrompt", "Success");
                                    login(PageName);                                    
                                });
                                MessagingCenter.Subscribe<object>("BiometricPrompt", "Fail", (sender) =>
                                {
                                    MessagingCenter.Unsubscribe<object>("BiometricPrompt", "Fail");
                                    // Acts only when the platform reports iOS and the ask flag is
                                    // unset; it then marks the user as asked and clears the active
                                    // flags.
                                    if (!Preferences.Get("BiometricsAskBefore", false) && DeviceInfo.Platform == DevicePlatform.iOS)
                                    {
                                        Preferences.Set("BiometricsAskBefore", true);
                                        SetBiometricPreferences(true);
                                    }
                                });
                                checkSDKGreater29.RegisterOrAuthenticate();
                            }
                        }
                        else
                        {
                            var biometricAuthenticateService = DependencyService.Get<IBiometricAuthenticateService>();
                            if (biometricAuthenticateService.fingerprintEnabled())
                            {                                
                                // In this older flow the result comes back as "Auth" messages, and
                                // only "Success" leads to a login.
                                await biometricAuthenticateService.AuthenticateUserIDWithTouchID();
                                MessagingCenter.Subscribe<string>("Auth", "Success", (sender) =>
                                {
                                    login(PageName);
                                });
                                MessagingCenter.Subscribe<string>("Auth", "Fail", (sender) =>
                                {

                                });
                            }
                        }
                    }                    
                }
            }
        }
        
        /// <summary>
        /// Shows a loading dialog for the whole attempt. Nothing is posted unless the device id,
        /// stored email and biometric password are all non-blank, and in that case
        /// GlobalValues.IsLogIn is left unchanged.
        /// </summary>
        private static async void login(string PageName)
        {
            using (UserDialogs.Instance.Loading(AppResources.Loading_Label))
            {
                try
                {
                    if (!Preferences.Get("BiometricsAskBefore", false) && DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        Preferences.Set("BiometricsAskBefore", true);
                        Preferences.Set("HasActiveBiometrics", true);
                    }
                    var code = CrossDeviceInfo.Current.Id;
                    GlobalValues.DeviceId = code;
                    var biometricsPassword = await GetBiometricsPassword();
                    if (!string.IsNullOrWhiteSpace(code) && !string.IsNullOrWhiteSpace(Preferences.Get("biometricsEmail", "")) && !string.IsNullOrWhiteSpace(biometricsPassword))
                    {
                        var tokenSource = new CancellationTokenSource();
                        // A request still pending after 90 seconds is cancelled through the token,
                        // which ends up in one of the catch blocks.
                        tokenSource.CancelAfter(TimeSpan.FromSeconds(90));
                        var token = tokenSource.Token;
                        var result = await RestApiClient.UserApiService.PostLogin(new LoginInput
                        {
                            Username = Preferences.Get("biometricsEmail", ""),
                            Password = biometricsPassword,
                            DeliveryMethod = "EMAIL",
                            DeviceId = code,
                            TermsConditions = true
                        },
                            Constants.IM_ApiSubcriptionKey,
                            Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish,
                            token);

                        if (result != null)
                        {
                            if (!string.IsNullOrEmpty(result.Token))
                            {
                                GlobalValues.IsLogIn = true;
                                Preferences.Set("WebAgentUserId", result.UserProfile.WebAgentUserId);
                                // The prefix is stored with the token, so later calls, including
                                // GetProfile below, pass the value as it is.
                                Preferences.Set("BearerToken", "bearer " + result.Token);
                                Preferences.Set("BearerTokenValidFrom", DateTime.Now);
                                // The validity window is fixed at 30 minutes from the device
                                // clock; a login at 10:00 is valid until 10:30.
                                Preferences.Set("BearerTokenValidTo", DateTime.Now.AddMinutes(30));

                                AppShell.IsLogged = true;
                                Preferences.Set("IsLogged", true);
                                var PreparationId = Preferences.Get("PreparationId", "");

                                // Throws from here if the profile call fails, which leaves
                                // IsLogged already true but skips FinishCommand.
                                var profileResult = await RestApiClient.SendersApiService.GetProfile(Constants.IM_ApiSubcriptionKey, Preferences.Get("BearerToken", ""), CrossDeviceInfo.Current.Id, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                AppShell.AllowNotifications = profileResult.AllowNotifications; ;

                                FinishCommand.Execute(PageName);

                            }
                            else
                            {
                                GlobalValues.IsLogIn = false;
                            }
                        }
                        else
                        {
                            GlobalValues.IsLogIn = false;
                        }
                    }
                }
                catch (Refit.ApiException ex)
                {
                    // API errors are only logged, and no retry is offered.
                    Crashes.TrackError(ex);
                    UserDialogs.Instance.HideLoading();
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    UserDialogs.Instance.HideLoading();
                    // If the alert helper returns true, the whole biometric flow starts again with
                    // the same page name.
                    if (await SomethingWentWrongAlertHelper.SomethigWentWrongAlert(ex))
                    {
                        ExecuteBiometrics(PageName);
                    }
                }
            }
        }

        /// <summary>
        /// Either accepted type leads to the same login call. A failed or cancelled prompt ends the
        /// attempt silently.
        /// </summary>
        private static async void GetAuthResults(string PageName)
        {
            var biometricAuthenticateService = DependencyService.Get<IBiometricAuthenticateService>();
            var result = await biometricAuthenticateService.AuthenticateUserIDWithTouchID();
            if(result)
            {
                if (AuthType.Equals("TouchId"))
                {
                    login(PageName);
                }
                else if(AuthType.Equals("FaceId"))
                {
                    login(PageName);
                }
            }
        }

        private static async Task ShowAlert()
        {
            try
            {
                // A fingerprint type is labelled Touch ID on iOS and Fingerprint on other
                // platforms; every other type is labelled Face ID.
                var type = await CrossFingerprint.Current.GetAuthenticationTypeAsync() == AuthenticationType.Fingerprint ? DeviceInfo.Platform == DevicePlatform.iOS ? AppResources.Bimetric_Type_TouchID : AppResources.Bimetric_Type_Fingerprint : AppResources.Bimetric_Type_FaceID;
                // The prompt appears if the user was never asked and biometrics are inactive, or
                // on Android if never asked, or on iOS if the iOS-specific ask flag is unset.
                if ((!Preferences.Get("BiometricsAskBefore", false) && !Preferences.Get("HasActiveBiometrics", false)) 
                    || (!Preferences.Get("BiometricsAskBefore", false) && DeviceInfo.Platform == DevicePlatform.Android) 
                    || (!Preferences.Get("BiometricsAskBeforeiOS", false) && DeviceInfo.Platform == DevicePlatform.iOS))
                {
                    var action = await UserDialogs.Instance.ConfirmAsync(string.Format(AppResources.Biometric_Permission_Message, type), string.Format(AppResources.Biometric_Permission_Title, type), AppResources.Biometric_Permission_Ok, AppResources.Biometric_Permission_Denegate);
                    if (action)
                    {
                        // Accepting copies the temporary credentials and enables the flags;
                        // declining clears both active flags.
                        SetBiometricPreferences();
                    }
                    else
                    {
                        SetBiometricPreferences(true);
                    }
                }
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
