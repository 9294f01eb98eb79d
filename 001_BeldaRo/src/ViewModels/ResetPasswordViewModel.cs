/*
 * Drives the verification-code step of a password reset. On appearing it asks the user API to
 * start a reset by email, stores the returned transaction id in preferences, and decides whether
 * an SMS resend option is offered. The "tempTransactionId" preference is the shared state that
 * every later call reads and replaces, so the start, resend and validate calls each continue the
 * transaction left by the call before. A 30-second countdown run by StartTimer gates both resend
 * commands, and each resend restarts it. Submitting a code validates it against the current
 * transaction and, on success, moves on to the new password page.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using BeldaRo.Data;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.User.ResendVerifyCodeOutput;
using BeldaRo.Data.User.StartResetPasswordInput;
using BeldaRo.Data.User.StartResetPasswordOutput;
using BeldaRo.Data.User.ValidateResetPasswordInput;
using BeldaRo.Data.User.ValidateResetPasswordOutput;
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

namespace BeldaRo.ViewModels
{
    public class ResetPasswordViewModel : BaseViewModel
    {
        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command NextCommand { get; set; }
        public Command ResendSmsCommand { get; set; }
        public Command ResendEmailCommand { get; set; }
        /// <summary>
        /// Prefix for every analytics event name raised here, e.g.
        /// "ResetPasswordViewModel-StartTimer".
        /// </summary>
        public static string TAG = "ResetPasswordViewModel";
        /// <summary>
        /// Backing field for TotalSeconds; StartTimer resets it to 30 and each timer tick takes one
        /// off it.
        /// </summary>
        private int totalSeconds = 30;
        /// <summary>
        /// Destination reported by the last successful SMS resend; RecipientString falls back to
        /// its last four characters when no phone is stored in preferences.
        /// </summary>
        private string sendcode;

        /// <summary>
        /// Countdown text shown to the user; set on each timer tick and forced to "00" when the
        /// page disappears.
        /// </summary>
        private string _counter;
        public string Counter { get => _counter; set { SetProperty(ref _counter, value); } }

        private bool _isTrustedDevice;
        public bool IsTrustedDevice { get => _isTrustedDevice; set { SetProperty(ref _isTrustedDevice, value); } }

        public int TotalSeconds { get => totalSeconds; set { SetProperty(ref totalSeconds, value); } }

        /// <summary>
        /// When true, NextCommandExecute sends nothing and only hides the loading overlay; within
        /// this class only OnDisappearing sets it back to false.
        /// </summary>
        public bool CodeEntryHasError
        {
            get => codeEntryHasError;
            set { SetProperty(ref codeEntryHasError, value); }
        }

        private bool codeEntryHasError;

        /// <summary>
        /// Holds a format template, not finished text: the getter fills its placeholder with the
        /// recipient each time it is read, so the resend commands set only the template.
        /// </summary>
        private string recipientString = AppResources.TwoFactor_Recipient_Email_Title;
        public string RecipientString
        {
            get
            {
                // Email mode shows the stored address in full.
                if (!IsResendBySMS)
                {
                    var RecipientEmail = Preferences.Get("tempEmail", "");
                    return string.Format(recipientString, RecipientEmail);
                }
                else
                {
                    // SMS mode masks the phone and shows only its last four characters.
                    var RecipientPhone = Preferences.Get("tempPhone", "");
                    if (!string.IsNullOrEmpty(RecipientPhone))
                    {
                        // For a stored phone "5512345678", Count() is 10, Substring(6) gives
                        // "5678" and the text becomes "****** 5678".
                        string str = "****** " + Preferences.Get("tempPhone", "").Substring(Preferences.Get("tempPhone", "").Count() - 4);
                        return string.Format(recipientString, str);
                    }
                    else if(!string.IsNullOrEmpty(sendcode))
                    {
                        int indice = sendcode.Length - 4;
                        string SMScode = sendcode.Substring(indice, 4);
                        return string.Format(recipientString, "****** " + SMScode);
                    }
                    // With neither source, the template is returned unformatted.
                    return recipientString;
                }
            }
            set
            {
                SetProperty(ref recipientString, value);
            }
        }

        /// <summary>
        /// Set only by the timer: false while the countdown runs and true once it reaches zero;
        /// both resend commands do nothing while it is false.
        /// </summary>
        private bool isResendButtonEnabled;
        public bool IsResendButtonEnabled
        {
            get => isResendButtonEnabled;
            set { SetProperty(ref isResendButtonEnabled, value); }
        }

        /// <summary>
        /// Selects which branch of RecipientString is used; set by the resend commands.
        /// </summary>
        private bool isResendBySMS;
        public bool IsResendBySMS
        {
            get => isResendBySMS;
            set { SetProperty(ref isResendBySMS, value); }
        }

        private string code;
        public string Code
        {
            get => code;
            set { SetProperty(ref code, value); }
        }

        /// <summary>
        /// Message shown under the code entry; it starts as the wrong-format text and is replaced
        /// by the server's message or the local wrong-code text when validation fails.
        /// </summary>
        private string errorMessage = AppResources.TwoFactor_WrongFormat_NumberCode;
        public string ErrorMessage
        {
            get => errorMessage;
            set { SetProperty(ref errorMessage, value); }
        }

        /// <summary>
        /// Border color looked up from application resources; validation failures switch it to the
        /// "Monza" resource.
        /// </summary>
        private Color codeEntryBorderColor = (Color)Application.Current.Resources["RollingStone"];
        public Color CodeEntryBorderColor
        {
            get => codeEntryBorderColor;
            set { SetProperty(ref codeEntryBorderColor, value); }
        }

        /// <summary>
        /// Set to true as soon as a validation request is about to be sent, whatever its outcome.
        /// </summary>
        private bool codeSended = false;
        public bool CodeSended
        {
            get => codeSended;
            set { SetProperty(ref codeSended, value); }
        }

        /// <summary>
        /// Passed on to the new password page; when it is false for a logged-out user with no
        /// bearer token, OnAppearing hides the SMS option.
        /// </summary>
        private bool fromMore;
        public bool FromMore
        {
            get => fromMore;
            set { SetProperty(ref fromMore, value); }
        }

        /// <summary>
        /// Whether the SMS resend option is offered; OnAppearing can only turn it off, starting
        /// from true.
        /// </summary>
        private bool showSmsButton = true;
        public bool ShowSmsButton
        {
            get => showSmsButton;
            set { SetProperty(ref showSmsButton, value); }
        }

        private string contactLabel;
        public string ContactLabel
        {
            get => contactLabel;
            set { SetProperty(ref contactLabel, value); }
        }

        /// <summary>
        /// Wires the commands and starts the first countdown at once, so the resend buttons stay
        /// disabled for the first 30 seconds.
        /// </summary>
        public ResetPasswordViewModel()
        {
            Analytics.TrackEvent(TAG + "-Constructor");

            HelpCommand = new Command(() => HelpCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            ResendSmsCommand = new Command(() => ResendSmsCommandExecute());
            ResendEmailCommand = new Command(() => ResendEmailCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            ContactLabel = AppResources.ContactServiceCenterMessage;
            StartTimer();
        }

        /// <summary>
        /// Starts the reset transaction and then settles ShowSmsButton; it is async void, so
        /// callers cannot await it and every exception has to be caught here.
        /// </summary>
        public async void OnAppearing()
        {
            Analytics.TrackEvent(TAG + "-OnAppearing");
            try
            {
                // Delivery is always EMAIL for this first request; the language argument is
                // English only when the stored language is "en-US", otherwise Spanish, which
                // includes the "en-MX" default.
                StartResetPasswordOutput startResetPasswordResponse = await UserApiService.PostStartResetPassword(new StartResetPasswordInput()
                {
                    Email = Preferences.Get("tempEmail", "default@mail.com"),
                    DeviceId = CrossDeviceInfo.Current.Id,
                    DeliveryMethod = "EMAIL"
                }, GlobalValues.ApiKey, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                
                // Only a non-null response replaces the stored transaction id that the resend and
                // validate calls read.
                if(startResetPasswordResponse != null)
                Preferences.Set("tempTransactionId", startResetPasswordResponse.TransactionId.ToString());

                var BearerToken = Preferences.Get("BearerToken", "");
                // Logged in with both an API key and a bearer token: SMS is offered only when the
                // profile has a non-empty phone; a null profile hides it and a failing call leaves
                // it unchanged.
                if (GlobalValues.IsLogIn)
                {
                    var ApiKey = GlobalValues.ApiKey;
                    if (!string.IsNullOrEmpty(ApiKey) && !string.IsNullOrEmpty(BearerToken))
                    {
                        try
                        {
                            var response = await SendersApiService.GetProfile(ApiKey, BearerToken, CrossDeviceInfo.Current.Id, (int)Enums.LanguagesEnum.English);
                            if (response != null)
                            {
                                ShowSmsButton = !string.IsNullOrEmpty(response.Phone);
                            }
                            else
                            {
                                ShowSmsButton = false;   
                            }
                        }
                        catch (Exception e)
                        {
                            Crashes.TrackError(e);
                        }
                    }
                }
                else if (!FromMore && string.IsNullOrEmpty(BearerToken))
                {
                    ShowSmsButton = false;
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            finally
            {
                // Hides the loading overlay on every path, whether the requests succeeded or
                // threw.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Clears the entered code and the error flag so that a later visit starts with a usable
        /// Next command.
        /// </summary>
        public void OnDisappearing() 
        {
            Analytics.TrackEvent(TAG + "-OnDisappearing");
            Counter = "00";
            Code = String.Empty;
            CodeEntryHasError = false;
        }

        /// <summary>
        /// Validates the entered code against the current transaction; the loading overlay is shown
        /// first and each failing or skipped branch hides it.
        /// </summary>
        public async void NextCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            Analytics.TrackEvent(TAG + "-NextCommandExecute");
            // A previous error blocks submission until CodeEntryHasError is cleared, and a blank
            // code is ignored.
            if (!CodeEntryHasError)
            {
                if (!string.IsNullOrWhiteSpace(Code))
                {
                    try
                    {
                        CodeSended = true;
                        // long.Parse throws on any non-numeric code; that lands in the general
                        // catch below and shows the wrong-code message.
                        ValidateResetPasswordOutput validateResetPswResponse = await UserApiService.PostValidateResetPassword(new ValidateResetPasswordInput()
                        {
                            TransactionId = Preferences.Get("tempTransactionId", ""),
                            DeviceId = CrossDeviceInfo.Current.Id,
                            VerificationCode = long.Parse(Code)
                        }, GlobalValues.ApiKey, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                        if (validateResetPswResponse != null)
                        {
                            // The validation response carries a new transaction id, which is
                            // stored for the new password step before navigating there.
                            Preferences.Set("tempTransactionId", validateResetPswResponse.TransactionId);
                            await Navigation.PushAsync(new NewPasswordPage(FromMore));
                        }
                        else
                        {
                            UserDialogs.Instance.HideLoading();
                        }
                    }
                    catch (ApiException e)
                    {
                        // Server-side rejection: the error body is parsed, and only an error whose
                        // field name is exactly "verificationCode:" is shown on the entry; other
                        // errors mark nothing.
                        Crashes.TrackError(e);
                        UserDialogs.Instance.HideLoading();
                        var errors = await HandleError.GetErrors(Navigation, e.Content);

                        if (errors.Any(a => a.FieldName.Equals("verificationCode:")))
                        {
                            var error = errors.FirstOrDefault(f => f.FieldName.Equals("verificationCode:"));
                            ErrorMessage = error.Messages.FirstOrDefault();
                            CodeEntryHasError = true;
                            CodeEntryBorderColor = (Color)Application.Current.Resources["Monza"];
                        }
                    }
                    catch (Exception e)
                    {
                        // Any other failure, including a parse error, is shown as a wrong code
                        // with the error border.
                        Crashes.TrackError(e);
                        ErrorMessage = AppResources.TwoFactor_Wrong_NumberCode;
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
        /// Asks the server to resend the code by email under the current transaction, then switches
        /// the recipient text to email mode and restarts the countdown.
        /// </summary>
        public async void ResendEmailCommandExecute()
        {
            try 
            { 
                // Ignored while the countdown runs.
                if (IsResendButtonEnabled)
                {
                    Analytics.TrackEvent(TAG + "-ResendEmailCommandExecute");
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                    var resend = new
                    {
                        TransactionId = Preferences.Get("tempTransactionId", ""),
                        DeliveryMethod = "EMAIL",
                        DeviceId = CrossDeviceInfo.Current.Id
                    };

                    ResendVerifyCodeOutput resendVerifyCodeOutput = await UserApiService.PostReSendVerificationCode(new { resend.TransactionId, resend.DeliveryMethod, resend.DeviceId }, GlobalValues.ApiKey, Preferences.Get("BearerToken", ""), Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                    
                    // The resend response issues a new transaction id, which replaces the stored
                    // one so that the next validate or resend continues from it.
                    if (resendVerifyCodeOutput != null)
                        Preferences.Set("tempTransactionId", resendVerifyCodeOutput.NewTransactionId.ToString());

                    IsResendBySMS = false;

                    RecipientString = AppResources.TwoFactor_Recipient_Email_Title;

                    StartTimer();

                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (ApiException e)
            {
                Crashes.TrackError(e);
                UserDialogs.Instance.HideLoading();
                var errors = await HandleError.GetErrors(Navigation, e.Content);
                // Restarting the timer after a server error disables resending again for another
                // 30 seconds.
                StartTimer();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            finally
            {
                // Runs even when the resend was ignored, so the contact label is reset on every
                // tap.
                UserDialogs.Instance.HideLoading();
                ContactLabel = AppResources.ContactServiceCenterMessage;
            }
        }

        /// <summary>
        /// Same flow as the email resend but with SMS delivery; it also keeps the destination the
        /// server reports so that RecipientString can mask it.
        /// </summary>
        public async void ResendSmsCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-ResendSmsCommandExecute");

            try
            {
                if (IsResendButtonEnabled)
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                    var resend = new
                    {
                        TransactionId = Preferences.Get("tempTransactionId", ""),
                        DeliveryMethod = "SMS",
                        DeviceId = CrossDeviceInfo.Current.Id
                    };
                    var requestBody = JsonConvert.SerializeObject(new { resend.TransactionId, resend.DeliveryMethod, resend.DeviceId });
                    ResendVerifyCodeOutput resendVerifyCodeOutput = await UserApiService.PostReSendVerificationCode(new { resend.TransactionId, resend.DeliveryMethod, resend.DeviceId }, GlobalValues.ApiKey, Preferences.Get("BearerToken", ""), Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                    if (resendVerifyCodeOutput != null)
                    {
                        // Saved for RecipientString's fallback when no phone is in preferences.
                        sendcode = resendVerifyCodeOutput.SentCodeTo;
                        Preferences.Set("tempTransactionId", resendVerifyCodeOutput.NewTransactionId.ToString());
                    }

                    UserDialogs.Instance.HideLoading();

                    IsResendBySMS = true;

                    RecipientString = AppResources.TwoFactor_Recipient_Phone_Title;

                    StartTimer();
                }
            }
            catch (ApiException e)
            {
                Crashes.TrackError(e);
                UserDialogs.Instance.HideLoading();
                var errors = await HandleError.GetErrors(Navigation, e.Content);
                StartTimer();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                // Switches the contact text to the SMS variant on every tap, including ignored
                // taps and failures.
                ContactLabel = AppResources.SignIn_TwoFactorAuth_ContactServiceCenterSMSLabel;
            }
        }

        /// <summary>
        /// Shows the loading overlay, then pops one level in Shell navigation through the relative
        /// route "..".
        /// </summary>
        public async void BackCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            Analytics.TrackEvent(TAG + "-BackCommandExecute");

            await Shell.Current.GoToAsync("..");
        }

        public void HelpCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-HelpCommandExecute");
            try 
            { 
                // Opens the help popup; a failure is only reported to crash tracking.
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Starts a one-second timer on the main thread that counts TotalSeconds down and toggles
        /// the resend button.
        /// </summary>
        public void StartTimer()
        {
            Analytics.TrackEvent(TAG + "-StartTimer");

            // Resetting the shared counter also restarts the countdown for any timer callback
            // still running, since every callback decrements this same property.
            TotalSeconds = 30;

            MainThread.BeginInvokeOnMainThread(() =>
            {
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    // Device.StartTimer repeats while the callback returns true. The first tick
                    // takes 30 to 29 and shows "29"; the tick that reaches 0 shows "0", enables
                    // resending and returns false, which stops the timer.
                    var totalSecondsconfigured = --TotalSeconds;
                    var interval = totalSecondsconfigured > 0;

                    if (interval)
                    {
                        Counter = totalSecondsconfigured.ToString();
                        IsResendButtonEnabled = false;
                        return interval;
                    }

                    Counter = "0";
                    IsResendButtonEnabled = true;

                    return interval;
                });
            });
        }
    }
}
