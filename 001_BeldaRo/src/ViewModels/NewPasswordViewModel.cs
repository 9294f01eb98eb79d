/*
 * Drives the screen where a user picks a new password to finish a password reset, then signs them
 * in with the token returned by the reset call. The password and confirmation fields are checked
 * locally: against AppShell.RegExForPassword, then against each other. Only then does
 * NextCommandExecute post a CompleteResetPasswordInput built from stored "temp" preferences. On
 * success it saves the bearer token and login state in Preferences and moves on; the route depends
 * on FromMore, GlobalValues.IsSendMoney and GlobalValues.IsTimeOut. API errors go to HandleError,
 * and other failures show an alert.
 */
namespace BeldaRo.ViewModels
{
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Numerics;

    using Acr.UserDialogs;

    using FFImageLoading.Helpers;

    using global::Xamarin.CommunityToolkit.Extensions;

    using BeldaRo.Data.User.CompleteResetPasswordInput;
    using BeldaRo.Data.User.CompleteResetPasswordOutput;
    using static BeldaRo.Data.RestApiClient;
    using BeldaRo.Platform;
    using BeldaRo.Localization;
    using BeldaRo.Views;
    using BeldaRo.Views.PopUps;
    using BeldaRo.Data;
    using BeldaRo.Extensions;

    using Plugin.Fingerprint;
    using Plugin.Fingerprint.Abstractions;

    using Xamarin.Forms;
    using Xamarin.Essentials;

    using Microsoft.AppCenter.Analytics;
    using Microsoft.AppCenter.Crashes;

    using Newtonsoft.Json;

    using Refit;

    using BeldaRo.Utils;
    using Plugin.DeviceInfo;

    public class NewPasswordViewModel : BaseViewModel
    {
        private string passwordErrorMsg;
        private string passwordEntry;
        private string passwordconfirmEntry;
        /// <summary>
        /// Both error flags start as true, so the fields count as invalid until their validators
        /// have run at least once.
        /// </summary>
        private bool passwordHasError = true;
        private bool passwordconfirmHasError = true;
        private string titleMessage;
        /// <summary>
        /// Seeded from the "tempTC" preference, defaulting to true when the key is absent, and
        /// later sent as IsTrustedDevice in the reset request.
        /// </summary>
        private bool hasAcceptedTermns = Preferences.Get("tempTC", true);
        private bool fromMore = false;

        /// <summary>
        /// Prefix for every Analytics event name raised here, e.g.
        /// "NewPasswordViewModel-Constructor".
        /// </summary>
        public static string TAG = "NewPasswordViewModel";
        public Command HelpCommand { get; set; }
        public Command NextCommand { get; set; }
        public Command CloseCommand { get; set; }

        public Command BackCommand { get; set; }

        public string PasswordErrorMsg
        {
            get => passwordErrorMsg;
            set => SetProperty(ref passwordErrorMsg, value);
        }

        public string PasswordEntry
        {
            get => passwordEntry;
            set => SetProperty(ref passwordEntry, value);
        }

