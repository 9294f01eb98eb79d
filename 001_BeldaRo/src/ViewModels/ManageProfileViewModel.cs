/*
 * Backs a profile screen: Load clears the local transaction-flow table, fetches the sender profile
 * from the API, cleans it for display and applies its stored language to the app, while the
 * language and notification toggles push changes back to the server. Language state is kept in
 * step across the "Language" preference, the isEnglishLang field and the profile's
 * DefaultLanguageId. IsEnglishLang, SendLanguageChange and SaveProfileChangeOnLanguage call one
 * another, so two in-process flags and direct writes to the backing field keep them from
 * re-entering. Most handlers are async void, so callers cannot await them, and those with a try
 * block log failures to App Center instead of throwing.
 */
using Acr.UserDialogs;
using BeldaRo.Data;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.Senders.ProfileOutput;
using BeldaRo.Data.SQLite;
using BeldaRo.Data.User.AllowNotificationInput;
using BeldaRo.Localization;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    public class ManageProfileViewModel : BaseViewModel
    {
        public Command BackCommand { get; set; }
        public Command HelpCommand { get; set; }
        public Command EditNameCommand { get; set; }
        public Command EditAddressCommand { get; set; }
        public Command EditPhoneCommand { get; set; }
        public Command SubmitDocumentsCommand { get; set; }
        public Command LoadCommand { get; set; }
        public Command UpdateProfileCommand { get; set; }
        /// <summary>
        /// Starts false, so the first assignment to HasAllowNotifications, made by Load from
        /// AppShell.AllowNotifications, only arms it. PatchAllowNotificationsAsync also checks it,
        /// and clears it after a failed call.
        /// </summary>
        private bool executePatchAllowNotificationsAsync;

        private bool hasAllowNotifications;
        public bool HasAllowNotifications
        {
            get => hasAllowNotifications;
            // Once the flag is armed, every later assignment calls the patch, including the one in
            // each further Load, even when the value is unchanged. The patch is not awaited, so
            // the setter returns before the server answers, and a failure rolls the value back
            // through this same setter.
            set
            {
                SetProperty(ref hasAllowNotifications, value);
                if (executePatchAllowNotificationsAsync)
                {
                    PatchAllowNotificationsAsync();
                }
                else
                {
                    executePatchAllowNotificationsAsync = true;
                }
            }
        }

        /// <summary>
        /// The default here is "en-MX", which is not "en-US", so a missing preference starts the
        /// switch as not English. SendLanguageChange reads the same key with "es-MX" as its default
        /// instead.
        /// </summary>
        private bool isEnglishLang = Preferences.Get("Language", "en-MX") == "en-US";
        public bool IsEnglishLang
        {
            get => isEnglishLang;
            // Only changes made after a profile is loaded reach the server. Load's error path
            // raises InProcessChangeLang first, so its assignment moves the switch alone.
            // SendLanguageChange has no await and finishes before SaveProfileChangeOnLanguage
            // runs, so the save compares the already updated preference with
            // Profile.DefaultLanguageId.
            set
            {
                SetProperty(ref isEnglishLang, value);
                if (Profile != null && !InProcessChangeLang)
                {
                    SendLanguageChange();
                    SaveProfileChangeOnLanguage(Profile);
                }
            }
        }

        private ProfileOutput profile;
        public ProfileOutput Profile
        {
            get => profile;
            set => SetProperty(ref profile, value);
        }

        /// <summary>
        /// Raised while SaveProfileChangeOnLanguage runs and around Load's fallback assignment, so
        /// the IsEnglishLang setter does not start another send-and-save.
        /// </summary>
        public bool InProcessChangeLang = false;

        /// <summary>
        /// Guards SendLanguageChange against nested calls made while it is running.
        /// </summary>
        public bool InProcessChangeLang2 = false;

        public ManageProfileViewModel()
        {
            BackCommand = new Command(() => BackCommandExecute());
            HelpCommand = new Command(() => HelpCommandExecute());
            // The edit commands are built as Command<ProfileOutput>, so the view must pass the
            // profile as the command parameter; the Execute methods ignore null.
            EditNameCommand = new Command<ProfileOutput>((ProfileOutput parameter) => EditNameCommandExecute(parameter));
            EditAddressCommand = new Command<ProfileOutput>((ProfileOutput parameter) => EditAddressCommandExecute(parameter));
            EditPhoneCommand = new Command<ProfileOutput>((ProfileOutput parameter) => EditPhoneCommandExecute(parameter));
            SubmitDocumentsCommand = new Command(() => SubmitDocumentsCommandExecute());
            LoadCommand = new Command(Load);
            UpdateProfileCommand = new Command(() => UpdateProfileCommandExecute());
        }

        /// <summary>
        /// Switches the app culture only when the stored preference disagrees with IsEnglishLang.
        /// For example, preference "en-US" with the switch off moves everything to "es-MX". When
        /// they already agree, or the preference holds some other value, no culture changes, but
        /// LastRequest is still cleared and both ChangeLanguage broadcasts still go out.
        /// </summary>
        public async void SendLanguageChange()
        {
            if (!InProcessChangeLang2)
            {
                InProcessChangeLang2 = true;

                var lang = Preferences.Get("Language", "es-MX");
                if (lang == "en-US" && !IsEnglishLang)
                {
                    Preferences.Set("Language", "es-MX");
                    var culture = new CultureInfo("es-MX");
                    App.CurrentLanguage = culture;
                    AppResources.Culture = culture;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                    AppResources.Culture = culture;
                    Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo = culture;

                    // The message name is the empty string, so subscribers must register with the
                    // object sender type and that same empty name to receive it.
                    MessagingCenter.Send<object, CultureChangedMessage>
                      (this, string.Empty, new CultureChangedMessage("es-MX"));
                }
                else if (lang == "es-MX" && IsEnglishLang)
                {
                    Preferences.Set("Language", "en-US");
                    var culture = new CultureInfo("en-US");
                    App.CurrentLanguage = culture;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                    AppResources.Culture = culture;
                    Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo = culture;
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;

                    MessagingCenter.Send<object, CultureChangedMessage>
                      (this, string.Empty, new CultureChangedMessage("en-US"));
                }

                Preferences.Set("LastRequest", "");

                //Envía Evento a todas las pantallas de la aplicación
                MessagingCenter.Send("FromAllPages", "ChangeLanguage");
                //Envía Evento a todas las pantallas de la aplicación
                MessagingCenter.Send("FromAllPages2", "ChangeLanguage2");

                // The flag is cleared only here, so the method must reach this line for any later
                // call to switch languages.
                InProcessChangeLang2 = false;
                return;
            }
        }

        public void UpdateControls()
        {
        }
        /// <summary>
        /// A null profile does nothing. The loading dialog stays up until PushAsync completes and
        /// is closed when the using block ends.
        /// </summary>
        public async void EditPhoneCommandExecute(ProfileOutput parameter)
        {
            if (parameter != null)
            {
                using (UserDialogs.Instance.Loading(AppResources.Loading_Label, null, null, true))
                {
                    await Navigation.PushAsync(new EditSenderPhoneFirstStepPage(parameter, true));
                }
            }
        }
        public async void EditAddressCommandExecute(ProfileOutput parameter)
        {
            if (parameter != null)
            {
                using (UserDialogs.Instance.Loading(AppResources.Loading_Label, null, null, true))
                {
                    await Navigation.PushAsync(new EditSenderAddressPage(parameter, true));
                }
            }
        }
        public async void SubmitDocumentsCommandExecute()
        {
            using (UserDialogs.Instance.Loading(AppResources.Loading_Label, null, null, true))
            {
                await Navigation.PushAsync(new SubmitDocumentsPage());
            }
        }
        public async void EditNameCommandExecute(ProfileOutput parameter)
        {
            if (parameter != null)
            {
                using (UserDialogs.Instance.Loading(AppResources.Loading_Label, null, null, true))
                {
                    await Navigation.PushAsync(new EditSenderNamePage(parameter, true));
                }
            }
        }
        /// <summary>
        /// Errors from showing the popup are only logged, and the user sees nothing.
        /// </summary>
        public void HelpCommandExecute()
        {
            try
            {
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// ".." pops one level of Shell navigation.
        /// </summary>
        public async void BackCommandExecute()
        {
            await Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// LoadCommand runs Load fire-and-forget, so OnAppearing returns before the profile
        /// arrives.
        /// </summary>
        public async void OnAppearing()
        {
            LoadCommand.Execute(null);
        }

        public async void Load()
        {
            using (UserDialogs.Instance.Loading(AppResources.Loading_Label, null, null, true))
            {
                try
                {
                    try
                    {
                        // Every stored transaction-flow row is deleted one at a time before the
                        // profile fetch. A failure here is logged, and the fetch still runs.
                        var tw = await App.TransactionFlowDatabase.Get();
                        if (tw.Count != 0)
                        {
                            for (int i = 0; i < tw.Count; i++)
                            {
                                await App.TransactionFlowDatabase.Delete(tw[i]);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    }

                    var result = await SendersApiService.GetProfile(App.LOCAL_GUID, Preferences.Get("BearerToken", ""), Plugin.DeviceInfo.CrossDeviceInfo.Current.Id, 1);
                    // A null result leaves Profile and the language untouched, and only the
                    // loading dialog closes.
                    if (result != null)
                    {
                        string temp = string.Empty;
                        // Keeps only the text before the first comma. For example, "12 Main St,
                        // Apt 4" becomes "12 Main St", and FullAddress then reads "12 Main St,
                        // Springfield, IL, US".
                        if (result.Address.Contains(","))
                        {
                            temp = result.Address.Split(',')[0];
                            result.Address = temp;
                        }
                        // FullAddress is built before the "UnKnown" clean-up below, so a
                        // placeholder in any of its parts still appears in it.
                        result.FullAddress = result.Address + ", " + result.City + ", " + result.State + ", " + result.Country;
                        // On the first Load this only arms the toggle. On later loads it goes
                        // through the patch path.
                        HasAllowNotifications = AppShell.AllowNotifications;

                        // Both phone preference keys always hold the same value, which is empty
                        // when the phone is blank.
                        if (!string.IsNullOrWhiteSpace(result.Phone))
                        {
                            Preferences.Set("tempPhone2", result.Phone);
                            Preferences.Set("tempPhone", result.Phone);
                        }
                        else
                        {
                            Preferences.Set("tempPhone2", "");
                            Preferences.Set("tempPhone", "");
                        }

                        // A field is blanked when it contains "UnKnown" anywhere, not only when it
                        // equals it. Contains is case-sensitive, so "Unknown" is kept.
                        if (result.Address.Contains("UnKnown"))
                        {
                            result.Address = string.Empty;
                        }
                        if (result.City.Contains("UnKnown"))
                        {
                            result.City = string.Empty;
                        }
                        if (result.Country.Contains("UnKnown"))
                        {
                            result.Country = string.Empty;
                        }
                        if (result.FirstName.Contains("UnKnown"))
                        {
                            result.FirstName = string.Empty;
                        }
                        if (result.FullName.Contains("UnKnown"))
                        {
                            result.FullName = string.Empty;
                        }
                        if (result.Last1.Contains("UnKnown"))
                        {
                            result.Last1 = string.Empty;
                        }
                        if (result.Last2.Contains("UnKnown"))
                        {
                            result.Last2 = string.Empty;
                        }
                        if (result.State.Contains("UnKnown"))
                        {
                            result.State = string.Empty;
                        }
                        if (result.Zip.Contains("UnKnown"))
                        {
                            result.Zip = string.Empty;
                        }
                        // Uses IsNullOrEmpty rather than the whitespace check above, so a
                        // whitespace-only phone sets the flag true while the phone preferences are
                        // stored empty.
                        if (!string.IsNullOrEmpty(result.Phone))
                            GlobalValues.IsBtnPhone = true;
                        else
                            GlobalValues.IsBtnPhone = false;
                        // Not awaited. It runs up to its first await before the lines below, so it
                        // compares the Language preference as it stood before this method rewrites
                        // it. When that matches DefaultLanguageId, it finishes at once and sets
                        // Profile.
                        SaveProfileChangeOnLanguage(result);
                        //Get app language
                        if (result.DefaultLanguageId == 1)
                        {
                            Preferences.Set("Language", "en-US");

                            var culture = new CultureInfo("en-US");
                            App.CurrentLanguage = culture;
                            System.Threading.Thread.CurrentThread.CurrentUICulture = culture;

                            AppResources.Culture = culture;
                            Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo = culture;
                            System.Threading.Thread.CurrentThread.CurrentCulture = culture;

                            MessagingCenter.Send<object, CultureChangedMessage>
                              (this, string.Empty, new CultureChangedMessage("en-US"));
                        }
                        else
                        {
                            Preferences.Set("Language", "es-MX");
                            var culture = new CultureInfo("es-MX");
                            App.CurrentLanguage = culture;
                            AppResources.Culture = culture;
                            System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                            AppResources.Culture = culture;
                            Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo = culture;
                            MessagingCenter.Send<object, CultureChangedMessage>
                              (this, string.Empty, new CultureChangedMessage("es-MX"));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the fetch or clean-up shows an empty profile and sets the
                    // switch from the stored language. When the preference is empty, it falls back
                    // to the plugin's current culture tag.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    Profile = new ProfileOutput();
                    bool isEnglish = false;
                    string lang = Preferences.Get("Language", "es-MX");
                    if (string.IsNullOrEmpty(lang))
                    {
                        lang = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo.IetfLanguageTag;
                    }
                    // Only the first two letters are compared, so "en-US" and "en-MX" both count
                    // as English.
                    lang = lang.Substring(0, 2);
                    if (lang == "en")
                    {
                        isEnglish = true;
                    }

                    // The flag is raised around the assignment so the setter moves the switch
                    // without sending or saving, then restored to its earlier value.
                    bool wasInProcessChangeLang = InProcessChangeLang;
                    InProcessChangeLang = true;
                    IsEnglishLang = isEnglish;
                    InProcessChangeLang = wasInProcessChangeLang;

                }
                finally
                {
                    // Hides the dialog explicitly, in addition to disposing the loading handle of
                    // the using block.
                    UserDialogs.Instance.HideLoading();
                }
            }
        }

        /// <summary>
        /// Sends the profile back only when the language from the preference ("en-US" is English,
        /// anything else Spanish) differs from result.DefaultLanguageId. For example, preference
        /// "en-US" with a Spanish id sends the whole profile with English as its language. Either
        /// way, result becomes Profile with DOBShow filled in, unless InProcessChangeLang was
        /// already set. The finally block clears the flag in every case, including a call that
        /// found it already set.
        /// </summary>
        public async void SaveProfileChangeOnLanguage(ProfileOutput result)
        {
            using (UserDialogs.Instance.Loading(AppResources.Loading_Label, null, null, true))
            {
                try
                {
                    if (!InProcessChangeLang)
                    {
                        InProcessChangeLang = true;
                        int langTmp = Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish;
                        if (langTmp != result.DefaultLanguageId)
                        {
                            var input = new BeldaRo.Data.Senders.SaveProfileInput.SaveProfileInput()
                            {
                                FirstName = result.FirstName,
                                Last1 = result.Last1,
                                Last2 = result.Last2,
                                Address = result.Address,
                                Country = result.Country,
                                State = result.State,
                                City = result.City,
                                DeviceId = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id,
                                Zip = result.Zip,
                                Phone = result.Phone,
                                Citizenship = result.Citizenship,
                                Email = result.Email,
                                DefaultLanguageId = langTmp,
                                SmsNotification = AppShell.AllowNotifications,
                                DOB = result.DOB,
                                DOBShow = result.DOB.HasValue ? result.DOB.Value.ToString("yyyy-MM-dd") : null
                            };

                            // The language argument is computed from the preference again and so
                            // equals langTmp.
                            var output = await SendersApiService.SetProfile(App.LOCAL_GUID, Preferences.Get("BearerToken", ""), input, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                            if (output != null)
                            {
                                // Only the SenderId comes back from the server; the new language
                                // id is copied in locally.
                                result.SenderId = output.SenderId;
                                result.DefaultLanguageId = langTmp;
                                // Writes the backing field rather than IsEnglishLang, so the
                                // setter does not start another send-and-save. SendLanguageChange
                                // then aligns the app culture with the new value.
                                isEnglishLang = langTmp == 1;
                                SendLanguageChange();
                            }
                        }

                        // DOBShow uses the "yyyy-MM-dd" form, and a missing DOB gives null.
                        result.DOBShow = result.DOB.HasValue ? result.DOB.Value.ToString("yyyy-MM-dd") : null;
                        Profile = result;
                    }
                }
                catch (Exception ex)
                {
                    // On failure the profile is still shown, and the switch follows the profile's
                    // language id through the backing field, bypassing the setter.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    Profile = result;
                    isEnglishLang = result.DefaultLanguageId == 1;
                }
                finally
                {
                    InProcessChangeLang = false;
                }
            }
        }
        /// <summary>
        /// Save: sends the profile as the page shows it, with the device language, through the
        /// same call as the language change.
        /// </summary>
        public async void UpdateProfileCommandExecute()
        {
            using (UserDialogs.Instance.Loading(AppResources.Loading_Label, null, null, true))
            {
                try
                {
                    // The language comes from the current preference, not from
                    // Profile.DefaultLanguageId.
                    int langTmp = Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish;
                    var input = new BeldaRo.Data.Senders.SaveProfileInput.SaveProfileInput()
                    {
                        FirstName = Profile.FirstName,
                        Last1 = Profile.Last1,
                        Last2 = Profile.Last2,
                        Address = Profile.Address,
                        Country = Profile.Country,
                        State = Profile.State,
                        City = Profile.City,
                        DeviceId = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id,
                        Zip = Profile.Zip,
                        Phone = Profile.Phone,
                        Citizenship = Profile.Citizenship,
                        Email = Profile.Email,
                        DefaultLanguageId = langTmp,
                        SmsNotification = AppShell.AllowNotifications,
                        DOB = Profile.DOB,
                        DOBShow = Profile.DOBShow
                    };

                    // A null Profile throws while the input is built, and that error is only
                    // logged.
                    var output = await SendersApiService.SetProfile(App.LOCAL_GUID, Preferences.Get("BearerToken", ""), input, langTmp);
                    if (output != null)
                    {
                        // Only SenderId is taken from the reply; the other fields stay as entered
                        // on the page.
                        Profile.SenderId = output.SenderId;
                    }
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }
            }
        }

        /// <summary>
        /// Builds a device registration from the stored Firebase token and the device details. It
        /// calls the server only when a profile is loaded and the toggle is armed. On success it
        /// makes hasAllowNotifications the app-wide AppShell.AllowNotifications value, and on
        /// failure it resets the toggle to that value.
        /// </summary>
        public async Task PatchAllowNotificationsAsync()
        {
            using (UserDialogs.Instance.Loading(AppResources.Loading_Label, null, null, true))
            {
                string firebaseToken = string.Empty;
                // A missing token is sent as an empty Handle.
                if (!string.IsNullOrEmpty(Preferences.Get("FirebaseToken", "")))
                {
                    firebaseToken = Preferences.Get("FirebaseToken", "");
                }

                // CountryAbbr is always "US", DeviceId and Imei both carry the device id, and any
                // platform other than iOS is reported as Android.
                var input = new AllowNotificationInput()
                {
                    AllowNotifications = hasAllowNotifications,
                    CountryAbbr = "US",
                    DeviceId = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id,
                    Handle = firebaseToken,
                    Imei = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id,
                    OsVersion = Plugin.DeviceInfo.CrossDeviceInfo.Current.Version,
                    Spec = Plugin.DeviceInfo.CrossDeviceInfo.Current.Manufacturer,
                    TypeId = (Xamarin.Essentials.DevicePlatform.iOS == Xamarin.Essentials.DeviceInfo.Platform) ? (int)DevicePlatformId.Ios : (int)DevicePlatformId.Android
                };

                try
                {
                    // The input is built even when this check skips the call, and a skipped call
                    // leaves AppShell.AllowNotifications unchanged.
                    if (Profile != null && executePatchAllowNotificationsAsync)
                    {
                        await UserApiService.PatchAllowNotification(input, App.LOCAL_GUID, Preferences.Get("BearerToken", ""), 1);
                        AppShell.AllowNotifications = hasAllowNotifications;
                    }
                }
                catch (Exception ex)
                {
                    // Disarming first lets the rollback assignment below reset the toggle without
                    // another patch. That assignment also re-arms the flag for the next user
                    // change.
                    executePatchAllowNotificationsAsync = false;
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    HasAllowNotifications = AppShell.AllowNotifications;
                }
            }
        }
    }
}
