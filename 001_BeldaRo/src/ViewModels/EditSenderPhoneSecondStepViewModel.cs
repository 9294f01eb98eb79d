/*
 * Drives the second step of editing the sender's phone number. LoadReceiverDetails must set
 * CurrentSender first, because NextCommandExecute and SaveCommandExecute read it directly.
 * GetPhoneRegex fetches the phone pattern and marks an invalid stored phone. Next merges the phone
 * into the sender JSON held in the SQLite transaction-flow row, may start a registration, and then
 * rewrites that table. Save posts the profile straight to the server. State is shared through the
 * Preferences keys tempPhone, tempPhone2, tempTransactionId, tempEmail and PreparationId,
 * AppShell.RegExForPhone and GlobalValues.IsBtnPhone.
 */
using Acr.UserDialogs;
using BeldaRo.Data.SQLite;
using BeldaRo.Extensions;
using BeldaRo.Helpers;
using BeldaRo.Localization;
using BeldaRo.Resources.Themes;
using BeldaRo.Services;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Plugin.DeviceInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    public class EditSenderPhoneSecondStepViewModel : BaseViewModel
    {
        /// <summary>
        /// Prefix for every analytics event name sent here; for example, OnAppearing sends
        /// "EditSenderPhoneSecondStepViewModel-OnAppearing".
        /// </summary>
        public static string TAG = nameof(EditSenderPhoneSecondStepViewModel);

        /// <summary>
        /// Passed as the first argument to every REST call this view model makes.
        /// </summary>
        private const string AppId = "YOUR_APP_ID";

        /// <summary>
        /// NextCommandExecute declares a local variable with the same name, so that method reads
        /// and writes its own row and leaves this property unchanged.
        /// </summary>
        private TransactionFlow sqlData = new TransactionFlow();
        /// <summary>
        /// LoadReceiverDetails sets this to true only when the server profile already has a phone;
        /// no code here sets it back to false.
        /// </summary>
        private bool isEnabledNxtBtn;

        /// <summary>
        /// Only GetPhoneRegex sets this here, and only to true. While it is true, Next and Save
        /// skip all work apart from hiding the loading dialog.
        /// </summary>
        private bool phoneEntryHasError;

        private string phoneErrorMsg;
        /// <summary>
        /// Starts as the legend text and is replaced by PhoneErrorMsg when the stored phone fails
        /// the pattern.
        /// </summary>
        private string errorMessage = AppResources.EditRecipientPhoneLegend;
        /// <summary>
        /// Both colours are read from the app resources when the view model is built. The fallback
        /// hex colour is used when Application.Current is null, so there is no null dereference
        /// when no application is running.
        /// </summary>
        private Color phoneEntryBorderColor =
            Application.Current != null ? (Color)Application.Current.Resources[nameof(ColorPallet.CharcoalGray80)] : Color.FromHex("#000000");
        private Color phoneLabelTextColor =
            Application.Current != null ? (Color)Application.Current.Resources[nameof(ColorPallet.CharcoalGray)] : Color.FromHex("#000000");

        /// <summary>
        /// Decides where Close returns to and whether Back clears GlobalValues.IsBtnPhone.
        /// </summary>
        private bool fromMore;
        private Data.Senders.ProfileOutput.ProfileOutput currentSender;

        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command NextCommand { get; set; }
        public Command SaveCommand { get; set; }

        public bool IsEnabledNxtBtn
        {
            get => isEnabledNxtBtn;
            set => SetProperty(ref isEnabledNxtBtn, value);
        }

        public TransactionFlow SqlData
        {
            get => sqlData;
            set => SetProperty(ref sqlData, value);
        }

        public bool PhoneEntryHasError
        {
            get => phoneEntryHasError;
            set => SetProperty(ref phoneEntryHasError, value);
        }

        public string PhoneErrorMsg
        {
            get => phoneErrorMsg;
            set => SetProperty(ref phoneErrorMsg, value);
        }

        public string ErrorMessage
        {
            get => errorMessage;
            set => SetProperty(ref errorMessage, value);
        }

        public Color PhoneEntryBorderColor
        {
            get => phoneEntryBorderColor;
            set => SetProperty(ref phoneEntryBorderColor, value);
        }
        public Color PhoneLabelTextColor
        {
            get => phoneLabelTextColor;
            set => SetProperty(ref phoneLabelTextColor, value);
        }

        public bool FromMore
        {
            get => fromMore;
            set => SetProperty(ref fromMore, value);
        }

        public Data.Senders.ProfileOutput.ProfileOutput CurrentSender
        {
            get => currentSender;
            set => SetProperty(ref currentSender, value);
        }

        /// <summary>
        /// Each command wraps an async void method, so callers cannot await it. Every method
        /// handles its own exceptions and loading dialog.
        /// </summary>
        public EditSenderPhoneSecondStepViewModel()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-Constructor");
            HelpCommand = new Command(() => HelpCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            SaveCommand = new Command(() => SaveCommandExecute());
        }

        /// <summary>
        /// Hides a loading dialog that is still open. On success, Back and Close show one and
        /// navigate without hiding it.
        /// </summary>
        public async void OnAppearing()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-OnAppearing");
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Discards an unsaved edit by restoring tempPhone from tempPhone2, which holds the
        /// server's phone. It then either resets the send-money flow and pushes SendMoneyPage, or,
        /// when opened from More, pops one level.
        /// </summary>
        private async void CloseCommandExecute()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // tempPhone2 is written by LoadReceiverDetails. When it is empty, tempPhone keeps
                // whatever value it already had.
                if (!string.IsNullOrEmpty(Preferences.Get("tempPhone2", "")))
                {
                    Preferences.Set("tempPhone", Preferences.Get("tempPhone2", ""));
                }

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
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                // The loading dialog is hidden here only when something fails; after a successful
                // navigation it is left open.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Loads the server's phone requirements, keeps the entry for the country named "usa", and
        /// publishes its cleaned pattern in AppShell.RegExForPhone for other pages. It then checks
        /// the phone already on CurrentSender against that pattern.
        /// </summary>
        public async void GetPhoneRegex()
        {
            try
            {
                // Only the exact value "en-US" selects English; any other value, including the
                // default "en-MX", selects Spanish.
                var countries = await BeldaRo.Data.RestApiClient.UserApiService.GetPhoneRequirements(AppId, (Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish));
                if (countries != null)
                {
                    // The lower-casing makes the match ignore case, so "USA" and "Usa" both
                    // qualify. If several entries match, the first one wins. A null CountryName
                    // throws and ends in the catch.
                    var phoneRequirements = countries.Where(w => w.CountryName.ToLower().Equals("usa")).FirstOrDefault();
                    if (phoneRequirements != null)
                    {
                        PhoneErrorMsg = phoneRequirements.PhoneRequirementsMessage;
                        AppShell.RegExForPhone = phoneRequirements.PhoneRegEx.Replace('"', '\\');
                        // Strips every whitespace character, so "^[0-9]{10} $" becomes
                        // "^[0-9]{10}$".
                        AppShell.RegExForPhone = Regex.Replace(AppShell.RegExForPhone, @"\s", "");
                        // An empty phone is never flagged, and neither is a sender that is not yet
                        // loaded. Only a non-empty phone that fails the pattern turns the entry
                        // red and shows the server message.
                        if (CurrentSender != null && !string.IsNullOrEmpty(CurrentSender.Phone) && !CurrentSender.Phone.IsValid(AppShell.RegExForPhone))
                        {
                            PhoneEntryHasError = true;
                            PhoneEntryBorderColor = (Color)Application.Current.Resources[nameof(ColorPallet.Monza)];
                            ErrorMessage = PhoneErrorMsg;
                            PhoneLabelTextColor = (Color)Application.Current.Resources[nameof(ColorPallet.Monza)];
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                return;
            }
            finally
            {
                // This method never opens a dialog itself. The finally block hides whichever one
                // is open, on success and on failure alike.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Stores the sender passed in; a null argument becomes an empty profile, so later reads of
        /// CurrentSender.Phone do not throw. For a new account it only sets IsBtnPhone. Otherwise
        /// it fetches the profile with the stored bearer token and this device's id. A server phone
        /// goes into tempPhone2 so that Close and a failed Save can restore it.
        /// </summary>
        public async void LoadReceiverDetails(Data.Senders.ProfileOutput.ProfileOutput _currentSender)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                if (_currentSender != null)
                {
                    CurrentSender = _currentSender;

                    if (BeldaRo.Data.GlobalValues.IsNewAccount)
                    {
                        BeldaRo.Data.GlobalValues.IsBtnPhone = true;
                    }
                    else
                    {
                        // The server copy is used only for its phone. CurrentSender keeps the
                        // values that were passed in.
                        var senderData = await BeldaRo.Data.RestApiClient.SendersApiService.GetProfile(AppId, Preferences.Get("BearerToken", ""), CrossDeviceInfo.Current.Id, 1);

                        if (senderData != null)
                        {
                            if (!string.IsNullOrEmpty(senderData.Phone))
                            {
                                Preferences.Set("tempPhone2", senderData.Phone);
                                BeldaRo.Data.GlobalValues.IsBtnPhone = true;
                                IsEnabledNxtBtn = true;
                            }
                            else
                            {
                                // A profile without a phone clears IsBtnPhone. A null response
                                // leaves IsBtnPhone and IsEnabledNxtBtn as they were.
                                BeldaRo.Data.GlobalValues.IsBtnPhone = false;
                            }
                        }

                    }
                }
                else
                {
                    CurrentSender = new Data.Senders.ProfileOutput.ProfileOutput();
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
                return;
            }
            finally
            {
                // Runs after both the normal path and the catch, so the dialog ends up hidden
                // whichever way the method exits.
                UserDialogs.Instance.HideLoading();
            }
        }

        public void OnDisappearing()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-OnDisappearing");
        }

        /// <summary>
        /// Finds the transaction-flow row named by the PreparationId preference and decodes its
        /// stored sender. It overlays the values edited on this page and, for a user who is not
        /// logged in, starts registration. It saves the row as the only one in the table, then
        /// navigates either to TwoFactorPage or to EditSenderPhoneFirstStepPage.
        /// </summary>
        public async void NextCommandExecute()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-NextCommandExecute");

                // CurrentSender must be set before this runs; a null sender throws and lands in
                // the outer catch, which hides the loading dialog.
                if (!string.IsNullOrEmpty(CurrentSender.Phone) && !PhoneEntryHasError)
                {
                    // Guid.Parse throws on a missing or malformed PreparationId; the outer catch
                    // logs it.
                    var prepId = Guid.Parse((Preferences.Get("PreparationId", "")).ToString());
                    // The local variable shadows the SqlData property. Rows are matched on
                    // PreparationId alone.
                    var SqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
                    if (SqlData != null)
                    {
                        var Id = SqlData.PreparationId;
                        if (!string.IsNullOrEmpty(Id.ToString()))
                        {
                            Data.Senders.ProfileOutput.ProfileOutput tmpSender = null;

                            // SenderInfo holds the sender as JSON. When it is blank or cannot be
                            // decoded, tmpSender stays null and the method only hides the loading
                            // dialog. A decoding failure is reported together with the raw JSON.
                            if (!string.IsNullOrWhiteSpace(SqlData.SenderInfo))
                            {
                                try
                                {
                                    tmpSender = Newtonsoft.Json.JsonConvert.DeserializeObject<Data.Senders.ProfileOutput.ProfileOutput>(SqlData.SenderInfo);
                                }
                                catch (Exception ex)
                                {
                                    tmpSender = null;
                                    HandleError.AppCenterAttachments(ex, SqlData.SenderInfo, TAG + "-Error-Deserialize");
                                }
                            }

                            if (tmpSender != null)
                            {
                                // Name, address, email, password, device id and terms acceptance
                                // come from the stored JSON. Phone, citizenship and language come
                                // from CurrentSender, and the SMS flag comes from
                                // AppShell.AllowNotifications. An empty Last2 is stored as a
                                // single space, so "" becomes " ".
                                var TmpCurrentSender = new Data.Senders.ProfileOutput.ProfileOutput
                                {
                                    FirstName = tmpSender.FirstName,
                                    Last1 = tmpSender.Last1,
                                    Last2 = !string.IsNullOrEmpty(tmpSender.Last2) ? tmpSender.Last2 : " ",
                                    Address = tmpSender.Address,
                                    Country = tmpSender.Country,
                                    State = tmpSender.State,
                                    City = tmpSender.City,
                                    Zip = tmpSender.Zip,
                                    Phone = CurrentSender.Phone,
                                    Citizenship = CurrentSender.Citizenship,
                                    Email = tmpSender.Email,
                                    DefaultLanguageId = CurrentSender.DefaultLanguageId,
                                    SmsNotification = AppShell.AllowNotifications,
                                    Password = tmpSender == null ? null : tmpSender.Password,
                                    DeviceId = tmpSender == null ? null : tmpSender.DeviceId,
                                    AgreedTermsAndConditions = tmpSender == null ? null : tmpSender.AgreedTermsAndConditions
                                };

                                // Becomes true only after registration returns a result and
                                // TwoFactorPage has been pushed. It suppresses the second
                                // navigation at the end.
                                bool registrationStarted = false;
                                try
                                {
                                    // Registration runs only for a user who is not logged in and
                                    // whose stored sender has both a password and a device id.
                                    // AgreedTermsAndConditions must then be non-null, because the
                                    // (bool) cast below throws otherwise and the outer catch
                                    // handles the exception.
                                    if (!AppShell.IsLogged && !string.IsNullOrEmpty(TmpCurrentSender.Password) && !string.IsNullOrEmpty(TmpCurrentSender.DeviceId))
                                    {
                                        // The email comes from the tempEmail preference, not from
                                        // the stored JSON. The code is sent by SMS to the phone
                                        // edited on this page.
                                        var result = await BeldaRo.Data.RestApiClient.UserApiService.PostInitRegistration(new Data.User.InitRegistrationInput.InitRegistrationInput
                                        {
                                            Email = Preferences.Get("tempEmail", ""),
                                            FirstName = TmpCurrentSender.FirstName,
                                            Last1 = TmpCurrentSender.Last1,
                                            Last2 = !string.IsNullOrEmpty(TmpCurrentSender.Last2) ? TmpCurrentSender.Last2 : " ",
                                            Address = TmpCurrentSender.Address,
                                            Country = TmpCurrentSender.Country,
                                            State = TmpCurrentSender.State,
                                            City = TmpCurrentSender.City,
                                            ZipCode = TmpCurrentSender.Zip,
                                            CellPhone = CurrentSender.Phone,
                                            DeliveryMethod = "SMS",
                                            DeviceId = TmpCurrentSender.DeviceId,
                                            AgreedTermsAndConditions = (bool)TmpCurrentSender.AgreedTermsAndConditions,
                                            Password = TmpCurrentSender.Password
                                        }, AppId, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                                        if (result != null)
                                        {
                                            // SaveCommandExecute reads tempTransactionId later.
                                            // The tempPhone written here is replaced by
                                            // CurrentSender.Phone once the database update has
                                            // finished.
                                            Preferences.Set("tempTransactionId", result.TransactionId.ToString());
                                            Preferences.Set("tempPhone", result.SendCodeTo);

                                            // Registration analytics are sent only when tempEmail
                                            // is set. Any platform other than iOS is reported as
                                            // "Android".
                                            if (!string.IsNullOrEmpty(Preferences.Get("tempEmail", "")))
                                            {
                                                var analytics = new Dictionary<string, string>
                                                {
                                                    { "Email", Preferences.Get("tempEmail", "") },
                                                    { "Device", DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "Android" }
                                                };
                                                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Registrations", analytics);
                                                firebaseAnalytics.LogEvent("Registrations", analytics);
                                                BranchService.TrackEvent("Registrations", (Preferences.Get("tempEmail", ""), "Device: " + (DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "Android")));
                                            }
                                            await Navigation.PushAsync(new TwoFactorPage(true));
                                            registrationStarted = true;
                                        }

                                    }
                                }
                                catch (Refit.ApiException avex)
                                {
                                    // An API error shows the server's messages and returns before
                                    // the SQLite update. The row keeps its old SenderInfo and no
                                    // navigation happens. Other exception types go to the outer
                                    // catch.
                                    Microsoft.AppCenter.Crashes.Crashes.TrackError(avex);
                                    UserDialogs.Instance.HideLoading();
                                    await Utils.HandleError.GetErrors(Navigation, avex.Content);
                                    return;
                                }

                                SqlData.SenderInfo = Newtonsoft.Json.JsonConvert.SerializeObject(TmpCurrentSender);

                                // Leaves the table with exactly this one row. For example, three
                                // existing rows mean three deletes and then one insert; an empty
                                // table means just the insert. The row read at the start is among
                                // the rows deleted and is then inserted again with the new
                                // SenderInfo.
                                var sqliteTFList = await App.TransactionFlowDatabase.Get();
                                if (sqliteTFList.Count == 0)
                                {
                                    await App.TransactionFlowDatabase.Insert(SqlData);
                                }
                                else
                                {
                                    for (int i = 0; i < sqliteTFList.Count; i++)
                                    {
                                        await App.TransactionFlowDatabase.Delete(sqliteTFList[i]);
                                    }

                                    await App.TransactionFlowDatabase.Insert(SqlData);
                                }

                                // Written on both paths, so the next page sees the phone edited
                                // here.
                                Preferences.Set("tempPhone", CurrentSender.Phone);
                                // A started registration goes on in TwoFactorPage.
                                if (!registrationStarted)
                                {
                                    await Navigation.PushAsync(new EditSenderPhoneFirstStepPage(TmpCurrentSender));
                                }
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                            }
                        }
                    }
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Sends CurrentSender to the server as a profile update, together with the verification
        /// code and the transaction id saved by a registration. It does nothing when the phone is
        /// empty or flagged.
        /// </summary>
        public async void SaveCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            try
            {
                string transactionId = Preferences.Get("tempTransactionId", "");
                if (!string.IsNullOrEmpty(CurrentSender.Phone) && !PhoneEntryHasError)
                {
                    var tmpReceiver = new Data.Senders.SaveProfileInput.SaveProfileInput
                    {
                        FirstName = CurrentSender.FirstName,
                        Last1 = CurrentSender.Last1,
                        Last2 = !string.IsNullOrEmpty(CurrentSender.Last2) ? CurrentSender.Last2 : " ",
                        Address = CurrentSender.Address,
                        Country = CurrentSender.Country,
                        State = CurrentSender.State,
                        City = CurrentSender.City,
                        Zip = CurrentSender.Zip,
                        Phone = CurrentSender.Phone,
                        Citizenship = !string.IsNullOrEmpty(CurrentSender.Citizenship) ? CurrentSender.Citizenship : "Mexican",
                        DeviceId = CrossDeviceInfo.Current.Id,
                        Email = CurrentSender.Email,
                        DefaultLanguageId = Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish,
                        SmsNotification = AppShell.AllowNotifications,
                        VerificationCode = (int?)(Convert.ToInt32(CurrentSender.VerificationCode)),
                        TransactionId = transactionId,
                        DOB = (DateTime?)CurrentSender.DOB
                    };


                    // The request carries a VerificationCode of 0 rather than null when the sender
                    // has no code, because Convert.ToInt32 turns null into 0.
                    var tmpResponse = await BeldaRo.Data.RestApiClient.SendersApiService.SetProfile(AppId, Preferences.Get("BearerToken", ""), tmpReceiver, (Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish));
                    if (tmpResponse != null)
                    {
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Personal_data_added");
                        firebaseAnalytics.LogEvent("Personal_data_added");
                        BranchService.TrackEvent("Personal_data_added", ("", ""));

                        Preferences.Set("tempPhone", CurrentSender.Phone);
                        CurrentSender.SenderId = tmpResponse.SenderId;
                    }
                    // Goes up two levels whenever the call returns without throwing, including
                    // when the response is null, in which case nothing is saved locally.
                    await Shell.Current.GoToAsync("../..");
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (Refit.ApiException e)
            {
                // A rejected save restores the phone the server already holds, then shows the
                // server's error messages.
                if (!string.IsNullOrEmpty(Preferences.Get("tempPhone2", "")))
                {
                    Preferences.Set("tempPhone", Preferences.Get("tempPhone2", ""));
                }

                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                UserDialogs.Instance.HideLoading();
                await Utils.HandleError.GetErrors(Navigation, e.Content, true);
            }
            catch (Exception ex)
            {
                // Any other exception is only logged; the finally block hides the dialog.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// For a new account that was not opened from More, the phone step is marked as not done
        /// before going back.
        /// </summary>
        public async void BackCommandExecute()
        {
            if (BeldaRo.Data.GlobalValues.IsNewAccount && !FromMore)
            {
                BeldaRo.Data.GlobalValues.IsBtnPhone = false;
            }

            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-BackCommandExecute");
            // With fewer than two pages on the stack, nothing navigates. The page below decides
            // between popping one level and pushing EditSenderAddressPage when its slot is null.
            if (Navigation.NavigationStack.Count >= 2)
            {
                var tTargetPage = Navigation.NavigationStack.Count - 2;
                if (Navigation.NavigationStack[tTargetPage] != null)
                {
                    await Shell.Current.GoToAsync("..");
                }
                else
                {
                    await Navigation.PushAsync(new EditSenderAddressPage());
                }
            }
        }

        /// <summary>
        /// Opens the help popup. A failure is only logged, and the user sees nothing.
        /// </summary>
        public void HelpCommandExecute()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(TAG + "-HelpCommandExecute");
            try
            {
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
    }
}
