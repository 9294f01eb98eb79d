/*
 * Drives the screen where the user types a verification code sent by email or SMS. Depending on
 * FromNewVM, it then completes a new registration or validates a two-factor login. Shared state
 * passes through Xamarin.Essentials Preferences: the transaction id, email and phone are read from
 * there, and on success the login flag, bearer token and its 30-minute validity window are written
 * back. OnAppearing starts a 30-second countdown, and its end enables the resend commands. Each
 * resend stores the transaction id it gets back so the next verification uses it, then restarts
 * the countdown.
 */
using System;
using Acr.UserDialogs;
using BeldaRo.Biometrics;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.User.VerifyCodeInput;
using Plugin.DeviceInfo;
using Refit;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Collections.Generic;
using BeldaRo.Utils;
using System.Linq;
using Newtonsoft.Json;
using BeldaRo.Models;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using BeldaRo.Data;

namespace BeldaRo.ViewModels
{
    public class TwoFactorViewModel : BaseViewModel
    {
        #region Statics
        /// <summary>
        /// Prefix for every analytics event name raised by this view model.
        /// </summary>
        public static string TAG = nameof(TwoFactorViewModel);
        #endregion

        #region Commands
        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command NextCommand { get; set; }
        public Command ResendSmsCommand { get; set; }
        public Command ResendEmailCommand { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// Remaining seconds shown to the user: set on each timer tick, "0" when the countdown
        /// ends, and "00" when the page disappears.
        /// </summary>
        private string _counter;
        public string Counter
        {
            get { return _counter; }
            set { SetProperty(ref _counter, value); }
        }

        private bool _isTrustedDevice;
        public bool IsTrustedDevice
        {
            get { return _isTrustedDevice; }
            set { SetProperty(ref _isTrustedDevice, value); }
        }

        /// <summary>
        /// Selects the registration path over the two-factor login path in NextCommandExecute and
        /// both resend commands; when false, OnAppearing also hides a loading dialog.
        /// </summary>
        private bool _fromNewVM;
        public bool FromNewVM
        {
            get { return _fromNewVM; }
            set { SetProperty(ref _fromNewVM, value); }
        }

        /// <summary>
        /// Countdown value that StartTimer resets to 30 and then decrements once per second.
        /// </summary>
        private int totalSeconds = 30;
        public int TotalSeconds
        {
            get { return totalSeconds; }
            set { SetProperty(ref totalSeconds, value); }
        }

        /// <summary>
        /// While true, NextCommandExecute sends nothing and only hides the loading dialog; the
        /// error paths set it, and within this class only OnDisappearing clears it.
        /// </summary>
        private bool codeEntryHasError = false;
        public bool CodeEntryHasError
        {
            get { return codeEntryHasError; }
            set { SetProperty(ref codeEntryHasError, value); }
        }

        /// <summary>
        /// The stored value is a format string, not the final text; the getter fills its
        /// placeholder each time it is read.
        /// </summary>
        private string recipientString = Localization.AppResources.TwoFactor_Recipient_Email_Title;
        public string RecipientString
        {
            // For SMS it inserts six asterisks and the last four characters of tempPhone, so
            // "5551234567" shows as "****** 4567"; otherwise it inserts tempEmail.
            get { return IsResendBySMS ? string.Format(recipientString, "****** " + Preferences.Get("tempPhone", "").Substring(Preferences.Get("tempPhone", "").Count() - 4)) : string.Format(recipientString, Preferences.Get("tempEmail", "")); }
            set { SetProperty(ref recipientString, value); }
        }

        /// <summary>
        /// Starts false, so resending is blocked until the first countdown finishes.
        /// </summary>
        private bool isResendButtonEnabled = false;
        public bool IsResendButtonEnabled
        {
            get { return isResendButtonEnabled; }
            set { SetProperty(ref isResendButtonEnabled, value); }
        }

        /// <summary>
        /// Channel the recipient text describes; the email resend sets it false and the SMS resend
        /// sets it true.
        /// </summary>
        private bool isResendBySMS;
        public bool IsResendBySMS
        {
            get { return isResendBySMS; }
            set { SetProperty(ref isResendBySMS, value); }
        }

        private string code;
        public string Code
        {
            get { return code; }
            set { SetProperty(ref code, value); }
        }

        /// <summary>
        /// Default message shown under the code entry; the failure paths in NextCommandExecute
        /// replace it with a server or wrong-code message.
        /// </summary>
        private string errorMessage = Localization.AppResources.TwoFactor_WrongFormat_NumberCode;
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { SetProperty(ref errorMessage, value); }
        }

