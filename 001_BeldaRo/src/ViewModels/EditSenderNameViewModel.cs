/*
 * Backs a page where the sender edits a first name and two last names. LoadReceiverDetails must
 * run first: it seeds CurrentSender from a ProfileOutput and blanks placeholder values.
 * SaveCommand validates the names, strips accents and posts the profile to the senders API, then
 * goes back. NextCommand validates, merges the names into the locally stored TransactionFlow
 * record and opens the address page. Both rely on ValidateInformation, which trims the names in
 * place and asks the user API whether they pass, while Close and Back pick a navigation target
 * from FromMore and the login state.
 */
using Acr.UserDialogs;
using BeldaRo.Data;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.Senders.ProfileOutput;
using BeldaRo.Data.Senders.SaveProfileInput;
using BeldaRo.Data.Senders.SaveProfileOutput;
using BeldaRo.Data.SQLite;
using BeldaRo.Data.User.ValidateRegistrationInput;
using BeldaRo.Localization;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Refit;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    public class EditSenderNameViewModel : BaseViewModel
    {
        private string _receiverId;
        private bool isEnabledNxtBtn;
        private bool fromMore;
        private ProfileOutput sender;
        /// <summary>
        /// Editable copy of the sender that is sent to the API and copied into the local record; it
        /// is separate from Sender, which keeps the object passed to LoadReceiverDetails.
        /// </summary>
        private SaveProfileInput currentSender;
        /// <summary>
        /// Prefix for analytics event names, for example "{TAG}-BackCommandExecute".
        /// </summary>
        public static string TAG = "EditRecipientNameViewModel";
        public Command BackCommand { get; set; }
        public Command HelpCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command NextCommand { get; set; }
        public Command SaveCommand { get; set; }
        public Command IDInformationCommand { get; set; }

        public bool IsEnabledNxtBtn
        {
            get { return isEnabledNxtBtn; }
            set { SetProperty(ref isEnabledNxtBtn, value); }
        }

        /// <summary>
        /// NextCommandExecute declares a local variable with the same name, which shadows this
        /// property, so that method never assigns it.
        /// </summary>
        private TransactionFlow sqlData = new TransactionFlow();
        public TransactionFlow SqlData
        {
            get { return sqlData; }
            set { SetProperty(ref sqlData, value); }
        }

        /// <summary>
        /// When true, Close and Back pop a single level. When false, Close resets the send-money
        /// flow, and LoadReceiverDetails may create an empty CurrentSender when it gets no profile.
        /// </summary>
        public bool FromMore
        {
            get { return fromMore; }
            set { SetProperty(ref fromMore, value); }
        }

        /// <summary>
        /// Set to the same instance whose placeholder fields LoadReceiverDetails blanks, so Sender
        /// shows the blanked values as well.
        /// </summary>
        public ProfileOutput Sender
        {
            get { return sender; }
            set { SetProperty(ref sender, value); }
        }

        public SaveProfileInput CurrentSender
        {
            get { return currentSender; }
            set { SetProperty(ref currentSender, value); }
        }

        /// <summary>
        /// None of the commands has a CanExecute predicate, so they are always enabled;
        /// IsEnabledNxtBtn is not tied to them here.
        /// </summary>
        public EditSenderNameViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            SaveCommand = new Command(() => SaveCommandExecute());
            IDInformationCommand = new Command(() => IDInformationCommandExecute());
        }

        private async void CloseCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            // Outside the More flow, the send-money flow is reset before a fresh SendMoneyPage is
            // pushed, so the new page starts from the reset state.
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

        public async void BackCommandExecute()
        {
            try
            {
                Analytics.TrackEvent($"{TAG}-BackCommandExecute");

                // A logged-in user outside the More flow goes up three levels past the earlier
                // pages of the flow; everyone else goes up one.
                if (AppShell.IsLogged && !FromMore)
                {
                    await Shell.Current.GoToAsync("../../..");
                }
                else
                {
                    await Shell.Current.GoToAsync("..");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void HelpCommandExecute()
        {
            try
            {
                // ShowPopup is the Xamarin Community Toolkit navigation extension for popups.
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void IDInformationCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            await Navigation.PushAsync(new IDInformationPage());
        }

        public async void SaveCommandExecute()
        {
            // The dialog returned by Loading is disposable, so it closes when the using block
            // exits, including on return and after an exception; the HideLoading calls inside only
            // close it sooner.
            using (UserDialogs.Instance.Loading(AppResources.Loading_Label))
            {
                try
                {
                    // If either required name is empty, nothing is validated, saved or navigated;
                    // the loading dialog simply closes.
                    if (!string.IsNullOrEmpty(CurrentSender.FirstName) && !string.IsNullOrEmpty(CurrentSender.Last1))
                    {
                        CurrentSender.FirstName = CurrentSender.FirstName.WhitoutAccents();
                        CurrentSender.Last1 = CurrentSender.Last1.WhitoutAccents();
                        CurrentSender.Last2 = CurrentSender.Last2.WhitoutAccents();
                        // Only the preference value "en-US" maps to English; any other value,
                        // including the default "en-MX", maps to Spanish. SetProfile below uses
                        // the same mapping.
                        CurrentSender.DefaultLanguageId = Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish;
                        CurrentSender.DeviceId = CrossDeviceInfo.Current.Id;
                        CurrentSender.SmsNotification = AppShell.AllowNotifications;

                        var strFamily = JsonConvert.SerializeObject(CurrentSender);

                        // Validation runs after accents are stripped, so the server checks the
                        // stripped names, which ValidateInformation also trims.
                        var valid = await ValidateInformation();
                        if (!valid)
                        {
                            UserDialogs.Instance.HideLoading();
                            return;
                        }

                        // The bearer token comes from preferences and is an empty string when none
                        // is stored.
                        var responseSetProfile = await SendersApiService.SetProfile("<subscription-key>", Preferences.Get("BearerToken", ""), CurrentSender, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                        // A null response still leads back to the previous page, but without the
                        // analytics events and without a SenderId.
                        if (responseSetProfile != null)
                        {
                            Analytics.TrackEvent("Personal_data_added");
                            firebaseAnalytics.LogEvent("Personal_data_added");
                            BranchService.TrackEvent("Personal_data_added", new (string, string)[] { ("", "") });
                            // Keeps the server-assigned id on CurrentSender for any later save
                            // from this view model.
                            CurrentSender.SenderId = responseSetProfile.SenderId;
                        }
                        await Shell.Current.GoToAsync("..");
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
                    Crashes.TrackError(ex);
                }
            }
        }

        public async void NextCommandExecute()
        {
            try
            {
                // Validation happens before the loading dialog opens, so an invalid result returns
                // with nothing left to hide.
                var valid = await ValidateInformation();
                if (!valid)
                {
                    return;
                }

                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                Analytics.TrackEvent($"{TAG}-NextCommandExecute");

                if (!string.IsNullOrEmpty(CurrentSender.FirstName) && !string.IsNullOrEmpty(CurrentSender.Last1))
                {
                    // With no stored PreparationId the default "" makes Guid.Parse throw a
                    // FormatException, which the catch below logs before hiding the loading
                    // dialog.
                    Guid prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
                    var SqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
                    if (SqlData != null)
                    {
                        if (!string.IsNullOrEmpty(SqlData.PreparationId.ToString()))
                        {
                            CurrentSender.FirstName = CurrentSender.FirstName.WhitoutAccents();
                            CurrentSender.Last1 = CurrentSender.Last1.WhitoutAccents();
                            CurrentSender.Last2 = CurrentSender.Last2.WhitoutAccents();
                            // Holds the stored sender so that fields this page does not edit can
                            // be carried forward.
                            ProfileOutput existingUser = null;

                            if (!string.IsNullOrEmpty(SqlData.SenderInfo))
                            {
                                existingUser = JsonConvert.DeserializeObject<ProfileOutput>(SqlData.SenderInfo);
                            }

                            // Edited fields come from CurrentSender, while Password, DeviceId,
                            // AgreedTermsAndConditions and DOB come from the stored sender JSON
                            // and are null when none was stored. An empty Last2 becomes a single
                            // space, so "" is saved as " ".
                            var TmpCurrentSender = new ProfileOutput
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
                                Citizenship = CurrentSender.Citizenship,
                                Email = CurrentSender.Email,
                                DefaultLanguageId = CurrentSender.DefaultLanguageId,
                                SmsNotification = AppShell.AllowNotifications,
                                Password = existingUser?.Password,
                                DeviceId = existingUser?.DeviceId,
                                AgreedTermsAndConditions = existingUser?.AgreedTermsAndConditions,
                                DOB = existingUser?.DOB
                            };

                            SqlData.SenderInfo = JsonConvert.SerializeObject(TmpCurrentSender);

                            // Every existing TransactionFlow row is deleted before the updated
                            // record is inserted, so in either branch the table ends with this
                            // single record.
                            var transactionFlow = await App.TransactionFlowDatabase.Get();
                            if (transactionFlow.Count == 0)
                            {
                                await App.TransactionFlowDatabase.Insert(SqlData);
                            }
                            else
                            {
                                for (int i = 0; i < transactionFlow.Count; i++)
                                {
                                    await App.TransactionFlowDatabase.Delete(transactionFlow[i]);
                                }
                                await App.TransactionFlowDatabase.Insert(SqlData);
                            }
                            // The address page receives the merged profile, and the return skips
                            // the HideLoading below.
                            await Navigation.PushAsync(new EditSenderAddressPage(TmpCurrentSender));
                            return;
                        }
                    }
                }
                // Reached when a required name is empty or no record matches the preparation id.
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Normalizes the incoming profile in place. For the three name fields, null, whitespace or
        /// "unknown" in any letter case becomes "", so "Unknown" ends up as "". IsNullOrWhiteSpace
        /// is evaluated first, so ToUpper is never called on null.
        /// </summary>
        public void LoadReceiverDetails(ProfileOutput _currentSender)
        {
            try
            {
                if (_currentSender != null)
                {
                    Sender = _currentSender;

                    if (string.IsNullOrWhiteSpace(_currentSender.FirstName) || _currentSender.FirstName == "UnKnown" || _currentSender.FirstName.ToUpper().Equals("UNKNOWN"))
                    {
                        _currentSender.FirstName = "";
                    }
                    if (string.IsNullOrWhiteSpace(_currentSender.Last1) || _currentSender.Last1 == "UnKnown" || _currentSender.Last1.ToUpper().Equals("UNKNOWN"))
                    {
                        _currentSender.Last1 = "";
                    }
                    if (string.IsNullOrWhiteSpace(_currentSender.Last2) || _currentSender.Last2 == "UnKnown" || _currentSender.Last2.ToUpper().Equals("UNKNOWN"))
                    {
                        _currentSender.Last2 = "";
                    }

                    // The remaining text fields only change from null or whitespace to empty; a
                    // real value is left as is.
                    if (string.IsNullOrWhiteSpace(_currentSender.Address))
                    {
                        _currentSender.Address = string.Empty;
                    }

                    if (string.IsNullOrWhiteSpace(_currentSender.Country))
                    {
                        _currentSender.Country = string.Empty;
                    }

                    if (string.IsNullOrWhiteSpace(_currentSender.State))
                    {
                        _currentSender.State = string.Empty;
                    }

                    if (string.IsNullOrWhiteSpace(_currentSender.City))
                    {
                        _currentSender.City = string.Empty;
                    }

                    if (string.IsNullOrWhiteSpace(_currentSender.Zip))
                    {
                        _currentSender.Zip = string.Empty;
                    }

                    if (string.IsNullOrWhiteSpace(_currentSender.Phone))
                    {
                        _currentSender.Phone = string.Empty;
                    }

                    if (string.IsNullOrWhiteSpace(_currentSender.Citizenship))
                    {
                        _currentSender.Citizenship = string.Empty;
                    }

                    if (string.IsNullOrWhiteSpace(_currentSender.Email))
                    {
                        _currentSender.Email = string.Empty;
                    }

                    // CurrentSender is built only once. A later call with another profile still
                    // replaces Sender but does not overwrite the edits already made.
                    if (CurrentSender == null)
                    {
                        CurrentSender = new SaveProfileInput
                        {
                            FirstName = _currentSender.FirstName,
                            Last1 = _currentSender.Last1,
                            Last2 = _currentSender.Last2,
                            Address = _currentSender.Address,
                            Country = _currentSender.Country,
                            State = _currentSender.State,
                            City = _currentSender.City,
                            Zip = _currentSender.Zip,
                            Phone = _currentSender.Phone,
                            Citizenship = _currentSender.Citizenship,
                            Email = _currentSender.Email,
                            DefaultLanguageId = _currentSender.DefaultLanguageId,
                            SmsNotification = AppShell.AllowNotifications,
                            DOB = _currentSender.DOB
                        };
                    }
                }
                else
                {
                    // With no profile, only the non-More path gets an empty SaveProfileInput; in
                    // the More path CurrentSender keeps whatever it held, which may be null.
                    if (!FromMore)
                    {
                        if (CurrentSender == null)
                        {
                            CurrentSender = new SaveProfileInput();
                        }
                    }
                }

                // Closes the loading dialog only on success; if an exception is thrown, it is
                // logged and the dialog is left as is.
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Sends a registration-validation request in which every field this page does not edit is
        /// blank and the terms are accepted, so the server result depends only on the names. It
        /// trims FirstName and Last1 on CurrentSender in place, and if either is null the resulting
        /// NullReferenceException is not caught here and reaches the caller's catch.
        /// </summary>
        public async Task<bool> ValidateInformation()
        {
            try
            {
                Analytics.TrackEvent($"{TAG}ValidateInformation");

                var validators = new ValidateRegistrationInput();
                validators.Password = string.Empty;
                validators.Zip = string.Empty;
                validators.Phone = string.Empty;
                validators.TermsAndConditions = true;
                validators.Address = string.Empty;
                validators.City = string.Empty;
                validators.State = string.Empty;
                CurrentSender.FirstName = CurrentSender.FirstName.Trim();
                CurrentSender.Last1 = CurrentSender.Last1.Trim();
                CurrentSender.Last2 = CurrentSender.Last2?.Trim();
                validators.FirstName = CurrentSender.FirstName;
                validators.LastName = CurrentSender.Last1;
                validators.SecondLastName = CurrentSender.Last2;
                // Uses the same language mapping as SaveCommandExecute: "en-US" is English,
                // anything else is Spanish.
                var validResult = await UserApiService.PostValidateRegistration(validators, "<subscription-key>", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                return validResult.ValidationsOk;
            }
            catch (ApiException ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, ex.Content);
                return false;
            }
        }
    }
}
