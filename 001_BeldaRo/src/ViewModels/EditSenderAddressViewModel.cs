/*
 * Drives the screen where a sender edits a US postal address, then either saves it to the profile
 * service or carries it into the next step of a transfer. Typing runs SearchCities, which asks
 * Google Places for predictions and keeps only those ending in "USA". Choosing one runs
 * SelectAddressCommandExecute, which fills street, city, state and zip from place details or, when
 * none come back, from the prediction text and a city lookup. CurrentSender and the Selected*
 * properties are the shared state: LoadReceiverDetails and LoadStates fill them, and
 * NextCommandExecute and SaveCommandExecute merge them after server validation. Most handlers read
 * CurrentSender without a null check, so it has to be set first.
 */
#region

using Acr.UserDialogs;
using Branch;
using BeldaRo.Data.Configuration;
using BeldaRo.Data.ConfigurationStatesOutput;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.Senders.ProfileOutput;
using BeldaRo.Data.Senders.SaveProfileInput;
using BeldaRo.Data.Senders.SaveProfileOutput;
using BeldaRo.Data.SQLite;
using BeldaRo.Data.User.ValidateRegistrationInput;
using BeldaRo.Helpers;
using BeldaRo.Models;
using BeldaRo.Models.GooglePlacesOutput;
using BeldaRo.Services;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using ViewExtensions = Xamarin.Forms.ViewExtensions;

#endregion

namespace BeldaRo.ViewModels
{
    #region

    using System;
    using System.Threading.Tasks;
    using Localization;
    using Xamarin.Forms;

    #endregion

    public class EditSenderAddressViewModel : BaseViewModel
    {
        /// <summary>
        /// Prefix for Analytics event names, so SearchCities reports
        /// "EditSenderAddressViewModel-SearchCities".
        /// </summary>
        public static string TAG = "EditSenderAddressViewModel";

        #region Public Properties

        /// <summary>
        /// True only while SelectAddressCommandExecute applies a prediction. While it is true, the
        /// SelectedState setter does not clear the address fields and UserStoppedTypingCommand does
        /// not start a new search. The finally block of that method sets it back to false.
        /// </summary>
        private bool addressSelected = false;

        public Command BackCommand { get; set; }
        public Command UserStoppedTypingCommand { get; set; }

        public Command HelpCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command ClearCommand { get; set; }
        public Command SelectAddressCommand { get; set; }
        public Command NextCommand { get; set; }
        public Command SaveCommand { get; set; }

        public bool AddressSelected
        {
            get => addressSelected;
            set => SetProperty(ref addressSelected, value);
        }

        /// <summary>
        /// Exposed for binding only. Nothing in this class changes it from its initial false.
        /// </summary>
        private bool isEnabledNxtBtn = false;

        public bool IsEnabledNxtBtn
        {
            get => isEnabledNxtBtn;
            set => SetProperty(ref isEnabledNxtBtn, value);
        }

        /// <summary>
        /// NextCommandExecute declares a local variable named SqlData and works on that, not on
        /// this property.
        /// </summary>
        private BeldaRo.Data.SQLite.TransactionFlow sqlData = new BeldaRo.Data.SQLite.TransactionFlow();

        public BeldaRo.Data.SQLite.TransactionFlow SqlData
        {
            get => sqlData;
            set => SetProperty(ref sqlData, value);
        }

        /// <summary>
        /// Chooses the branch in CloseCommandExecute (pop one page, or reset the send-money flow)
        /// and in NextCommandExecute (merge into the stored profile, or build the profile from
        /// CurrentSender). Its backing field is declared further down, near LoadStates.
        /// </summary>
        public bool FromMore
        {
            get => fromMore;
            set => SetProperty(ref fromMore, value);
        }

        private string phoneErrorMsg;
        private bool phoneHasError = true;

        public string PhoneErrorMsg
        {
            get => phoneErrorMsg;
            set => SetProperty(ref phoneErrorMsg, value);
        }

        public bool PhoneHasError
        {
            get => phoneHasError;
        set => SetProperty(ref phoneHasError, value);
        }

        /// <summary>
        /// The editable profile that SaveCommandExecute posts and that ValidateInformation trims in
        /// place. LoadReceiverDetails sets it, and the SelectedState setter creates an empty one if
        /// it is still null.
        /// </summary>
        private SaveProfileInput currentSender;