        /// <summary>
        /// Initial border colour comes from the app resource "RollingStone"; the verification
        /// failure paths switch it to "Monza".
        /// </summary>
        private Color codeEntryBorderColor = (Color)Application.Current?.Resources["RollingStone"];
        public Color CodeEntryBorderColor
        {
            get { return codeEntryBorderColor; }
            set { SetProperty(ref codeEntryBorderColor, value); }
        }


        #endregion

        #region Constructor
        /// <summary>
        /// The command handlers are async void, so nothing awaits them; each must catch its own
        /// exceptions and hide its own loading dialog.
        /// </summary>
        public TwoFactorViewModel()
        {
            Analytics.TrackEvent(TAG + "-Constructor");

            HelpCommand = new Command(() => { HelpCommandExecute(); });
            BackCommand = new Command(() => { BackCommandExecute(); });
            ResendSmsCommand = new Command(() => { ResendSmsCommandExecute(); });
            ResendEmailCommand = new Command(() => { ResendEmailCommandExecute(); });
            NextCommand = new Command(() => { NextCommandExecute(); });
        }
        #endregion

        #region Methods
        public void OnAppearing()
        {
            // The countdown starts on every appearance, so resend stays disabled for roughly the
            // first 30 seconds.
            StartTimer();
            Analytics.TrackEvent(TAG + "-OnAppearing");
            // The result becomes the format string, and the getter formats it again; a
            // string.Format with no placeholders left returns it unchanged.
            RecipientString = string.Format(Localization.AppResources.TwoFactor_Recipient_Email_Title, Preferences.Get("tempEmail", ""));

            // On the login path, a loading dialog left open by the previous step is closed here.
            if (!FromNewVM)
                UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Resets entry, error flag and counter so the next appearance starts with an empty code
        /// and no error shown.
        /// </summary>
        public void OnDisappearing()
        {
            Analytics.TrackEvent(TAG + "-OnDisappearing");
            Counter = "00";

            Code = string.Empty;

            CodeEntryHasError = false;
        }

        /// <summary>
        /// The loading dialog shown first is hidden by every else branch and catch; on success it
        /// stays up while BiometricUtils.AskBiometricAccess runs.
        /// </summary>
        public async void NextCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(Localization.AppResources.Loading_Label);
            Analytics.TrackEvent(TAG + "-NextCommandExecute");

            // Declared outside the try so the ApiException handler can attach whatever was
            // serialized, or null.
            string jsonRequest = null;
                

            // A previous failure blocks submission until OnDisappearing clears the flag.
            if (CodeEntryHasError == false)
            {
                if (!String.IsNullOrWhiteSpace(Code))
                {
                    try
                    {
                        VerifyCodeInput request;

                        if (FromNewVM)
                        {

                            // long.Parse throws on a code that is not all digits; the general
                            // catch below turns that into the wrong-code message.
                            request = new VerifyCodeInput()
                            {
                                TransactionId = Preferences.Get("tempTransactionId", ""),
                                DeviceId = CrossDeviceInfo.Current.Id,
                                IsTrustedDevice = true,
                                VerificationCode = long.Parse(Code)
                            };

                            try
                            {
                                // Serialized only for the error attachment; a failure here is
                                // logged and does not stop the request.
                                jsonRequest = JsonConvert.SerializeObject(request);
                            }
                            catch (Exception ex)
                            {
                                Crashes.TrackError(new Exception("JsonRequest", ex));
                            }

                            // The language is English only when the Language preference is exactly
                            // "en-US"; any other value, including the default "en-MX", selects
                            // Spanish.
                            var result = await UserApiService.PostCompleteRegistration(request,
                                                                                       "YOUR_API_KEY",
                                                                                       Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);


                            // A null result only hides the loading dialog and leaves the user on
                            // this page without an error message.
                            if (result != null)
                            {
                                AppShell.IsLogged = true;
                                Preferences.Set("IsLogged", true);
                                // The token is stored with a "bearer " prefix and treated as valid
                                // for 30 minutes from now.
                                Preferences.Set("BearerToken", $"bearer {result.AccessToken}");

                                GlobalValues.IsNewAccount = false;
                                Preferences.Set("BearerTokenValidFrom", DateTime.Now);
                                Preferences.Set("BearerTokenValidTo", DateTime.Now.AddMinutes(30));

                                // After the access has been given, ask for the Biometrics
                                if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.iOS && !string.IsNullOrEmpty(Preferences.Get("BiometricsAskBefore", "")))
                                {
                                    // Runs only on iOS and only when BiometricsAskBefore, read as
                                    // a string, is already non-empty.
                                    Preferences.Set("BiometricsAskBefore", true);
                                    Preferences.Set("BiometricsAskBeforeiOS", false);

                                }

                                // Called on every successful registration, whatever the platform,
                                // with the "TWOFACTORPAGE" key.
                                BiometricUtils.AskBiometricAccess("TWOFACTORPAGE");
                            }
                            else
                                UserDialogs.Instance.HideLoading();

                        }
                        else
                        {
                            request = new VerifyCodeInput()
                            {
                                TransactionId = Preferences.Get("tempTransactionId", ""),
                                DeviceId = CrossDeviceInfo.Current.Id,
                                IsTrustedDevice = true,
                                VerificationCode = long.Parse(Code)
                            };

                            try
                            {
                                // On this path the serialized object is the attachment metadata
                                // (PreparationId and WebAgentUserId), not the verification
                                // request.
                                AppCenterAttachment Request = new AppCenterAttachment()
                                {
                                    PreparationId = Preferences.Get("PreparationId", ""),
                                    WebAgentUserId = Preferences.Get("WebAgentUserId", "N/A")
                                };

                                jsonRequest = JsonConvert.SerializeObject(Request);
                            }
                            catch (Exception ex)
                            {
                                Crashes.TrackError(new Exception("JsonRequest", ex));
                            }

                            // Same language rule as the registration call: only "en-US" selects
                            // English.
                            var result = await UserApiService.PostValidateTwoFactor(request, "YOUR_API_KEY", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                            if (result != null)
                            {
                                GlobalValues.IsNewAccount = false;
                                AppShell.IsLogged = true;

                                Preferences.Set("IsLogged", true);
                                Preferences.Set("BearerToken", $"bearer {result.Token}");
                                // WebAgentUserId is taken from the returned profile; the next
                                // attachment built above reads it back.
                                Preferences.Set("WebAgentUserId", result.UserProfile.WebAgentUserId);
                                Preferences.Set("BearerTokenValidFrom", DateTime.Now);
                                Preferences.Set("BearerTokenValidTo", DateTime.Now.AddMinutes(30));

                                // After the access has been given, ask for the Biometrics
                                BiometricUtils.AskBiometricAccess(AppShell.SendInProcess ? "EDITSENDERPHONEFIRSTSTEPPAGE" : "TWOFACTORPAGE/FALSE");
                            }
                            else
                                UserDialogs.Instance.HideLoading();

                        }
                    }
                    catch (ApiException ex)
                    {
                        // jsonRequest may still be null here if serialization failed.
                        HandleError.AppCenterAttachments(ex, jsonRequest, "EditSenderAddressViewModel_SetProfile_Request");

                        UserDialogs.Instance.HideLoading();

                        // Only entries whose FieldName is exactly "verificationCode:", with the
                        // trailing colon, mark the entry as wrong; any other errors are left to
                        // GetErrors.
                        List<Errors> eErrors = await HandleError.GetErrors(Navigation, ex.Content, false);

                        if (eErrors != null && eErrors.Count > 0)
                        {
                            if (eErrors.Any(a => a.FieldName.Equals("verificationCode:")))
                            {
                                // Uses the first message of the first matching entry.
                                ErrorMessage = eErrors.FirstOrDefault(f => f.FieldName.Equals("verificationCode:")).Messages.FirstOrDefault();
                                CodeEntryHasError = true;
                                CodeEntryBorderColor = (Color)Application.Current.Resources["Monza"];
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other failure, including a code long.Parse rejects, shows the
                        // generic wrong-code message and the error colour.
                        Crashes.TrackError(ex);

                        ErrorMessage = Localization.AppResources.TwoFactor_Wrong_NumberCode;

                        CodeEntryHasError = true;
                        CodeEntryBorderColor = (Color)Application.Current.Resources["Monza"];

                        UserDialogs.Instance.HideLoading();
                    }
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                }
            }
            else
            {
                UserDialogs.Instance.HideLoading();
            }

        }

        /// <summary>
        /// Ignored until the countdown finishes. With FromNewVM and a stored token, it requests a
        /// fresh code and reads TransactionId; otherwise it resends under the existing txId and
        /// reads NewTransactionId. Either way the stored transaction id is replaced so the next
        /// verification matches the new code.
        /// </summary>
        public async void ResendEmailCommandExecute()
        {
            try
            {
                if (IsResendButtonEnabled)
                {
                    Analytics.TrackEvent(TAG + "-ResendEmailCommandExecute");
                    UserDialogs.Instance.ShowLoading(Localization.AppResources.Loading_Label);

                    if (FromNewVM && !String.IsNullOrEmpty(Preferences.Get("BearerToken","")))
                    {

                        var d = new
                        {
                            notificationChannel = "EMAIL",
                            DeviceId = CrossDeviceInfo.Current.Id
                        };

                        var result = await UserApiService.PostSendVerificationCode(d,
                                                                                  "YOUR_API_KEY",
                                                                                  Preferences.Get("BearerToken", ""),
                                                                                  Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                        // A null result keeps the previous transaction id.
                        if (result != null)
                            Preferences.Set("tempTransactionId", result.TransactionId.ToString());
                    }
                    else
                    {
                        var d = new
                        {
                            txId = Preferences.Get("tempTransactionId", ""),
                            notificationChannel = "EMAIL",
                            DeviceId = CrossDeviceInfo.Current.Id
                        };

                        var result = await UserApiService.PostReSendVerificationCode(d,
                                                                                   "YOUR_API_KEY",
                                                                                   Preferences.Get("BearerToken", ""),
                                                                                   Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                        if (result != null)
                            Preferences.Set("tempTransactionId", result.NewTransactionId.ToString());
                    }

                    // Switches the recipient text to email and restarts the countdown; the resend
                    // button stays enabled until the first tick one second later.
                    IsResendBySMS = false;
                    RecipientString = Localization.AppResources.TwoFactor_Recipient_Email_Title;

                    StartTimer();

                    UserDialogs.Instance.HideLoading();

                }
            }
            catch (Exception ex)
            {
                // Hides the loading dialog that was shown before the failing call.
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();

            }

        }

        /// <summary>
        /// Unlike the email resend, this shows no loading dialog, yet the finally hides one on
        /// every path, including when resend is disabled.
        /// </summary>
        public async void ResendSmsCommandExecute()
        {

            // Tracked even when the countdown has not finished and nothing is sent.
            Analytics.TrackEvent(TAG + "-ResendSmsCommandExecute");

            try
            {
                if (IsResendButtonEnabled)
                {

                    // This branch does not check for a stored bearer token before calling.
                    if (FromNewVM)
                    {

                        var d = new
                        {
                            notificationChannel = "EMAIL",
                            DeviceId = CrossDeviceInfo.Current.Id
                        };

                        var result = await UserApiService.PostSendVerificationCode(d,
                                                            "YOUR_API_KEY",
                                                                  Preferences.Get("BearerToken", ""),
                                                                  Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                        if (result != null)
                            Preferences.Set("tempTransactionId", result.TransactionId.ToString());
                    }
                    else
                    {

                        var d = new
                        {
                            txId = Preferences.Get("tempTransactionId", ""),
                            notificationChannel = "SMS",
                            DeviceId = CrossDeviceInfo.Current.Id
                        };

                        var result = await UserApiService.PostReSendVerificationCode(d,
                                                            "YOUR_API_KEY",
                                                                  Preferences.Get("BearerToken", ""),
                                                                  Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                        if (result != null)
                            Preferences.Set("tempTransactionId", result.NewTransactionId.ToString());

                    }

                    // Switches the recipient text to the masked phone number and restarts the
                    // countdown.
                    IsResendBySMS = true;
                    RecipientString = Localization.AppResources.TwoFactor_Recipient_Phone_Title;


                    StartTimer();

                }

            }
            catch (ApiException ex)
            {
                // The error body goes to HandleError.GetErrors, and its result is discarded.
                Crashes.TrackError(ex);

                UserDialogs.Instance.HideLoading();

                await HandleError.GetErrors(Navigation, ex.Content, false);

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);

            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public async void BackCommandExecute()
        {
            // The loading dialog is not hidden here.
            UserDialogs.Instance.ShowLoading(Localization.AppResources.Loading_Label);
            Analytics.TrackEvent(TAG + "-BackCommandExecute");
            // The ".." route pops one level off the Shell navigation stack.
            await Shell.Current.GoToAsync("..");
        }

        public void HelpCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-HelpCommandExecute");
            try
            {
                // Popup failures are only logged.
                Navigation.ShowPopup(new Views.PopUps.HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);

            }
        }

        /// <summary>
        /// Resets to 30 and schedules a one-second timer on the main thread. Ticks count 29, 28 and
        /// so on down to 1 with resend disabled; the tick that reaches 0 shows "0", enables resend
        /// and returns false to stop the timer, about 30 seconds after the start.
        /// </summary>
        public void StartTimer()
        {
            Analytics.TrackEvent(TAG + "-StartTimer");
            TotalSeconds = 30;

            MainThread.BeginInvokeOnMainThread(() => {

                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    int sec = --TotalSeconds;

                    if (sec > 0)
                    {
                        Counter = sec.ToString();
                        IsResendButtonEnabled = false;
                        return true;
                    }

                    Counter = "0";
                    IsResendButtonEnabled = true;
                    return false;
                });

            });
        }
        #endregion 
    }
}
