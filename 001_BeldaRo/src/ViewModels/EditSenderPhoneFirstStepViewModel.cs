/*
 * Drives a verification-code screen used while registering or editing a sender's phone: it
 * requests a code, counts down before a resend is allowed, resends by e-mail or SMS, and submits
 * the code. OnAppearing loads the saved transaction-flow record by the "PreparationId" preference
 * and asks the server to send a code, either through init registration or a plain
 * verification-code request. The account flags in GlobalValues and the FromMore property choose
 * the route. NextCommandExecute pushes the second edit step, saves the profile, or completes
 * registration and stores a bearer token. These steps share state through Preferences keys
 * ("tempEmail", "tempPhone", "tempPhone2", "tempTransactionId", "BearerToken", "Language") and
 * through the TransactionId and sendcode fields. LoadReceiverDetails must set CurrentSender before
 * Next can do anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using BeldaRo.Biometrics;
using Refit;
using Xamarin.Forms;
using XF.Material.Forms.UI.Dialogs;
using Xamarin.Essentials;
using BeldaRo.Data;
using BeldaRo.Data.SQLite;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.Senders.SaveProfileInput;
using BeldaRo.Data.User.InitRegistrationInput;
using BeldaRo.Data.User.ResendVerifyCodeInput;
using BeldaRo.Data.User.VerifyCodeInput;
using BeldaRo.Helpers.SQLite;
using System.Runtime.CompilerServices;
using BeldaRo.Localization;
using Plugin.DeviceInfo;
using BeldaRo.Data.Senders.ProfileOutput;
using BeldaRo.Data.User.InitRegistrationOutput;
using BeldaRo.Data.User.ResendVerifyCodeEditPhoneOutput;
using BeldaRo.Data.User.ResendVerifyCodeOutput;
using BeldaRo.Data.User.VerifyCodeOutput;
using BeldaRo.Utils;
using BeldaRo.Views;
using Microsoft.AppCenter.Analytics;
using Xamarin.CommunityToolkit.Extensions;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Crashes;
using BeldaRo.Models;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// View model bound to the first phone-edit step. The constructor starts the resend countdown
    /// at once. The public OnAppearing, OnDisappearing and LoadReceiverDetails methods are entry
    /// points for the page. Before LoadReceiverDetails has supplied a non-null sender,
    /// NextCommandExecute only hides the loader.
    /// </summary>
    public class EditSenderPhoneFirstStepViewModel : BaseViewModel
    {
        /// <summary>
        /// Passed as the application-token argument to every UserApiService and SendersApiService
        /// call in this class, together with a language id.
        /// </summary>
        private const string AppToken = "YOUR_APP_TOKEN";
        /// <summary>
        /// Each command is wired in the constructor to the matching Execute method with no
        /// CanExecute. Resend gating is therefore done inside the resend methods by checking
        /// IsResendButtonEnabled.
        /// </summary>
        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command NextCommand { get; set; }
        public Command ResendSmsCommand { get; set; }
        public Command ResendEmailCommand { get; set; }
        /// <summary>
        /// Prefix for Analytics event names, so the constructor logs
        /// "EditSenderPhoneFirstStepViewModel-Constructor" and the other methods follow the same
        /// "TAG-Method" pattern.
        /// </summary>
        public static string TAG = nameof(EditSenderPhoneFirstStepViewModel);
        /// <summary>
        /// Backing field for TotalSeconds. StartTimer resets it to 30, and the ticker lowers it by
        /// one each second until it reaches zero.
        /// </summary>
        int totalSeconds = 30;
        /// <summary>
        /// Server transaction id from the latest code request. SetProfile sends it, and e-mail and
        /// SMS resends pass it back and replace it with NewTransactionId. CompleteRegistration
        /// reads the "tempTransactionId" preference instead, which some init-registration paths
        /// update without touching this field.
        /// </summary>
        private string TransactionId;
        /// <summary>
        /// Destination reported by the server for an SMS code. RecipientString masks it only when
        /// the "tempPhone" preference is empty, because that preference takes priority.
        /// </summary>
        private string sendcode;

        /// <summary>
        /// Controls the SMS resend button. Only LoadReceiverDetails writes it, from whether the
        /// sender has a phone.
        /// </summary>
        private bool showSmsButton;
        public bool ShowSmsButton
        {
            get => showSmsButton;
            set => SetProperty(ref showSmsButton, value);
        }

        /// <summary>
        /// Countdown text shown to the user. The ticker writes the remaining seconds and "0" when
        /// done, and OnDisappearing writes "00".
        /// </summary>
        private string _counter;
        public string Counter
        {
            get => _counter;
            set => SetProperty(ref _counter, value);
        }

        private bool _isTrustedDevice;
        public bool IsTrustedDevice
        {
            get => _isTrustedDevice;
            set => SetProperty(ref _isTrustedDevice, value);
        }

        /// <summary>
        /// Every write goes through SetProperty, so each tick notifies both this value and Counter,
        /// which the ticker sets right after.
        /// </summary>
        public int TotalSeconds { get=> totalSeconds; set{ SetProperty(ref totalSeconds, value);} }
        /// <summary>
        /// True after an empty code or a rejected verification. While it is true,
        /// NextCommandExecute skips all work and only hides the loader. Within this class only
        /// OnDisappearing clears it.
        /// </summary>
        private bool codeEntryHasError;
        public bool CodeEntryHasError { get => codeEntryHasError; set => SetProperty(ref codeEntryHasError, value); }


        /// <summary>
        /// Holds a composite format whose first placeholder receives the masked phone or the
        /// e-mail. The resend methods swap it between the e-mail and phone title resources.
        /// </summary>
        private string recipientString = AppResources.TwoFactor_Recipient_Email_Title;
        /// <summary>
        /// Builds the recipient text at read time. SMS mode masks a phone, choosing "tempPhone2"
        /// over "tempPhone", and uses sendcode only when "tempPhone" is empty. E-mail mode shows
        /// the full "tempEmail". A stored phone shorter than four characters makes Substring throw.
        /// </summary>
        public string RecipientString { 
            get
            {
                if (IsResendBySMS)
                {
                    if (!string.IsNullOrEmpty(Preferences.Get("tempPhone", "")))
                    {
                        if (!string.IsNullOrEmpty(Preferences.Get("tempPhone2", "")))
                        {
                            // Keeps only the last four characters: a "tempPhone2" value of
                            // "5551234567" (length 10) gives Substring(6) = "4567", so the text
                            // reads "****** 4567".
                            return string.Format(recipientString, "****** " + Preferences.Get("tempPhone2", "").Substring(Preferences.Get("tempPhone2", "").Count() - 4));
                        }
                        else
                        {
                            return string.Format(recipientString, "****** " + Preferences.Get("tempPhone", "").Substring(Preferences.Get("tempPhone", "").Count() - 4));

                        }
                    }
                    else if (!string.IsNullOrEmpty(sendcode))
                    {
                        // Example: sendcode "+15551234567" has length 12, so tam = 8 and the four
                        // characters from index 8 are "4567".
                        int tam = sendcode.Length-4;
                        string last4 = sendcode.Substring(tam, 4);
                        return string.Format(recipientString, "****** " + last4);
                    }
                    else
                    {
                        // With no known destination, the format string is returned unfilled,
                        // placeholder included.
                        return recipientString;
                    }
                            
                }
                else
                {
                    // In e-mail mode the address is shown in full, unmasked, whenever "tempEmail"
                    // is stored and non-empty.
                    if (!string.IsNullOrEmpty(Preferences.Get("tempEmail", "")))
                    {
                        return string.Format(recipientString, Preferences.Get("tempEmail", ""));
                    }
                    else
                    {
                        return recipientString;
                    }
                }
            }
            // The setter replaces the template, not the displayed text. The resend methods assign
            // a title resource here, which also raises the change that refreshes the bound
            // recipient text.
            set => SetProperty(ref recipientString, value);
        }

        /// <summary>
        /// False while the countdown runs. Both resend methods return without any request while it
        /// is false, and the ticker sets it true when the count reaches zero.
        /// </summary>
        private bool isResendButtonEnabled;
        public bool IsResendButtonEnabled { get => isResendButtonEnabled; set => SetProperty(ref isResendButtonEnabled, value); }
        /// <summary>
        /// Selects the phone branch or the e-mail branch of the RecipientString getter. The SMS
        /// resend sets it true and the e-mail resend sets it false.
        /// </summary>
        private bool isResendBySMS;
        public bool IsResendBySMS { get => isResendBySMS; set => SetProperty(ref isResendBySMS, value); }

        /// <summary>
        /// Entered verification code. SetProfile parses it with int.Parse and CompleteRegistration
        /// with long.Parse. Non-numeric or too-large text throws inside Next's inner try and is
        /// reported as a wrong code.
        /// </summary>
        private string code;
        public string Code { get => code; set => SetProperty(ref code, value); }

        /// <summary>
        /// Raw record fetched in OnAppearing by PreparationId. The SMS resend for new accounts
        /// converts it again to rebuild ConvertedSqlData.
        /// </summary>
        private TransactionFlow sqlData = new TransactionFlow();
        public TransactionFlow SqlData
        {
            get => sqlData;
            set => SetProperty(ref sqlData, value);
        }

        /// <summary>
        /// Converted form of SqlData whose SenderInfo supplies every name, address and phone field
        /// sent to the server. Addresses over 50 characters are cut and last names trimmed before
        /// most requests.
        /// </summary>
        private TransactionFlowConverted convertedSqlData = new TransactionFlowConverted();
        public TransactionFlowConverted ConvertedSqlData
        {
            get => convertedSqlData;
            set => SetProperty(ref convertedSqlData, value);
        }
        /// <summary>
        /// Text shown under the code entry. It starts as the wrong-format message and is replaced
        /// by a server message or the wrong-code message on failure.
        /// </summary>
        private string errorMessage = AppResources.TwoFactor_WrongFormat_NumberCode;
        public string ErrorMessage { get => errorMessage; set => SetProperty(ref errorMessage, value); }

        /// <summary>
        /// Uses the "RollingStone" application resource when an Application exists, otherwise
        /// black. The error paths switch it to the "Monza" resource.
        /// </summary>
        private Color codeEntryBorderColor = Application.Current != null ? (Color)Application.Current.Resources["RollingStone"] : Color.FromHex("#000000");
        public Color CodeEntryBorderColor { get => codeEntryBorderColor; set => SetProperty(ref codeEntryBorderColor, value); }

        /// <summary>
        /// Chooses between the edit-from-more flow and the registration or profile flows in every
        /// command. Nothing in this class assigns it, so it comes from outside.
        /// </summary>
        private bool fromMore;
        public bool FromMore { get => fromMore; set => SetProperty(ref fromMore, value); }

        /// <summary>
        /// Sender being edited. Next writes the entered code, and possibly "tempPhone2", into this
        /// object before passing it to the second step page.
        /// </summary>
        private ProfileOutput currentSender;
        public ProfileOutput CurrentSender
        {
            get => currentSender;
            set => SetProperty(ref currentSender, value);
        }

        /// <summary>
        /// Binds all six commands. It starts the 30-second countdown immediately, so the resend
        /// buttons stay disabled for the first half minute.
        /// </summary>
        public EditSenderPhoneFirstStepViewModel()
        {
            Analytics.TrackEvent(TAG + "-Constructor");
            HelpCommand = new Command(() => HelpCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            ResendSmsCommand = new Command(() => ResendSmsCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            ResendEmailCommand = new Command(() => ResendEmailCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            StartTimer();
        }
        /// <summary>
        /// Shows the loader, then either resets the send-money flow and pushes a new SendMoneyPage,
        /// or, when FromMore is set, pops one level with the relative route "..".
        /// </summary>
        private async void CloseCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            if (!FromMore)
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
        /// Requests the first code for this screen. With a stored record it normalises the sender
        /// and, depending on FromMore and IsNewAccount, calls init registration or sends a code.
        /// Without a record it only sends an e-mail code with the bearer token. All failures are
        /// logged, and API errors are also shown to the user.
        /// </summary>
        public async void OnAppearing()
        {
            Analytics.TrackEvent(TAG + "-OnAppearing");
            try
            {
                // The preference defaults to "", and Guid.Parse("") throws FormatException. A
                // missing PreparationId therefore skips every request and ends in the general
                // catch, which only logs.
                Guid prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
                // A null result takes the final else branch, which needs no sender data and just
                // asks for an e-mail code for the signed-in user.
                SqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);

                if (SqlData != null)
                {
                    ConvertedSqlData = TransactionFlowConverter.ConvertFrom(SqlData);

                    #region ConvertedSqlData Change
                    // Cuts addresses longer than 50 characters to their first 49. A 60-character
                    // address becomes 49 characters, while one of exactly 50 passes unchanged.
                    if (ConvertedSqlData != null &&
                        ConvertedSqlData.SenderInfo != null &&
                        !string.IsNullOrWhiteSpace(ConvertedSqlData.SenderInfo.Address) &&
                        ConvertedSqlData.SenderInfo.Address.Length > 50
                       )
                    {
                        ConvertedSqlData.SenderInfo.Address = ConvertedSqlData.SenderInfo.Address.Substring(0, 49);
                    }


                    // Last1 is trimmed only when it has non-space text. Last2 uses IsNullOrEmpty,
                    // so an all-space Last2 is trimmed to "".
                    if (ConvertedSqlData != null && ConvertedSqlData.SenderInfo != null && !string.IsNullOrWhiteSpace(ConvertedSqlData.SenderInfo.Last1))
                    {
                        ConvertedSqlData.SenderInfo.Last1 = ConvertedSqlData.SenderInfo.Last1.Trim();
                    }

                    if (ConvertedSqlData != null && ConvertedSqlData.SenderInfo != null && !string.IsNullOrEmpty(ConvertedSqlData.SenderInfo.Last2))
                    {
                        ConvertedSqlData.SenderInfo.Last2 = ConvertedSqlData.SenderInfo.Last2.Trim();
                    }
                    #endregion

                    // Edit-from-more route: it always starts a new registration with e-mail
                    // delivery, whatever the account flags say.
                    if (FromMore)
                    {
                        UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                        if (ConvertedSqlData != null && ConvertedSqlData.SenderInfo != null)
                        {


                            var initRegistrationOutput = await UserApiService.PostInitRegistration(new InitRegistrationInput
                            {
                                Email = Preferences.Get("tempEmail", "default@mail.com"),
                                FirstName = ConvertedSqlData.SenderInfo.FirstName,
                                Last1 = ConvertedSqlData.SenderInfo.Last1,
                                Last2 = ConvertedSqlData.SenderInfo.Last2,
                                Address = ConvertedSqlData.SenderInfo.Address,
                                Country = "USA",
                                State = ConvertedSqlData.SenderInfo.State,
                                City = ConvertedSqlData.SenderInfo.City,
                                ZipCode = ConvertedSqlData.SenderInfo.Zip,
                                CellPhone = ConvertedSqlData.SenderInfo.Phone,
                                DeliveryMethod = "EMAIL",
                                DeviceId = CrossDeviceInfo.Current.Id,
                                AgreedTermsAndConditions = true,
                                Password = await SecureStorage.GetAsync("tempPassword")
                            }, AppToken, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                            // Saves the server's SendCodeTo as "tempPhone" so RecipientString can
                            // mask it. The transaction id goes both to the field used by resends
                            // and to the preference read by CompleteRegistration.
                            if (initRegistrationOutput != null)
                            {
                                TransactionId = initRegistrationOutput.TransactionId.ToString();
                                Preferences.Set("tempPhone", initRegistrationOutput.SendCodeTo);
                                Preferences.Set("tempTransactionId", initRegistrationOutput.TransactionId.ToString());
                                // Logs the same "Registrations" event with e-mail and platform to
                                // Analytics, firebaseAnalytics and BranchService. It logs only
                                // when a "tempEmail" value is stored.
                                if (!string.IsNullOrEmpty(Preferences.Get("tempEmail", "")))
                                {
                                    Dictionary<string, string> param = new Dictionary<string, string>();
                                    param.Add("Email", Preferences.Get("tempEmail", ""));
                                    param.Add("Device", DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "Android");
                                    Analytics.TrackEvent("Registrations", param);
                                    firebaseAnalytics.LogEvent("Registrations", param);
                                    BranchService.TrackEvent("Registrations", (Preferences.Get("tempEmail", ""), "Device: " + (DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "Android")));
                                }
                            }
                        }
                        UserDialogs.Instance.HideLoading();
                    }
                    else
                    {
                        // Has its own try, so an API error here shows the server errors and also
                        // navigates back with "..". The outer catch only shows the errors.
                        try
                        {
                            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                            var EmailEntry = Preferences.Get("tempEmail", "default@mail.com");

                            // New accounts start registration with the sender's data. Existing
                            // accounts only ask the server to send an e-mail code, authenticated
                            // by the stored bearer token.
                            if (GlobalValues.IsNewAccount)
                            {
                                

                                if (ConvertedSqlData != null && ConvertedSqlData.SenderInfo != null)
                                {
                                    var initRegistrationOutput = await UserApiService.PostInitRegistration(new InitRegistrationInput
                                    {
                                        Email = EmailEntry,
                                        FirstName = ConvertedSqlData.SenderInfo.FirstName,
                                        Last1 = ConvertedSqlData.SenderInfo.Last1,
                                        Last2 = ConvertedSqlData.SenderInfo.Last2,
                                        Address = ConvertedSqlData.SenderInfo.Address,
                                        Country = "USA",
                                        State = ConvertedSqlData.SenderInfo.State,
                                        City = ConvertedSqlData.SenderInfo.City,
                                        ZipCode = ConvertedSqlData.SenderInfo.Zip,
                                        CellPhone = ConvertedSqlData.SenderInfo.Phone,
                                        DeliveryMethod = "EMAIL",
                                        DeviceId = CrossDeviceInfo.Current.Id,
                                        AgreedTermsAndConditions = true,
                                        Password = await SecureStorage.GetAsync("tempPassword")
                                    }, AppToken, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                    if (initRegistrationOutput != null)
                                    {
                                        // An empty Guid is treated as no registration, so neither
                                        // id nor phone is stored. Unlike the edit branch,
                                        // "tempPhone" is set to the sender's own phone rather than
                                        // the server's SendCodeTo.
                                        if (initRegistrationOutput.TransactionId != Guid.Empty)
                                        {
                                            TransactionId = initRegistrationOutput.TransactionId.ToString();
                                            Preferences.Set("tempTransactionId", initRegistrationOutput.TransactionId.ToString());
                                            Preferences.Set("tempPhone", ConvertedSqlData.SenderInfo.Phone);
                                            // Preferences returns the default only when the key is
                                            // absent. EmailEntry is empty only when "tempEmail"
                                            // was stored as "", and the logged Email parameter
                                            // re-reads the stored preference.
                                            if (!string.IsNullOrEmpty(EmailEntry))
                                            {
                                                Dictionary<string, string> param = new Dictionary<string, string>();
                                                param.Add("Email", Preferences.Get("tempEmail", ""));
                                                param.Add("Device", DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "Android");
                                                Analytics.TrackEvent("Registrations", param);
                                                firebaseAnalytics.LogEvent("Registrations", param);

                                                BranchService.TrackEvent("Registrations", (EmailEntry, "Device: " + (DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "Android")));
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {

                                // Requests an e-mail code for the signed-in user. A blank
                                // SendCodeTo keeps the previous TransactionId. A null response
                                // throws NullReferenceException, which the inner general catch
                                // logs before returning.
                                var resendVerifyCodeEditPhoneOutput = await UserApiService.PostSendVerificationCode(new ResendVerifyCodeInput("EMAIL", CrossDeviceInfo.Current.Id), AppToken, Preferences.Get("BearerToken", ""), Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                if (!string.IsNullOrWhiteSpace(resendVerifyCodeEditPhoneOutput.SendCodeTo))
                                {
                                    TransactionId = resendVerifyCodeEditPhoneOutput.TransactionId;
                                    Preferences.Set("tempTransactionId", TransactionId);

                                }

                            }
                            UserDialogs.Instance.HideLoading();
                        }
                        catch (ApiException apiException)
                        {
                            // Shows the server's error content through HandleError.GetErrors, then
                            // leaves this screen with a relative "..".
                            Crashes.TrackError(apiException);
                            var error = apiException;
                            UserDialogs.Instance.HideLoading();
                            await HandleError.GetErrors(Navigation, error.Content);
                            await Shell.Current.GoToAsync("..");

                        }
                        catch (Exception ex)
                        {
                            // Leaves quietly after logging. The outer finally still runs and hides
                            // the loader again.
                            UserDialogs.Instance.HideLoading();
                            Crashes.TrackError(ex);
                            return;
                        }
                    }

                }
                else
                {
                    // No stored record: the same e-mail code request as for existing accounts,
                    // outside the inner try, so its errors reach the outer catches.
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                    var resendVerifyCodeEditPhoneOutput = await UserApiService.PostSendVerificationCode(new ResendVerifyCodeInput("EMAIL", CrossDeviceInfo.Current.Id), AppToken, Preferences.Get("BearerToken", ""), Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                    if (!string.IsNullOrWhiteSpace(resendVerifyCodeEditPhoneOutput.SendCodeTo))
                    {
                        TransactionId = resendVerifyCodeEditPhoneOutput.TransactionId;
                        Preferences.Set("tempTransactionId", TransactionId);
                    }
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (ApiException e)
            {
                // API failures are shown through HandleError but do not navigate, unlike the inner
                // handler of the record branch.
                Crashes.TrackError(e);
                var error = e;
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, error.Content);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                // Runs on every exit, including the early return in the inner catch, so the loader
                // is hidden whichever branch ran.
                UserDialogs.Instance.HideLoading();
            }
            return;
        }

        /// <summary>
        /// Stores the sender for Next. The SMS button state changes only when
        /// GlobalValues.IsBtnPhone is set, shown when the sender has a phone. A null sender hides
        /// the button but leaves any earlier CurrentSender in place.
        /// </summary>
        public void LoadReceiverDetails(ProfileOutput _currentSender)
        {
            try
            {
                if (_currentSender != null)
                {
                    CurrentSender = _currentSender;
                    if (GlobalValues.IsBtnPhone)
                    {
                        ShowSmsButton = !string.IsNullOrEmpty(_currentSender.Phone);
                    }

                }
                else
                {
                    ShowSmsButton = false;
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                // Hides the loader even though this method never shows it, clearing one left open
                // by a caller.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Resets the visible countdown, the entered code and the error flag. A running Device
        /// timer keeps ticking until its count reaches zero, because only the callback's return
        /// value stops it.
        /// </summary>
        public void OnDisappearing()
        {
            Analytics.TrackEvent(TAG + "-OnDisappearing");
            Counter = "00";
            Code = string.Empty;
            CodeEntryHasError = false;
        }
        /// <summary>
        /// Submits the code along one of three routes. FromMore only hands the sender to the second
        /// step page. An existing account saves its profile with the code. A new account completes
        /// registration, stores the token and asks about biometrics. Empty codes and rejected codes
        /// set the entry's error state.
        /// </summary>
        public async void NextCommandExecute()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                Analytics.TrackEvent(TAG + "-NextCommandExecute");
                // A pending entry error or a missing sender makes Next a no-op, apart from hiding
                // the loader it just showed.
                if (!CodeEntryHasError && this.CurrentSender != null)
                {
                    // Whitespace-only input counts as empty and gets the wrong-format message,
                    // without any request.
                    if (!string.IsNullOrWhiteSpace(Code))
                    {
                        CurrentSender.VerificationCode = Code;
                        // Here the code is not checked on this screen. It travels in
                        // CurrentSender.VerificationCode, and "tempPhone2", when stored, replaces
                        // the sender's phone first.
                        if (FromMore)
                        {
                            if (!string.IsNullOrEmpty(Preferences.Get("tempPhone2", "")))
                            {
                                CurrentSender.Phone = Preferences.Get("tempPhone2", "");
                            }
                            await Navigation.PushAsync(new EditSenderPhoneSecondStepPage(CurrentSender, true));
                            return;
                        }
                        #region async call
                        try
                        {
                            // Existing account: it saves the converted sender data with the
                            // entered code and this screen's TransactionId. It sends
                            // DefaultLanguageId 1, takes SmsNotification from
                            // AppShell.AllowNotifications, and uses the bearer token for
                            // authorisation.
                            if (GlobalValues.IsNotNewAccount)
                            {
                                if (!string.IsNullOrEmpty(ConvertedSqlData.SenderInfo.Last1))
                                {
                                    ConvertedSqlData.SenderInfo.Last1 = ConvertedSqlData.SenderInfo.Last1.Trim();
                                }
                                if (!string.IsNullOrEmpty(ConvertedSqlData.SenderInfo.Last2))
                                {
                                    ConvertedSqlData.SenderInfo.Last2 = ConvertedSqlData.SenderInfo.Last2.Trim();
                                }
                                // int.Parse accepts at most 2147483647, so a code such as
                                // "12345678901" throws OverflowException. The general catch below
                                // then reports it as a wrong code.
                                var response = await SendersApiService.SetProfile(AppToken, Preferences.Get("BearerToken", ""), new SaveProfileInput
                                {
                                    Email = Preferences.Get("tempEmail", "default@mail.com"),
                                    FirstName = ConvertedSqlData.SenderInfo.FirstName,
                                    Last1 = ConvertedSqlData.SenderInfo.Last1,
                                    Last2 = ConvertedSqlData.SenderInfo.Last2,
                                    Address = ConvertedSqlData.SenderInfo.Address,
                                    Country = "USA",
                                    State = ConvertedSqlData.SenderInfo.State,
                                    City = ConvertedSqlData.SenderInfo.City,
                                    Zip = ConvertedSqlData.SenderInfo.Zip,
                                    Phone = ConvertedSqlData.SenderInfo.Phone,
                                    DeviceId = CrossDeviceInfo.Current.Id,
                                    VerificationCode = int.Parse(Code),
                                    TransactionId = TransactionId,
                                    DefaultLanguageId = 1,
                                    DOB = ConvertedSqlData.SenderInfo.DOB,
                                    SmsNotification = AppShell.AllowNotifications
                                }, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                // On success it records the data-added event to three sinks and
                                // marks the account as no longer new, then pushes RecipientsPage.
                                // A null response leaves the screen in place.
                                if (response != null)
                                {
                                    Analytics.TrackEvent("Personal_data_added");
                                    firebaseAnalytics.LogEvent("Personal_data_added");
                                    BranchService.TrackEvent("Personal_data_added", ("", ""));
                                    GlobalValues.IsNotNewAccount = true;
                                    GlobalValues.IsNewAccount = false;
                                    await Navigation.PushAsync(new RecipientsPage(true, false));

                                }

                            }
                            else
                            {
                                // New account: it completes registration with the id stored in
                                // "tempTransactionId", not the TransactionId field.
                                // IsTrustedDevice is sent as true regardless of the
                                // IsTrustedDevice property.
                                var verifyCodeOutput = await UserApiService.PostCompleteRegistration(new VerifyCodeInput
                                {
                                    TransactionId = Preferences.Get("tempTransactionId", ""),
                                    DeviceId = CrossDeviceInfo.Current.Id,
                                    VerificationCode = long.Parse(Code),
                                    IsTrustedDevice = true
                                }, AppToken, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                if (verifyCodeOutput != null)
                                {
                                    Analytics.TrackEvent("Personal_data_added");
                                    firebaseAnalytics.LogEvent("Personal_data_added");
                                    BranchService.TrackEvent("Personal_data_added", ("", ""));
                                    GlobalValues.IsNewAccount = false;
                                    AppShell.IsLogged = true;
                                    Preferences.Set("IsLogged", true);
                                    // The token is stored with the "bearer " prefix that later
                                    // calls pass as-is. The validity window is recorded as 30
                                    // minutes from the local clock.
                                    Preferences.Set("BearerToken", "bearer " + verifyCodeOutput.AccessToken);
                                    Preferences.Set("BearerTokenValidFrom", DateTime.Now);
                                    Preferences.Set("BearerTokenValidTo", DateTime.Now.AddMinutes(30));
                                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                                    {
                                        // On iOS a stored, non-empty "BiometricsAskBefore" string
                                        // is overwritten with the boolean true, and the
                                        // iOS-specific flag with false, before biometrics are
                                        // offered.
                                        if (!string.IsNullOrEmpty(Preferences.Get("BiometricsAskBefore", "")))
                                        {
                                            Preferences.Set("BiometricsAskBefore", true);
                                            Preferences.Set("BiometricsAskBeforeiOS", false);
                                        }
                                    }


                                    // Passes this page's name to BiometricUtils, which decides the
                                    // prompt and any navigation that follows.
                                    BiometricUtils.AskBiometricAccess("EditSenderPhoneFirstStepPage");


                                }
                                else
                                {
                                    UserDialogs.Instance.HideLoading();
                                }

                            }
                        }
                        catch (ApiException apiException)
                        {
                            // Shows the server errors first, then looks for a field named exactly
                            // "verificationCode:", colon included. If found, its first message
                            // moves into the entry's error state with the "Monza" border.
                            Crashes.TrackError(apiException);
                            var error = apiException;
                            UserDialogs.Instance.HideLoading();
                            List<Errors> errors = await HandleError.GetErrors(Navigation, error.Content);
                            if (errors.Any(a => a.FieldName.Equals("verificationCode:")))
                            {
                                ErrorMessage = errors.FirstOrDefault(f => f.FieldName.Equals("verificationCode:")).Messages.FirstOrDefault();
                                CodeEntryHasError = true;
                                CodeEntryBorderColor = (Color)Application.Current.Resources["Monza"];
                            }

                        }
                        catch (Exception ex)
                        {
                            // Any other failure, such as a parse exception or a null SenderInfo,
                            // is shown as a wrong code rather than a general error.
                            Crashes.TrackError(ex);
                            ErrorMessage = AppResources.TwoFactor_Wrong_NumberCode;
                            CodeEntryHasError = true;
                            CodeEntryBorderColor = (Color)Application.Current.Resources["Monza"];
                            UserDialogs.Instance.HideLoading();
                        }

                        #endregion

                    }
                    else
                    {
                        // Empty entry: it sets the format error and red border, which also blocks
                        // later Next taps until OnDisappearing resets the flag.
                        CodeEntryHasError = true;
                        ErrorMessage = AppResources.TwoFactor_WrongFormat_NumberCode;
                        CodeEntryBorderColor = (Color)Application.Current.Resources["Monza"];
                        UserDialogs.Instance.HideLoading();
                    }
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                }

            }
            catch (ApiException apiException)
            {
                // Catches failures outside the inner try, such as the push to the second step page
                // in the FromMore route. It only shows the server errors.
                Crashes.TrackError(apiException);
                var error = apiException;
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, error.Content);

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Resends by e-mail once the countdown has ended. withError records failures from the
        /// request paths that set it, and only when it stays false does the finally block restart
        /// the 30-second countdown. A general exception in the outer try is logged without setting
        /// it, so the countdown still restarts.
        /// </summary>
        public async void ResendEmailCommandExecute()
        {
            bool withError = false;
            if (IsResendButtonEnabled)
            {
                try
                {
                    Analytics.TrackEvent(TAG + "-ResendEmailCommandExecute");
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                    if (FromMore)
                    {
                        try
                        {
                            // With a sender it starts a new registration. Without one it resends
                            // against the current TransactionId. Address.Length here has no null
                            // guard, so a missing address throws and is caught below with
                            // withError set.
                            if (ConvertedSqlData.SenderInfo != null)
                            {
                                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                                #region ConvertedSqlData Change
                                // Same rule as in OnAppearing: longer than 50 characters keeps the
                                // first 49.
                                if (ConvertedSqlData.SenderInfo.Address.Length > 50)
                                {
                                    ConvertedSqlData.SenderInfo.Address = ConvertedSqlData.SenderInfo.Address.Substring(0, 49);
                                }

                                if (!string.IsNullOrEmpty(ConvertedSqlData.SenderInfo.Last1))
                                {
                                    ConvertedSqlData.SenderInfo.Last1 = ConvertedSqlData.SenderInfo.Last1.Trim();
                                }

                                if (!string.IsNullOrEmpty(ConvertedSqlData.SenderInfo.Last2))
                                {
                                    ConvertedSqlData.SenderInfo.Last2 = ConvertedSqlData.SenderInfo.Last2.Trim();
                                }
                                #endregion

                                var initRegistrationOutput = await UserApiService.PostInitRegistration(new InitRegistrationInput
                                {
                                    Email = Preferences.Get("tempEmail", "default@mail.com"),
                                    FirstName = ConvertedSqlData.SenderInfo.FirstName,
                                    Last1 = ConvertedSqlData.SenderInfo.Last1,
                                    Last2 = ConvertedSqlData.SenderInfo.Last2,
                                    Address = ConvertedSqlData.SenderInfo.Address,
                                    Country = "USA",
                                    State = ConvertedSqlData.SenderInfo.State,
                                    City = ConvertedSqlData.SenderInfo.City,
                                    ZipCode = ConvertedSqlData.SenderInfo.Zip,
                                    CellPhone = ConvertedSqlData.SenderInfo.Phone,
                                    DeliveryMethod = "EMAIL",
                                    DeviceId = CrossDeviceInfo.Current.Id,
                                    AgreedTermsAndConditions = true,
                                    Password = await SecureStorage.GetAsync("tempPassword")
                                }, AppToken, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                // Only the preference is updated here, so the TransactionId field
                                // keeps its older value for later resends and SetProfile.
                                if (initRegistrationOutput != null)
                                {
                                    Preferences.Set("tempTransactionId", initRegistrationOutput.TransactionId.ToString());
                                    if (!string.IsNullOrEmpty(Preferences.Get("tempEmail", "")))
                                    {
                                        Dictionary<string, string> param = new Dictionary<string, string>();
                                        param.Add("Email", Preferences.Get("tempEmail", ""));
                                        param.Add("Device", DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "Android");
                                        Analytics.TrackEvent("Registrations", param);
                                        firebaseAnalytics.LogEvent("Registrations", param);

                                        BranchService.TrackEvent("Registrations", (Preferences.Get("tempEmail", ""), "Device: " + (DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "Android")));
                                    }

                                }
                                UserDialogs.Instance.HideLoading();
                            }
                            else
                            {
                                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                                // Resends with the current TransactionId and e-mail delivery. When
                                // the server names a destination, its NewTransactionId replaces
                                // the id in both field and preference.
                                var resendVerifyCodeOutput = await UserApiService.PostReSendVerificationCode(new ResendVerifyCodeInput(TransactionId, "EMAIL", CrossDeviceInfo.Current.Id), AppToken, Preferences.Get("BearerToken", ""), Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                if (!string.IsNullOrEmpty(resendVerifyCodeOutput.SentCodeTo))
                                {
                                    TransactionId = resendVerifyCodeOutput.NewTransactionId;
                                    Preferences.Set("tempTransactionId", TransactionId);
                                }
                                UserDialogs.Instance.HideLoading();
                            }

                        }
                        catch (ApiException apiException)
                        {
                            withError = true;
                            Crashes.TrackError(apiException);
                            var error = apiException;
                            UserDialogs.Instance.HideLoading();
                            await HandleError.GetErrors(Navigation, error.Content);
                        }
                        catch (Exception ex)
                        {
                            withError = true;
                            Crashes.TrackError(ex);
                            UserDialogs.Instance.HideLoading();
                        }
                    }
                    else
                    {
                        // Outside the FromMore route, e-mail resend always uses the resend
                        // endpoint with the current TransactionId, whatever the account flags say.
                        UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                        var resendVerifyCodeOutput = await UserApiService.PostReSendVerificationCode(new ResendVerifyCodeInput(TransactionId, "EMAIL", CrossDeviceInfo.Current.Id), AppToken, Preferences.Get("BearerToken", ""), Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                        if (!string.IsNullOrEmpty(resendVerifyCodeOutput.SentCodeTo))
                        {

                            TransactionId = resendVerifyCodeOutput.NewTransactionId;
                            Preferences.Set("tempTransactionId", TransactionId);



                        }
                        UserDialogs.Instance.HideLoading();
                    }
                    // The inner catches swallow their errors, so these lines still switch to
                    // e-mail mode after a failed FromMore request.
                    IsResendBySMS = false;
                    RecipientString = AppResources.TwoFactor_Recipient_Email_Title;

                }
                catch (ApiException apiException)
                {
                    withError = true;
                    Crashes.TrackError(apiException);
                    var error = apiException;
                    UserDialogs.Instance.HideLoading();
                    await HandleError.GetErrors(Navigation, error.Content);


                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
                finally
                {
                    // Restarts the countdown only after a clean request. After a failure the
                    // resend button stays enabled for an immediate retry.
                    if (!withError)
                    {
                        StartTimer();
                    }
                    UserDialogs.Instance.HideLoading();
                }
            }

        }



        /// <summary>
        /// Unlike the e-mail resend, any failure skips StartTimer entirely, and the loader shown in
        /// some branches is hidden on success or any error.
        /// </summary>
        public async void ResendSmsCommandExecute()
        {
            // Throughout this method the loader is shown only before the resend-endpoint calls.
            // The init-registration paths run without it.
            try
            {
                if (IsResendButtonEnabled)
                {
                    Analytics.TrackEvent(TAG + "-ResendSmsCommandExecute");
                    #region async task
                    if (FromMore)
                    {
                        // With a sender it starts a new SMS registration. Otherwise it resends
                        // against the current TransactionId.
                        if (ConvertedSqlData.SenderInfo != null)
                        {

                            #region ConvertedSqlData Change
                            // Only the address is shortened here, to 49 characters when over 50.
                            // Unlike the e-mail path, last names go out untrimmed.
                            if (ConvertedSqlData.SenderInfo.Address.Length > 50)
                            {
                                ConvertedSqlData.SenderInfo.Address = ConvertedSqlData.SenderInfo.Address.Substring(0, 49);
                            }
                            #endregion


                            var initRegistrationOutput = await UserApiService.PostInitRegistration(new InitRegistrationInput
                            {
                                Email = Preferences.Get("tempEmail", "default@mail.com"),
                                FirstName = ConvertedSqlData.SenderInfo.FirstName,
                                Last1 = ConvertedSqlData.SenderInfo.Last1,
                                Last2 = ConvertedSqlData.SenderInfo.Last2,
                                Address = ConvertedSqlData.SenderInfo.Address,
                                Country = "USA",
                                State = ConvertedSqlData.SenderInfo.State,
                                City = ConvertedSqlData.SenderInfo.City,
                                ZipCode = ConvertedSqlData.SenderInfo.Zip,
                                CellPhone = ConvertedSqlData.SenderInfo.Phone,
                                DeliveryMethod = "SMS",
                                DeviceId = CrossDeviceInfo.Current.Id,
                                AgreedTermsAndConditions = true,
                                Password = await SecureStorage.GetAsync("tempPassword")
                            }, AppToken, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                            if (initRegistrationOutput != null)
                            {
                                // Keeps the server's destination for masking, but "tempPhone" is
                                // not updated. When "tempPhone" already holds a value,
                                // RecipientString masks that value instead.
                                sendcode = initRegistrationOutput.SendCodeTo;
                                Preferences.Set("tempTransactionId", initRegistrationOutput.TransactionId.ToString());
                                if (!string.IsNullOrEmpty(Preferences.Get("tempEmail", "")))
                                {
                                    Dictionary<string, string> param = new Dictionary<string, string>();
                                    param.Add("Email", Preferences.Get("tempEmail", ""));
                                    param.Add("Device", DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "Android");
                                    Analytics.TrackEvent("Registrations", param);
                                    firebaseAnalytics.LogEvent("Registrations", param);
                                    BranchService.TrackEvent("Registrations", (Preferences.Get("tempEmail", ""), "Device: " + (DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "Android")));
                                }
                            }
                        }
                        else
                        {
                            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                            // Resends with the current TransactionId and SMS delivery. It replaces
                            // the id and the masked destination only when SentCodeTo is non-empty.
                            var resendVerifyCodeOutput = await UserApiService.PostReSendVerificationCode(new ResendVerifyCodeInput(TransactionId, "SMS", CrossDeviceInfo.Current.Id), AppToken, Preferences.Get("BearerToken", ""), Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                            if (!string.IsNullOrEmpty(resendVerifyCodeOutput.SentCodeTo))
                            {
                                sendcode = resendVerifyCodeOutput.SentCodeTo;

                                TransactionId = resendVerifyCodeOutput.NewTransactionId;
                                Preferences.Set("tempTransactionId", TransactionId);
                            }
                            UserDialogs.Instance.HideLoading();
                        }
                        
                        
                    }
                    else
                    {
                        // New accounts re-register with SMS delivery. Existing ones resend against
                        // the current TransactionId.
                        if (GlobalValues.IsNewAccount)
                        {
                            if (ConvertedSqlData.SenderInfo != null)
                            {


                                // The null check above tests the old SenderInfo, then the object
                                // is rebuilt from SqlData. This drops any earlier edits to
                                // ConvertedSqlData, so the address cut and trimming below are
                                // repeated.
                                ConvertedSqlData = TransactionFlowConverter.ConvertFrom(SqlData);

                                #region ConvertedSqlData Change
                                if (ConvertedSqlData.SenderInfo.Address.Length > 50)
                                {
                                    ConvertedSqlData.SenderInfo.Address = ConvertedSqlData.SenderInfo.Address.Substring(0, 49);
                                }

                                if (!string.IsNullOrEmpty(ConvertedSqlData.SenderInfo.Last1))
                                {
                                    ConvertedSqlData.SenderInfo.Last1 = ConvertedSqlData.SenderInfo.Last1.Trim();
                                }

                                if (!string.IsNullOrEmpty(ConvertedSqlData.SenderInfo.Last2))
                                {
                                    ConvertedSqlData.SenderInfo.Last2 = ConvertedSqlData.SenderInfo.Last2.Trim();
                                }

                                #endregion

                                var initRegistrationOutput = await UserApiService.PostInitRegistration(new InitRegistrationInput
                                {
                                    Email = Preferences.Get("tempEmail", "default@mail.com"),
                                    FirstName = ConvertedSqlData.SenderInfo.FirstName,
                                    Last1 = ConvertedSqlData.SenderInfo.Last1,
                                    Last2 = ConvertedSqlData.SenderInfo.Last2,
                                    Address = ConvertedSqlData.SenderInfo.Address,
                                    Country = "USA",
                                    State = ConvertedSqlData.SenderInfo.State,
                                    City = ConvertedSqlData.SenderInfo.City,
                                    ZipCode = ConvertedSqlData.SenderInfo.Zip,
                                    CellPhone = ConvertedSqlData.SenderInfo.Phone,
                                    DeliveryMethod = "SMS",
                                    DeviceId = CrossDeviceInfo.Current.Id,
                                    AgreedTermsAndConditions = true,
                                    Password = await SecureStorage.GetAsync("tempPassword")
                                }, AppToken, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                if (initRegistrationOutput != null)
                                {
                                    sendcode = initRegistrationOutput.SendCodeTo;
                                    // Unlike the FromMore SMS path, this also stores the
                                    // destination in "tempPhone", so RecipientString shows its
                                    // last four characters.
                                    Preferences.Set("tempPhone", initRegistrationOutput.SendCodeTo);
                                    Preferences.Set("tempTransactionId", initRegistrationOutput.TransactionId.ToString());
                                    if (!string.IsNullOrEmpty(Preferences.Get("tempEmail", "")))
                                    {
                                        Dictionary<string, string> param = new Dictionary<string, string>();
                                        param.Add("Email", Preferences.Get("tempEmail", ""));
                                        param.Add("Device", DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "Android");
                                        Analytics.TrackEvent("Registrations", param);
                                        firebaseAnalytics.LogEvent("Registrations", param);
                                        BranchService.TrackEvent("Registrations", (Preferences.Get("tempEmail", ""), "Device: " + (DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "Android")));
                                    }
                                }
                            }

                        }
                        else
                        {
                            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                            // Same resend request as the FromMore branch without a sender: it
                            // updates sendcode, the field and the preference together.
                            var resendVerifyCodeOutput = await UserApiService.PostReSendVerificationCode(new ResendVerifyCodeInput(TransactionId, "SMS", CrossDeviceInfo.Current.Id), AppToken, Preferences.Get("BearerToken", ""), Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                            if (!string.IsNullOrEmpty(resendVerifyCodeOutput.SentCodeTo))
                            {
                                sendcode = resendVerifyCodeOutput.SentCodeTo;
                                TransactionId = resendVerifyCodeOutput.NewTransactionId;
                                Preferences.Set("tempTransactionId", TransactionId);
                            }
                            UserDialogs.Instance.HideLoading();
                        }
                    }
                    // Reached only when no exception was thrown. It switches the recipient text to
                    // the phone template before restarting the countdown.
                    IsResendBySMS = true;
                    RecipientString = AppResources.TwoFactor_Recipient_Phone_Title;

                    // Resends run only after the previous countdown returned false and stopped its
                    // ticker. The timer started here therefore does not overlap the previous
                    // resend countdown.
                    StartTimer();
                    #endregion
                }

            }
            catch (ApiException apiException)
            {
                Crashes.TrackError(apiException);
                var error = apiException;
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, error.Content);


            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }


        /// <summary>
        /// Goes back to the previous page, passing a fresh, empty ProfileOutput. When "tempPhone2"
        /// is stored it first copies it into "tempPhone" and shows the loader. With fewer than two
        /// pages on the stack it does nothing.
        /// </summary>
        public async void BackCommandExecute()
        {
            try
            {
                ProfileOutput profileOutput = new ProfileOutput();
                if (!string.IsNullOrEmpty(Preferences.Get("tempPhone2", "")))
                {
                    // Restores the edited number as the current phone, so RecipientString and
                    // later steps read the same value.
                    Preferences.Set("tempPhone", Preferences.Get("tempPhone2", ""));
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                    Analytics.TrackEvent(TAG + "-BackCommandExecute");
                    #region async task

                    if (Navigation.NavigationStack.Count >= 2)
                    {
                        // Index Count - 2 is the page below this one; with a stack of 3 it reads
                        // index 1.
                        var previousPageIndex = Navigation.NavigationStack.Count - 2;
                        var previousPage = Navigation.NavigationStack[previousPageIndex];

                        if (previousPage != null)
                        {
                            // String interpolation inserts ProfileOutput.ToString() and "False"
                            // into the query. The route carries text only, not the object itself.
                            await Shell.Current.GoToAsync($"..?currentSender={profileOutput}&FromMore={false}");
                        }
                        else
                        {
                            // Reached only when the stack entry below is null. It pushes the
                            // second step page with the empty profile and FromMore false.
                            await Navigation.PushAsync(new EditSenderPhoneSecondStepPage(profileOutput, false));
                        }
                    }

                    #endregion
                }
                else if (Navigation.NavigationStack.Count >= 2)
                {
                    var previousPageIndex = Navigation.NavigationStack.Count - 2;
                    var previousPage = Navigation.NavigationStack[previousPageIndex];
                    if (previousPage != null)
                    {
                        await Shell.Current.GoToAsync($"..?currentSender={profileOutput}&FromMore={false}");
                    }
                    else
                    {
                        await Navigation.PushAsync(new EditSenderPhoneSecondStepPage(profileOutput, false));
                    }

                }
            }
            catch (Exception ex)
            {
                // Wraps the failure in a new exception whose message names this method, so the
                // crash report shows where it came from.
                Crashes.TrackError(new Exception("Telbedor- BackCommandExecute", ex));
            }
        }

        public void HelpCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-HelpCommandExecute");
            try
            {
                // Shows HelpPopUp over the current page. Any failure is logged instead of thrown.
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Runs the 30-second resend countdown. The first tick comes one second after start, so
        /// Counter keeps its old text for that second. Each tick pre-decrements: 30 becomes 29 and
        /// shows "29". On the 30th tick the count reaches 0, the counter shows "0", resend is
        /// enabled, and returning false stops the timer.
        /// </summary>
        public void StartTimer()
        {
            try
            {
                Analytics.TrackEvent(TAG + "-StartTimer");
                TotalSeconds = 30;
                // Starts the Device timer from the main thread, so the ticks and the property
                // changes they raise run where bound views can update.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {
                        // Pre-decrement makes the check use the new value: going from 1 to 0 gives
                        // false on that same tick.
                        bool hasTime = --TotalSeconds > 0;
                        if (hasTime)
                        {
                            Counter = TotalSeconds.ToString();
                            IsResendButtonEnabled = false;
                        }
                        else
                        {
                            Counter = "0";
                            IsResendButtonEnabled = true;
                        }
                        return hasTime;
                    });
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }


    }
}