        public string PasswordConfirmEntry
        {
            get => passwordconfirmEntry;
            set => SetProperty(ref passwordconfirmEntry, value);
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

        public string TitleMessage
        {
            // The getter ignores the stored field and always rebuilds the text by putting the
            // "tempEmail" preference into the SignUp_ChoosePassword format. An empty string is
            // used when the key is missing.
            get => string.Format(AppResources.SignUp_ChoosePassword, Preferences.Get("tempEmail", ""));
            set => SetProperty(ref titleMessage, value);
        }

        public bool HasAcceptedTermns
        {
            get => hasAcceptedTermns;
            set => SetProperty(ref hasAcceptedTermns, value);
        }
        public bool FromMore
        {
            get => fromMore;
            set => SetProperty(ref fromMore, value);
        }

        /// <summary>
        /// True once ValidatePasswordEntry has run.
        /// </summary>
        public bool PasswordReturn { get; private set; }

        /// <summary>
        /// True once ValidateConfirmPasswordEntry has run.
        /// </summary>
        public bool ConfirmPasswordReturn { get; private set; }

        /// <summary>
        /// Checks the new password against AppShell.RegExForPassword; returns true when it fails.
        /// </summary>
        public bool ValidatePasswordEntry()
        {
            // A null, empty or whitespace-only entry fails before the regex runs. The regex sees a
            // trimmed copy, but PasswordEntry itself is left as typed, and that untrimmed value is
            // what gets compared and sent.
            PasswordHasError = string.IsNullOrWhiteSpace(PasswordEntry) || !PasswordEntry.Trim().IsValid(AppShell.RegExForPassword);
            PasswordReturn = true;
            return PasswordHasError;
        }

        /// <summary>
        /// Checks that the repeated password equals the new one; returns true when it does not.
        /// </summary>
        public bool ValidateConfirmPasswordEntry()
        {
            // Plain ordinal string equality, so "Abc1" and "abc1" count as a mismatch. A
            // whitespace-only confirmation fails even when it equals the password.
            PasswordconfirmHasError = string.IsNullOrWhiteSpace(PasswordConfirmEntry) || PasswordConfirmEntry != PasswordEntry;
            ConfirmPasswordReturn = true;
            return PasswordconfirmHasError;
        }

        public NewPasswordViewModel()
        {
            Analytics.TrackEvent(TAG + "-Constructor");

            // Each command wraps an async void method, so the command returns at once and any
            // exception not caught inside that method is not seen by the caller.
            NextCommand = new Command(() => NextCommandExecute());
            HelpCommand = new Command(() => HelpCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
        }

        public void HelpCommandExecute()
        {
            try
            {
                // Failures opening the popup are reported to Crashes instead of being rethrown to
                // the UI.
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void BackCommandExecute()
        {

            // Shows the loading dialog and then pops two levels of the Shell route, the same as
            // CloseCommandExecute.
            Analytics.TrackEvent(TAG + "-BackCommandExecute");
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            await Shell.Current.GoToAsync("../..");
        }

        public async void CloseCommandExecute()
        {

            // Same behaviour as BackCommandExecute; only the analytics event name differs.
            Analytics.TrackEvent(TAG + "-CloseCommandExecute");
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            await Shell.Current.GoToAsync("../..");
        }

        public async void NextCommandExecute()
        {
            // The loading dialog stays up until an error path hides it. On success it stays up
            // across navigation.
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

            try
            {
                Analytics.TrackEvent(TAG + "-NextCommandExecute");

                // Only null or empty values trigger this alert. Whitespace-only input gets through
                // and is then caught by the validators below.
                if (String.IsNullOrEmpty(PasswordEntry) || String.IsNullOrEmpty(PasswordConfirmEntry))
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.Pending_InfoRequired, "Error", "Ok");
                    return;
                }

                // Both validators run, so both error flags refresh even when the first one already
                // failed.
                ValidatePasswordEntry();
                ValidateConfirmPasswordEntry();
                if (!PasswordHasError && !PasswordconfirmHasError)
                {
                    try
                    {
                        // TransactionId comes from the "tempTransactionId" preference, presumably
                        // set by an earlier reset step, and defaults to an empty string.
                        CompleteResetPasswordInput requestObject = new CompleteResetPasswordInput()
                        {
                            DeviceId = CrossDeviceInfo.Current.Id,
                            IsTrustedDevice = HasAcceptedTermns,
                            NewPassword = PasswordEntry,
                            TransactionId = Preferences.Get("tempTransactionId", "")
                        };

                        string _requestObject = JsonConvert.SerializeObject(requestObject);

                        // Only a stored "en-US" selects English. Any other value, including the
                        // "en-MX" default when nothing is stored, selects Spanish.
                        CompleteResetPasswordOutput response = await UserApiService.PostCompleteResetPassword(requestObject, "YOUR_SUBSCRIPTION_KEY", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                        if (response != null)
                        {
                            // The token is stored with a "bearer " prefix. Its validity window is
                            // 30 minutes from the local clock, e.g. saved at 10:00 means it is
                            // valid to 10:30.
                            Preferences.Set("BearerToken", "bearer " + response.AccessToken);
                            Preferences.Set("BearerTokenValidFrom", DateTime.Now);
                            Preferences.Set("BearerTokenValidTo", DateTime.Now.AddMinutes(30));
                            AppShell.IsLogged = true;
                            Preferences.Set("IsLogged", true);

                            // The new password replaces the biometric one only when a non-blank
                            // biometric password is already stored. Users who never enabled
                            // biometrics are left without one.
                            if (!string.IsNullOrWhiteSpace(await Biometrics.BiometricUtils.GetBiometricsPassword()))
                            {
                                Biometrics.BiometricUtils.StoreBiometricsPassword(requestObject.NewPassword);
                            }

                            // When FromMore is false, a send-money flow takes priority over a
                            // timeout. When FromMore is true, IsSendMoney is not checked at all.
                            if (!FromMore)
                            {
                                if (GlobalValues.IsSendMoney)
                                {
                                    await AppShell.resetFlowToSendMoney();
                                    await Shell.Current.Navigation.PushAsync(new SendMoneyPage());
                                }
                                else if (GlobalValues.IsTimeOut)
                                {
                                    // The stack is copied with ToList first, because pages are
                                    // removed while it is being walked. Null entries are skipped.
                                    foreach (var item in Navigation.NavigationStack.ToList())
                                    {
                                        if (item != null)
                                            Navigation.RemovePage(item);
                                    }
                                    // The timeout flag is cleared before navigating, so the next
                                    // completed reset takes the normal route.
                                    GlobalValues.IsTimeOut = false;
                                    await Shell.Current.GoToAsync("//AboutPage");
                                }
                                else
                                {
                                    await Shell.Current.GoToAsync("//AboutPage");
                                }
                            }
                            else
                            {
                                if (GlobalValues.IsTimeOut)
                                {
                                    foreach (var item in Navigation.NavigationStack.ToList())
                                    {
                                        if (item != null)
                                            Navigation.RemovePage(item);
                                    }
                                    GlobalValues.IsTimeOut = false;
                                    await Shell.Current.GoToAsync("//AboutPage");
                                }
                                else
                                {
                                    // Returns two route levels, back to where the flow was opened
                                    // from.
                                    await Shell.Current.GoToAsync("../..");

                                }
                            }
                        }
                    }
                    catch (ApiException ex)
                    {
                        // Errors from the API call get its response body, which HandleError turns
                        // into user-facing messages using this Navigation.
                        Crashes.TrackError(ex);
                        UserDialogs.Instance.HideLoading();

                        await HandleError.GetErrors(Navigation, ex.Content);
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                        UserDialogs.Instance.HideLoading();

                        // Any other failure during the request or the navigation after it shows
                        // the SignIn_Inaccept_agreements text rather than the exception message.
                        await UserDialogs.Instance.AlertAsync(AppResources.SignIn_Inaccept_agreements, "Error", "Ok");
                    }
                }
                else
                {
                    // When validation fails, only the loading dialog is hidden. The bound error
                    // flags are left for the view to show.
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (ApiException ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();

                await HandleError.GetErrors(Navigation, ex.Content);
            }
            catch (Exception ex)
            {
                // Covers failures outside the request block, such as the first alert, and shows
                // the raw exception message.
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(ex.Message, "Error", "Ok");
            }
        }
    }
}