        public SaveProfileInput CurrentSender
        {
            get => currentSender;
            set => SetProperty(ref currentSender, value);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Each command calls an async void handler, so Execute returns before the work is done.
        /// Each handler therefore catches its own exceptions. SelectAddressCommand is typed to
        /// Prediction so the list passes in the tapped item.
        /// </summary>
        public EditSenderAddressViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            UserStoppedTypingCommand = new Command(() => UserStoppedTypingCommandExecute());
            SelectAddressCommand = new Command<Prediction>((parameter) => SelectAddressCommandExecute(parameter));
            ClearCommand = new Command(() => ClearCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            SaveCommand = new Command(() => SaveCommandExecute());
        }

        #endregion

        /// <summary>
        /// Throws away unsaved address edits by copying CurrentSender.Address back into both
        /// address properties. Outside FromMore it then resets the send-money flow and pushes a new
        /// SendMoneyPage; inside FromMore it pops one level.
        /// </summary>
        private async void CloseCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            SelectedAddress = CurrentSender.Address;
            SelectedAddressToSave = CurrentSender.Address;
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

        #region States

        private ObservableCollection<StatesOutput> states;

        /// <summary>
        /// Filled by LoadStates. Entries are matched against Google short names by Abbr (for
        /// example "TX"), and against CurrentSender.State by Name, in both cases ignoring case.
        /// </summary>
        public ObservableCollection<StatesOutput> States
        {
            get => states;
            set => SetProperty(ref states, value);
        }

        private StatesOutput selectedState;

        /// <summary>
        /// A non-null value always ends up in CurrentSender.State as its Name. A null value is only
        /// stored and leaves CurrentSender.State as it was.
        /// </summary>
        public StatesOutput SelectedState
        {
            get => selectedState;
            set
            {
                SetProperty(ref selectedState, value);

                if (value != null)
                {
                    if (CurrentSender == null)
                    {
                        CurrentSender = new SaveProfileInput();
                    }

                    // Clears the old street, city and zip when the user picks a different state by
                    // hand. Example: the stored state is "Texas" and "Ohio" is picked, so all
                    // three are emptied. When the state comes from a chosen prediction,
                    // AddressSelected is true and the values just filled in are kept.
                    if (!AddressSelected && CurrentSender != null && !string.IsNullOrWhiteSpace(CurrentSender.State)
                        && !CurrentSender.State.Equals(value.Name))
                    {
                        SelectedAddress = string.Empty;
                        SelectedCity = string.Empty;
                        SelectedZipcode = string.Empty;
                    }

                    CurrentSender.State = value.Name;
                }
            }
        }

        #endregion

        #region Address

        /// <summary>
        /// Fills the address from a tapped prediction in one of two ways: from the components
        /// returned by a place-details lookup, or, when that lookup returns null, by splitting the
        /// prediction's text and matching its parts against States and a city list from the server.
        /// </summary>
        public async void SelectAddressCommandExecute(Prediction parameter)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                if (parameter != null)
                {
                    // Set before any SelectedState assignment below, so that the setter does not
                    // wipe the fields this method is filling.
                    AddressSelected = true;

                    SelectedCity = string.Empty;
                    SelectedZipcode = string.Empty;

                    SelectedAddress = string.Empty;
                    // SelectedAddressToSave and CurrentSender.Address take the full description,
                    // for example "123 Main St, Austin, TX, USA". In the details path
                    // CurrentSender.Address is then overwritten with the short street form, while
                    // SelectedAddressToSave keeps the full text.
                    SelectedAddressToSave = parameter.Description;
                    CurrentSender.Address = parameter.Description;

                    // Called without await. A null result sends control to the text-parsing
                    // branch.
                    var placeDetails = GooglePlacesHelper.GetDetailsByPlaceId(parameter.PlaceId);


                    if (placeDetails != null)
                    {
                        var number_add = string.Empty;
                        string street_add = string.Empty;
                        // Each component is found by its type name, compared in upper case. A
                        // missing component gives null through the ?. operator. The number and the
                        // street name are upper-cased.
                        number_add = placeDetails.result.address_components.FirstOrDefault(x => x.types.Any(a => a.ToUpper().Equals("STREET_NUMBER")))?.long_name.ToUpper();
                        street_add = placeDetails.result.address_components.FirstOrDefault(x => x.types.Any(a => a.ToUpper().Equals("ROUTE")))?.long_name.ToUpper();


                        // Example: "123" and "MAIN ST" give "123 MAIN ST". A missing part becomes
                        // an empty string in the concatenation, so a missing number gives " MAIN
                        // ST".
                        SelectedAddress = CurrentSender.Address = number_add + " " + street_add;
                        CurrentSender.City = SelectedCity = placeDetails.result.address_components
                                                                   .FirstOrDefault(x => x.types.Any(a => a.ToUpper().Equals("LOCALITY")))
                                                                   ?.long_name.ToUpper();

                        // The state changes only when some Abbr equals the
                        // ADMINISTRATIVE_AREA_LEVEL_1 short name, for example "TX". Otherwise the
                        // earlier selection stays. Assigning SelectedState also writes
                        // CurrentSender.State.
                        if (States != null && States.Any(a => a.Abbr.ToUpper().Trim().Equals(placeDetails.result.address_components
                                                         .FirstOrDefault(x => x.types.Any(at => at.ToUpper().Equals("ADMINISTRATIVE_AREA_LEVEL_1")))
                                                         ?.short_name.ToUpper().Trim())))
                        {
                            SelectedState = States.FirstOrDefault(a => (a.Abbr.ToUpper().Trim().Equals(placeDetails.result.address_components
                                                                   .FirstOrDefault(x => x.types.Any(at => at.ToUpper().Equals("ADMINISTRATIVE_AREA_LEVEL_1")))
                                                                   ?.short_name.ToUpper().Trim())));
                        }

                        // Fixed to "USA", matching SearchCities, which keeps only predictions
                        // whose last part is "USA".
                        CurrentSender.Country = "USA";
                        // The zip comes from the POSTAL_CODE component and is null when Google
                        // returns none.
                        CurrentSender.Zip = SelectedZipcode = placeDetails.result.address_components
                                                                     .FirstOrDefault(x => x.types.Any(a => a.ToUpper().Equals("POSTAL_CODE")))
                                                                     ?.long_name.ToUpper();
                    }
                    else
                    {
                        // Fallback path: the street is the text before the first comma of the
                        // description, for example "123 Main St".
                        SelectedAddress = parameter.Description.Split(',')[0];

                        // Secondary text usually looks like "Austin, TX, USA". Each comma part is
                        // trimmed and compared without regard to case.
                        if (parameter.StructuredFormatting.SecondaryText.Contains(","))
                        {
                            if (parameter.StructuredFormatting.SecondaryText.Split(',').Count() >= 2)
                            {
                                int lenghtSecondary = parameter.StructuredFormatting.SecondaryText.Split(',').Length;

                                // The first part that equals some state Abbr picks the state, so "
                                // TX" matches "TX". If no part matches, SelectedState stays as it
                                // was.
                                foreach (var item in parameter.StructuredFormatting.SecondaryText.Split(','))
                                {
                                    if (!string.IsNullOrEmpty(item)
                                        && States.Any(a => (a.Abbr.ToUpper().Trim().Equals(item.ToUpper().Trim()))))
                                    {
                                        SelectedState = States.FirstOrDefault(a => (a.Abbr.ToUpper().Trim().Equals(item.ToUpper().Trim())));
                                        break;
                                    }
                                }

                                // The city list is fetched for the selected state's Name, only
                                // when a state is selected. API or other failures are logged and
                                // leave citiesResult null, which sends control to the positional
                                // fallback below.
                                List<CitiesOutput> citiesResult = null;
                                try
                                {
                                    if (SelectedState != null)
                                    {
                                        citiesResult = await ConfigurationApiService.GetCities(
                                            "USA", States.Where(x => x.Abbr == SelectedState.Abbr).FirstOrDefault()?.Name
                                                , "YOUR_SUBSCRIPTION_KEY", 1);
                                    }

                                }
                                catch (Refit.ApiException ex)
                                {
                                    Crashes.TrackError(ex);
                                }
                                catch (Exception e)
                                {
                                    Crashes.TrackError(e);
                                }

                                if (citiesResult != null && citiesResult.Count > 0)
                                {
                                    // The first part that equals a known city name, ignoring case,
                                    // sets both SelectedCity and CurrentSender.City.
                                    foreach (var item in parameter.StructuredFormatting.SecondaryText.Split(','))
                                    {
                                        if (!string.IsNullOrEmpty(item)
                                            && citiesResult.Any(a => (a.Name.ToUpper().Trim().Equals(item.ToUpper().Trim()))))
                                        {
                                            CitiesOutput City = citiesResult.FirstOrDefault(a => (a.Name.ToUpper().Trim().Equals(item.ToUpper().Trim())));
                                            SelectedCity = City.Name;
                                            CurrentSender.City = City.Name;
                                            break;
                                        }
                                    }
                                }

                                // If no city was found, the city is taken as the third part from
                                // the end of the secondary text, or the first part when there are
                                // fewer than three. For "Austin, TX, USA", the split
                                // gives 3 parts and index 0 yields "Austin". Here only
                                // SelectedCity is set, not CurrentSender.City.
                                if (string.IsNullOrEmpty(SelectedCity)
                                    || citiesResult == null
                                    || citiesResult.Count <= 0)
                                {
                                    SelectedCity = parameter.StructuredFormatting.SecondaryText.Split(',')[Math.Max(lenghtSecondary - 3, 0)].Trim();
                                }
                            }
                            else
                            {
                                SelectedCity = parameter.StructuredFormatting.SecondaryText.Split(',').First().Trim();
                                CurrentSender.City = SelectedCity;
                            }
                        }
                        else
                        {
                            // With no comma in the secondary text, that whole text becomes
                            // SelectedAddress. City, state and zip stay empty or as they were.
                            SelectedAddress = parameter.StructuredFormatting.SecondaryText;
                        }
                    }

                    // Hides the prediction list once a choice has been applied.
                    HaveResults = false;
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            finally
            {
                // Clearing the flag here, even after an exception, lets later manual state picks
                // and typing act normally again.
                AddressSelected = false;
                UserDialogs.Instance.HideLoading();
            }
        }

        private bool cityIsSelected;
        private bool haveResults;
        private bool notExists;
        private bool searching;
        private string cityEntry;
        private string selectedCity;
        private string selectedZipcode;
        private string selectedAddress;
        private string selectedAddressToSave;
        private ObservableCollection<Prediction> addresses;
        private bool isEnabledCityEntry = true;
        private Color borderColorCity = Color.FromHex("#626B76");

        public string SelectedCity
        {
            get => selectedCity;
            set => SetProperty(ref selectedCity, value);
        }

        public string SelectedZipcode
        {
            get => selectedZipcode;
            set => SetProperty(ref selectedZipcode, value);
        }

        public ObservableCollection<Prediction> Addresses
        {
            get => addresses;
            set => SetProperty(ref addresses, value);
        }

        public bool IsEnabledCityEntry
        {
            get => isEnabledCityEntry;
            set => SetProperty(ref isEnabledCityEntry, value);
        }

        /// <summary>
        /// HaveResults and NotExists never stay true together. Setting HaveResults to true forces
        /// NotExists to false. Setting NotExists to true forces HaveResults and Searching to false.
        /// Setting either one to false changes nothing else, so the two setters do not call each
        /// other in a loop.
        /// </summary>
        public bool HaveResults
        {
            get => haveResults;
            set
            {
                SetProperty(ref haveResults, value);

                if (value)
                    NotExists = false;
            }
        }

        public bool NotExists
        {
            get => notExists;
            set
            {
                SetProperty(ref notExists, value);

                if (value)
                {
                    Searching = false;
                    HaveResults = false;
                }
            }
        }

        public bool Searching
        {
            get => searching;
            set => SetProperty(ref searching, value);
        }

        /// <summary>
        /// Non-empty text marks a search as running and clears NotExists. Empty text clears
        /// SelectedCity and the prediction list.
        /// </summary>
        public string CityEntry
        {
            get => cityEntry;
            set
            {
                SetProperty(ref cityEntry, value);

                if (!string.IsNullOrEmpty(value))
                {
                    NotExists = false;
                    Searching = true;
                }
                else
                {
                    SelectedCity = null;
                    Addresses = null;
                }
            }
        }

        /// <summary>
        /// The text shown and typed in the address entry, which SearchCities uses as its query. It
        /// can differ from SelectedAddressToSave: for example "123 MAIN ST" here and "123 Main St,
        /// Austin, TX, USA" there.
        /// </summary>
        public string SelectedAddress
        {
            get => selectedAddress;
            set => SetProperty(ref selectedAddress, value);
        }

        /// <summary>
        /// The address actually written to the profile by NextCommandExecute and
        /// SaveCommandExecute.
        /// </summary>
        public string SelectedAddressToSave
        {
            get => selectedAddressToSave;
            set => SetProperty(ref selectedAddressToSave, value);
        }

        /// <summary>
        /// Resets the search and both address strings. City, state, zip and CurrentSender are left
        /// as they are. Searching is cleared in finally, so it ends false even if a setter throws.
        /// </summary>
        public async void ClearCommandExecute()
        {
            try
            {
                AddressSelected = false;
                IsEnabledCityEntry = true;
                cityIsSelected = false;
                SelectedAddress = string.Empty;
                SelectedAddressToSave = string.Empty;
                Addresses = null;
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }
            finally
            {
                Searching = false;
            }
        }

        /// <summary>
        /// Searches only when no prediction is being applied. While SelectAddressCommandExecute
        /// runs, AddressSelected is true.
        /// </summary>
        public void UserStoppedTypingCommandExecute()
        {
            try
            {
                if (!AddressSelected)
                {
                    SearchCities();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Queries Google Places predictions for the text in SelectedAddress. The loading dialog is
        /// shown and hidden through BeginInvokeOnMainThread, which also wraps the error handling.
        /// </summary>
        public async void SearchCities()
        {
            Analytics.TrackEvent(TAG + "-SearchCities");

            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                });

                // No query is sent when the text is blank or still equals the stored
                // CurrentSender.Address. In that case the result list is just hidden.
                if (!string.IsNullOrWhiteSpace(SelectedAddress) && CurrentSender.Address != SelectedAddress)
                {
                    // Called without await. A null result and an empty prediction list both set
                    // NotExists.
                    var result_test = GooglePlacesHelper.GetPlaces(SelectedAddress);

                    if (result_test != null)
                    {
                        if (result_test?.Predictions?.Count > 0)
                        {
                            // HaveResults is set before filtering, so if no prediction ends in
                            // "USA" the list is shown with no items instead of setting NotExists.
                            HaveResults = true;

                            var predictions = new ObservableCollection<Prediction>(result_test.Predictions);
                            var final_address = new ObservableCollection<Prediction>();

                            foreach (var o in predictions)
                            {
                                // Keeps a prediction only when its last comma part is exactly
                                // "USA". "Main St, Austin, TX, USA" is kept; "Main St, Monterrey,
                                // N.L., Mexico" is dropped.
                                if (o.Description.Split(',').Last().Trim() == "USA")
                                {
                                    final_address.Add(o);
                                }
                            }

                            Addresses = final_address;
                        }
                        else
                        {
                            NotExists = true;
                        }
                    }
                    else
                    {
                        NotExists = true;
                    }
                }
                else
                {
                    HaveResults = false;
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.HideLoading();
                });
            }
            catch (Exception ex)
            {
                // Logs the error, hides the dialog and shows a generic alert. AlertAsync is not
                // awaited.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Crashes.TrackError(ex);
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.AlertAsync("Error", "There's an error sending the request, try again");
                });
            }
        }

        #endregion

        /// <summary>
        /// Discards unsaved edits by restoring the displayed address from CurrentSender.Address,
        /// then pops one page.
        /// </summary>
        public async void BackCommandExecute()
        {
            try
            {
                SelectedAddress = CurrentSender.Address;
                SelectedAddressToSave = CurrentSender.Address;
                Analytics.TrackEvent(TAG + "-BackCommandExecute");
                await Shell.Current.GoToAsync("..");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Validates with the server first; when validation fails it returns without showing the
        /// loading dialog. It then needs an address (from CurrentSender or SelectedAddressToSave),
        /// a city, a zip and a state. It also needs a non-blank "PreparationId" preference that
        /// parses as a Guid, and a stored transaction-flow record with that id. When any of these
        /// is missing it only hides the loading dialog. Guid.Parse throws on a malformed id, and
        /// the outer catch logs that.
        /// </summary>
        public async void NextCommandExecute()
        {
            try
            {
                var result = await ValidateInformation();

                if (!result)
                    return;

                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                Analytics.TrackEvent(TAG + "-NextCommandExecute");

                if (CurrentSender != null)
                {
                    if ((!string.IsNullOrEmpty(CurrentSender.Address) || !string.IsNullOrWhiteSpace(SelectedAddressToSave))
                        && (!string.IsNullOrEmpty(SelectedCity) && !string.IsNullOrWhiteSpace(SelectedZipcode))
                        && (!string.IsNullOrEmpty(CurrentSender.State) || (SelectedState != null && !string.IsNullOrWhiteSpace(SelectedState.Name))))
                    {
                        if (!string.IsNullOrWhiteSpace(Preferences.Get("PreparationId", "")))
                        {
                            var prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());

                            var SqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
                            if (SqlData != null)
                            {
                                if (!string.IsNullOrEmpty(SqlData.PreparationId.ToString()))
                                {
                                    ProfileOutput TmpCurrentSender;

                                    // The FromMore path keeps the name, password, device id and
                                    // terms flag from the stored SenderInfo JSON and replaces only
                                    // the address, contact and language fields. A blank SenderInfo
                                    // skips all of this and just hides the loading dialog.
                                    if (fromMore)
                                    {
                                        if (!string.IsNullOrWhiteSpace(SqlData.SenderInfo))
                                        {
                                            var profile = JsonConvert.DeserializeObject<ProfileOutput>(SqlData.SenderInfo);

                                            // Last2 becomes a single space when it is empty, in
                                            // both paths. "Zip = CurrentSender.Zip =
                                            // SelectedZipcode" also writes the zip back into
                                            // CurrentSender.
                                            var originalProfile = new ProfileOutput
                                            {
                                                FirstName = profile.FirstName,
                                                Last1 = profile.Last1,
                                                Last2 = !string.IsNullOrEmpty(profile.Last2) ? profile.Last2 : " ",
                                                Address = SelectedAddressToSave,
                                                Country = CurrentSender.Country,
                                                State = !string.IsNullOrWhiteSpace(SelectedState?.Name)
                                                                            ? SelectedState.Name
                                                                            : !string.IsNullOrWhiteSpace(CurrentSender.State)
                                                                                ? CurrentSender.State
                                                                                : "",
                                                City = SelectedCity,
                                                Zip = CurrentSender.Zip = SelectedZipcode,
                                                Phone = CurrentSender.Phone,
                                                Citizenship = CurrentSender.Citizenship,
                                                Email = CurrentSender.Email,
                                                DefaultLanguageId = CurrentSender.DefaultLanguageId,
                                                SmsNotification = AppShell.AllowNotifications,
                                                Password = profile == null ? null : profile.Password,
                                                DeviceId = profile == null ? null : profile.DeviceId,
                                                AgreedTermsAndConditions = (profile == null ? null : profile.AgreedTermsAndConditions),
                                            };

                                            TmpCurrentSender = originalProfile;

                                            SqlData.SenderInfo = JsonConvert.SerializeObject(TmpCurrentSender);

                                            // Every stored transaction-flow row is deleted and
                                            // then the updated record is inserted, so afterwards
                                            // the table holds exactly this one record. The record
                                            // was read from the same table, which is why it is
                                            // reinserted instead of kept.
                                            var currentSql = await App.TransactionFlowDatabase.Get();

                                            if (currentSql.Count == 0)
                                            {
                                                await App.TransactionFlowDatabase.Insert(SqlData);
                                            }
                                            else
                                            {
                                                for (int i = 0; i < currentSql.Count; i++)
                                                {
                                                    await App.TransactionFlowDatabase.Delete(currentSql[i]);
                                                }

                                                await App.TransactionFlowDatabase.Insert(SqlData);
                                            }

                                            // Hands the merged profile to the phone step, which
                                            // then continues the flow with it.
                                            await Navigation.PushAsync(new EditSenderPhoneSecondStepPage(TmpCurrentSender, false));

                                            return;
                                        }

                                        UserDialogs.Instance.HideLoading();
                                        return;
                                    }

                                    // In the transfer flow, the profile is built from
                                    // CurrentSender, and terms are marked as agreed; a new
                                    // account's password and device come from the stored sender.
                                    var storedSender = string.IsNullOrWhiteSpace(SqlData.SenderInfo) ? null : JsonConvert.DeserializeObject<ProfileOutput>(SqlData.SenderInfo);
                                    TmpCurrentSender = new ProfileOutput
                                    {
                                        FirstName = CurrentSender.FirstName,
                                        Last1 = CurrentSender.Last1,
                                        Last2 = !string.IsNullOrEmpty(CurrentSender.Last2) ? CurrentSender.Last2 : " ",
                                        Address = SelectedAddressToSave,
                                        Country = CurrentSender.Country,
                                        State = !string.IsNullOrWhiteSpace(SelectedState?.Name)
                                                                            ? SelectedState.Name
                                                                            : !string.IsNullOrWhiteSpace(CurrentSender.State)
                                                                                ? CurrentSender.State
                                                                                : "",
                                        City = SelectedCity,
                                        Zip = CurrentSender.Zip = SelectedZipcode,
                                        Phone = CurrentSender.Phone,
                                        Citizenship = CurrentSender.Citizenship,
                                        Email = CurrentSender.Email,
                                        DefaultLanguageId = CurrentSender.DefaultLanguageId,
                                        SmsNotification = AppShell.AllowNotifications,
                                        Password = storedSender?.Password,
                                        DeviceId = storedSender?.DeviceId ?? CurrentSender.DeviceId,
                                        AgreedTermsAndConditions = true
                                    };

                                    SqlData.SenderInfo = JsonConvert.SerializeObject(TmpCurrentSender);

                                    // Same rule as the FromMore path: the table is emptied and
                                    // then holds only the updated record.
                                    var currentSql_ = await App.TransactionFlowDatabase.Get();

                                    if (currentSql_.Count == 0)
                                    {
                                        await App.TransactionFlowDatabase.Insert(SqlData);
                                    }
                                    else
                                    {
                                        for (int i = 0; i < currentSql_.Count; i++)
                                        {
                                            await App.TransactionFlowDatabase.Delete(currentSql_[i]);
                                        }

                                        await App.TransactionFlowDatabase.Insert(SqlData);
                                    }

                                    await Navigation.PushAsync(new EditSenderPhoneSecondStepPage(TmpCurrentSender, false));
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
                else
                {
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Runs only when CurrentSender has an address and a state and SelectedCity is set;
        /// otherwise it just hides the loading dialog. The selections are copied into CurrentSender
        /// before validation, so the server checks the new values.
        /// </summary>
        public async void SaveCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-SaveCommandExecute");

            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

            string jsonRequest = null;

            try
            {
                if (!string.IsNullOrEmpty(CurrentSender.Address) && !string.IsNullOrEmpty(SelectedCity)
                                                                 && !string.IsNullOrEmpty(CurrentSender.State))
                {
                    // A "Language" preference of "en-US" maps to English. Any other value,
                    // including the default "en-MX", maps to Spanish. The same rule is repeated in
                    // each API call in this class.
                    CurrentSender.DefaultLanguageId = Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish;
                    CurrentSender.DeviceId = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
                    CurrentSender.Address = SelectedAddressToSave;
                    CurrentSender.City = SelectedCity;
                    // Uses the selected state's name, or keeps CurrentSender.State when no state
                    // is selected.
                    CurrentSender.State = SelectedState?.Name ?? CurrentSender.State;
                    CurrentSender.SmsNotification = AppShell.AllowNotifications;
                    CurrentSender.Zip = SelectedZipcode;

                    try
                    {
                        // Serialized only for error reports: if SetProfile throws an ApiException,
                        // this JSON is attached under the given name.
                        var attachment = new AppCenterAttachment
                        {
                            PreparationId = Preferences.Get("PreparationId", ""),
                            WebAgentUserId = Preferences.Get("WebAgentUserId", "N/A")
                        };

                        jsonRequest = JsonConvert.SerializeObject(attachment);
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(new Exception("JsonRequest", ex));
                    }

                    var result = await ValidateInformation();

                    if (!result)
                    {
                        UserDialogs.Instance.HideLoading();
                        return;
                    }

                    // Posts the profile with the stored bearer token. A non-null response is
                    // tracked in AppCenter, Firebase and Branch, and its SenderId is kept on
                    // CurrentSender. The page navigates back whether or not a response came back.
                    var response = await SendersApiService.SetProfile("YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), CurrentSender, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                    if (response != null)
                    {
                        Analytics.TrackEvent("Personal_data_added");
                        firebaseAnalytics.LogEvent("Personal_data_added");

                        BranchService.TrackEvent("Personal_data_added", ("", ""));

                        CurrentSender.SenderId = response.SenderId;
                    }

                    await Shell.Current.GoToAsync("..");
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Refit.ApiException e)
            {
                HandleError.AppCenterAttachments(e, jsonRequest, "EditSenderAddressViewModel_SetProfile_Request");
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, e.Content, false);
            }
            catch (Exception e)
            {
                if (!e.Message.Equals("403 - Unauthorized"))
                {
                    Crashes.TrackError(e);
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Opens the help popup. A failure to show it is only logged.
        /// </summary>
        public void HelpCommandExecute()
        {
            try
            {
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        private bool fromMore;

        /// <summary>
        /// Fetches US states in the current language, replaces States and reselects the entry whose
        /// Name matches CurrentSender.State, ignoring case. The reselection goes through the
        /// SelectedState setter, so CurrentSender.State is rewritten with the list's spelling. If
        /// this runs before CurrentSender has a state, SelectedState ends up null.
        /// </summary>
        public async void LoadStates()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            try
            {
                var statesResult = await ConfigurationApiService.GetStates("USA", "YOUR_SUBSCRIPTION_KEY", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish); ;

                if (statesResult != null)
                {
                    States = new ObservableCollection<StatesOutput>(statesResult);

                    SelectedState = CurrentSender != null && !string.IsNullOrEmpty(CurrentSender.State)
                                        ? States.FirstOrDefault(s => s.Name.ToUpper().Equals(CurrentSender.State.ToUpper()))
                                        : null;
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Turns a ProfileOutput into the editable SaveProfileInput. City, Address or Zip equal to
        /// the marker "UnKnown" become empty strings, and the passed object is changed too.
        /// DeviceId is not copied. A null argument gives an empty profile and leaves the Selected*
        /// values untouched. Any open loading dialog is hidden at the end.
        /// </summary>
        public void LoadReceiverDetails(ProfileOutput _currentSender)
        {
            try
            {
                if (_currentSender != null)
                {
                    if (_currentSender.City == "UnKnown")
                    {
                        _currentSender.City = "";
                    }

                    if (_currentSender.Address == "UnKnown")
                    {
                        _currentSender.Address = "";
                    }

                    if (_currentSender.Zip == "UnKnown")
                    {
                        _currentSender.Zip = "";
                    }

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

                    SelectedCity = CurrentSender.City;
                    SelectedZipcode = CurrentSender.Zip;

                    SelectedAddress = _currentSender.Address;
                    SelectedAddressToSave = _currentSender.Address;
                }
                else
                {
                    CurrentSender = new SaveProfileInput();
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        public Color BorderColorCity
        {
            get => borderColorCity;
            set => SetProperty(ref borderColorCity, value);
        }

        /// <summary>
        /// Trims CurrentSender's address, city and state in place, takes the zip from
        /// SelectedZipcode, and asks the server to validate them together with the name; the
        /// password and phone are sent empty and terms as accepted. It returns ValidationsOk. Only
        /// Refit.ApiException is caught here: that case shows the server errors and returns false.
        /// Other exceptions reach the caller's handler.
        /// </summary>
        public async Task<bool> ValidateInformation()
        {
            try
            {
                Analytics.TrackEvent(TAG + "ValidateInformation");

                var registrationInput = new ValidateRegistrationInput
                {
                    Password = string.Empty,
                    Phone = string.Empty,

                    TermsAndConditions = true,

                    FirstName = CurrentSender.FirstName,
                    LastName = CurrentSender.Last1,
                    SecondLastName = CurrentSender.Last2
                };

                CurrentSender.Address = CurrentSender.Address.Trim();
                CurrentSender.City = CurrentSender.City.Trim();
                CurrentSender.State = currentSender.State.Trim();
                CurrentSender.Zip = SelectedZipcode?.Trim();

                registrationInput.Address = CurrentSender.Address;
                registrationInput.City = CurrentSender.City;
                registrationInput.State = currentSender.State;
                registrationInput.Zip = currentSender.Zip;

                var validation = await UserApiService.PostValidateRegistration(registrationInput,
                    "YOUR_SUBSCRIPTION_KEY", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                return validation.ValidationsOk;
            }
            catch (Refit.ApiException exception)
            {
                Crashes.TrackError(exception);
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, exception.Content, false);
                return false;
            }
        }
    }
}
