/*
 * Edits a saved recipient's phone, address, state and city. Loading first fetches the backend's
 * phone rule for the recipient's country and writes it to the shared AppShell.RegExForPhone and to
 * PhoneErrorMsg. It then loads the country's states, and choosing a state loads its cities through
 * LoadCities. Saving sends the whole CurrentRecipient to the recipients API and leaves it in
 * GlobalValues.RecipientUpdateInput. This class only reads PhoneHasError; an error there blocks
 * saving unless the phone is marked as not available.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BeldaRo.Data;
using BeldaRo.Data.Configuration;
using BeldaRo.Data.ConfigurationStatesOutput;
using BeldaRo.Data.Recipients.RecipientUpdateInput;
using BeldaRo.Localization;
using BeldaRo.Utils;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Refit;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using static BeldaRo.Data.RestApiClient;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// View model of a saved recipient's phone and address page. The phone rule comes from the
    /// backend for the recipient's country; states and cities come from the configuration
    /// service; Save (NextCommand) updates the recipient and returns to its page.
    /// </summary>
    public class EditRecipientPhoneAddressViewModel : BaseViewModel
    {
        private const string ApiKey = "YOUR_API_KEY";
        public static string TAG = "EditRecipientPhoneAddressViewModel";
        private RecipientUpdateInput currentRecipient;
        private bool phoneHasError;
        /// <summary>
        /// Starts as the generic phone legend. GetPhoneRegex replaces it with the message of the
        /// country's rule.
        /// </summary>
        private string phoneErrorMsg = AppResources.EditRecipientPhoneLegend;
        private ObservableCollection<StatesOutput> states = new ObservableCollection<StatesOutput>();
        private StatesOutput selectedState;
        private ObservableCollection<CitiesOutput> cities = new ObservableCollection<CitiesOutput>();
        private CitiesOutput selectedCity;

        public Command BackCommand { get; }
        public Command HelpCommand { get; }
        public Command NextCommand { get; }

        public EditRecipientPhoneAddressViewModel()
        {
            BackCommand = new Command(() => BackCommandExecute());
            HelpCommand = new Command(() => HelpCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
        }

        public RecipientUpdateInput CurrentRecipient
        {
            get => currentRecipient;
            set => SetProperty(ref currentRecipient, value);
        }

        public bool PhoneHasError
        {
            get => phoneHasError;
            set => SetProperty(ref phoneHasError, value);
        }

        public string PhoneErrorMsg
        {
            get => phoneErrorMsg;
            set => SetProperty(ref phoneErrorMsg, value);
        }

        public ObservableCollection<StatesOutput> States
        {
            get => states;
            set => SetProperty(ref states, value);
        }

        /// <summary>
        /// A null selection, when no state matched, stops LoadCities from loading anything. Saving
        /// then keeps the recipient's stored State.
        /// </summary>
        public StatesOutput SelectedState
        {
            get => selectedState;
            set => SetProperty(ref selectedState, value);
        }

        public ObservableCollection<CitiesOutput> Cities
        {
            get => cities;
            set => SetProperty(ref cities, value);
        }

        /// <summary>
        /// A null selection means saving keeps the recipient's stored City.
        /// </summary>
        public CitiesOutput SelectedCity
        {
            get => selectedCity;
            set => SetProperty(ref selectedCity, value);
        }

        /// <summary>
        /// Sets AppShell.RegExForPhone and PhoneErrorMsg from the backend rule whose country
        /// matches the recipient's; without a match the current rule stays.
        /// </summary>
        public async Task GetPhoneRegex(RecipientUpdateInput recipient)
        {
            try
            {
                // Fetches the rules for every country. The language is English only when the
                // Language preference is "en-US".
                var rules = await UserApiService.GetPhoneRequirements(ApiKey, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                // Country and abbreviation are trimmed and lowercased so the match ignores case
                // and padding, e.g. a rule named " Spain " matches a recipient whose Country is
                // "spain".
                var country = (recipient?.Country ?? string.Empty).Trim().ToLower();
                var countryAbbr = (recipient?.CountryAbbr ?? string.Empty).Trim().ToLower();
                // The first rule whose CountryName equals either value wins. Rules with a null
                // name are skipped.
                var rule = rules?.FirstOrDefault(f => f.CountryName != null && (f.CountryName.Trim().ToLower() == country || f.CountryName.Trim().ToLower() == countryAbbr));
                if (rule != null)
                {
                    PhoneErrorMsg = rule.PhoneRequirementsMessage;
                    // Swaps double quotes for backslashes, removes every whitespace character from
                    // the pattern, and stores the result in the static AppShell.RegExForPhone,
                    // which other pages share.
                    AppShell.RegExForPhone = Regex.Replace(rule.PhoneRegEx.Replace('"', '\\'), @"\s", "");
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the page keeps whatever rule was in place before.
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Takes the recipient, once its country's phone rule is set, and loads the states of its
        /// country, selecting its state; the page's state picker then loads the cities.
        /// </summary>
        public async void LoadReceiverDetails(RecipientUpdateInput recipient)
        {
            // A null recipient returns before the loading dialog opens, so nothing has to be
            // hidden.
            if (recipient == null)
            {
                return;
            }
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // Null phone and address become empty strings so NextCommand can Trim them.
                recipient.Phone = recipient.Phone ?? string.Empty;
                recipient.Address = recipient.Address ?? string.Empty;
                await GetPhoneRegex(recipient);
                CurrentRecipient = recipient;
                var loaded = await ConfigurationApiService.GetStates(recipient.CountryAbbr, ApiKey, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                // A null response gives an empty list. A new collection replaces the old one
                // instead of being filled in place.
                States = new ObservableCollection<StatesOutput>(loaded ?? new System.Collections.Generic.List<StatesOutput>());
                var state = (recipient.State ?? string.Empty).Trim().ToUpper();
                // Matches the recipient's stored State against the state's Name or Abbr, both
                // trimmed and uppercased, e.g. " tx" matches Abbr "TX". If nothing matches,
                // SelectedState is null.
                SelectedState = States.FirstOrDefault(f => (f.Name ?? string.Empty).Trim().ToUpper() == state || (f.Abbr ?? string.Empty).Trim().ToUpper() == state);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Hidden on every path, including failures.
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Loads the cities of the selected state and selects the recipient's city, else the first.
        /// </summary>
        public async void LoadCities()
        {
            // Nothing to do until a state is chosen and a recipient is loaded.
            if (SelectedState == null || CurrentRecipient == null)
            {
                return;
            }
            try
            {
                // Cities are requested by the recipient's CountryAbbr and the selected state's
                // Name, never its Abbr.
                var loaded = await ConfigurationApiService.GetCities(CurrentRecipient.CountryAbbr, SelectedState.Name, ApiKey, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                Cities = new ObservableCollection<CitiesOutput>(loaded ?? new System.Collections.Generic.List<CitiesOutput>());
                var city = (CurrentRecipient.City ?? string.Empty).Trim().ToUpper();
                // Falls back to the first city when the stored City is not in the list, so the
                // picker shows a city unless the list is empty.
                SelectedCity = Cities.FirstOrDefault(f => (f.Name ?? string.Empty).Trim().ToUpper() == city) ?? Cities.FirstOrDefault();
            }
            catch (Exception ex)
            {
                // Failures are logged, and the previous city list stays.
                Crashes.TrackError(ex);
            }
        }

        public async void BackCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-BackCommandExecute");
            try
            {
                await Navigation.PopAsync();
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
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Saves phone and address; a field marked "don't have it" is sent empty with its
        /// not-available flag.
        /// </summary>
        public async void NextCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-NextCommandExecute");
            // Saving is blocked while the phone is flagged invalid, unless it is marked not
            // available. The address has no check here.
            if (CurrentRecipient == null || (PhoneHasError && !CurrentRecipient.PhoneNotAvailable))
            {
                return;
            }
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // Fields marked not available are cleared rather than sent with leftover text.
                CurrentRecipient.Phone = CurrentRecipient.PhoneNotAvailable ? string.Empty : CurrentRecipient.Phone.Trim();
                CurrentRecipient.Address = CurrentRecipient.AddressNotAvailable ? string.Empty : CurrentRecipient.Address.Trim();
                // With no selection, the stored State and City are sent unchanged.
                CurrentRecipient.State = SelectedState?.Name ?? CurrentRecipient.State;
                CurrentRecipient.City = SelectedCity?.Name ?? CurrentRecipient.City;
                // The whole recipient, names and nickname included, goes to
                // UpdateRecipientNickName. No "reload" message is sent from here.
                await RecipientsApiService.UpdateRecipientNickName(ApiKey, Preferences.Get("BearerToken", ""), CurrentRecipient, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                // The recipient's page can read the updated recipient from this shared global.
                GlobalValues.RecipientUpdateInput = CurrentRecipient;
                UserDialogs.Instance.HideLoading();
                await Navigation.PopAsync();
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
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}
