/*
 * Drives a money-send step where the sender supplies a recipient's extra contact data: phone,
 * address, state, city, zip and CPF. OnAppearing loads the in-progress transaction record from the
 * local database using the preparation id saved in preferences, then starts LoadReceiverDetails to
 * fetch states and cities and to build CurrentRecipient from the recipient JSON stored in that
 * record. LoadCities refreshes the city list after a state change. NextCommandExecute merges
 * server-validated values with the user's input, writes the JSON back to the local record, sends
 * an update to the recipients API, and picks the next page from FromValidateInfo, Shortcut and
 * Level. SqlData and CurrentRecipient are shared by every method, so OnAppearing must run before
 * the commands. ValidateAdditionalRecipientInfoOutput is read here but never assigned, so the
 * creator of the view model must set it.
 */
using Acr.UserDialogs;
using Branch.Enum;
using BeldaRo.Data.Configuration;
using BeldaRo.Data.ConfigurationStatesOutput;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.Recipients;
using BeldaRo.Data.Recipients.RecipientsDetails;
using BeldaRo.Data.Recipients.RecipientUpdateInput;
using BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput;
using BeldaRo.Data.SQLite;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Refit;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Uri = System.Uri;
using BeldaRo.Localization;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// Holds the screen's bindable state and its four commands; every async operation reports
    /// failures to App Center crash tracking instead of rethrowing.
    /// </summary>
    public class RecipientAdditionalInfoViewModel : BaseViewModel
    {
        /// <summary>
        /// Passed as the key argument to every configuration and recipients API call in this class.
        /// </summary>
        private const string ApiKey = "YOUR_API_KEY";

        #region<Command>
        /// <summary>
        /// Help, Back, Close and Next are each bound to the matching Execute method in the
        /// constructor.
        /// </summary>
        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command NextCommand { get; set; }
        #endregion
        #region <Variables>
        /// <summary>
        /// Default top margin of -15 with the other three sides at zero, exposed for binding.
        /// </summary>
        private Thickness addressTick = new Thickness(0.0, -15.0, 0.0, 0.0);
        public Thickness AddressTick { get => addressTick; set => SetProperty(ref addressTick, value); }
        /// <summary>
        /// True by default. OnAppearing sets it to false for cash pickup with delivery type "D",
        /// and it also controls whether a hidden, empty address is automatically marked as not
        /// available.
        /// </summary>
        private bool showCheckAddress = true;
        public bool ShowCheckAddress { get => showCheckAddress; set => SetProperty(ref showCheckAddress, value); }
        /// <summary>
        /// Always set to the opposite of ShowCheckAddress in OnAppearing.
        /// </summary>
        private bool showCheckAddressWithOpacity;
        public bool ShowCheckAddressWithOpacity { get => showCheckAddressWithOpacity; set => SetProperty(ref showCheckAddressWithOpacity, value); }
        /// <summary>
        /// The "address not available" check. It is copied into the stored JSON and forces
        /// AddressNotAvailable to true in the API payload.
        /// </summary>
        private bool addressBKChecked;
        public bool AddressBKChecked { get => addressBKChecked; set => SetProperty(ref addressBKChecked, value); }
        /// <summary>
        /// The "phone not available" check. When it is set, PhoneNotAvailable is true in the API
        /// payload no matter what the phone value is.
        /// </summary>
        private bool phoneBKChecked;
        public bool PhoneBKChecked { get => phoneBKChecked; set => SetProperty(ref phoneBKChecked, value); }
        /// <summary>
        /// Used only in validate-info mode. A positive value moves forward and is passed to the
        /// next page; null, zero or a negative value goes back one page.
        /// </summary>
        private int? level;
        public int? Level { get => level; set => SetProperty(ref level, value); }
        /// <summary>
        /// True when the screen was opened to validate existing info. This changes Close, the
        /// navigation after Next, and whether loading seeds fields from the stored recipient.
        /// </summary>
        private bool fromValidateInfo;
        public bool FromValidateInfo { get => fromValidateInfo; set => SetProperty(ref fromValidateInfo, value); }
        /// <summary>
        /// When true, Next can jump straight to the summary page, and Back clears the stack and
        /// returns to the AboutPage route.
        /// </summary>
        private bool shortcut;
        public bool Shortcut { get => shortcut; set => SetProperty(ref shortcut, value); }

        private ObservableCollection<StatesOutput> states;
        public ObservableCollection<StatesOutput> States { get => states; set => SetProperty(ref states, value); }

        private ObservableCollection<CitiesOutput> cities;
        public ObservableCollection<CitiesOutput> Cities { get => cities; set => SetProperty(ref cities, value); }

        /// <summary>
        /// The editable model bound to the inputs. LoadReceiverDetails may swap in a new instance,
        /// so bindings must go through this property and not hold the old object.
        /// </summary>
        private RecipientUpdateInput currentRecipient;
        public RecipientUpdateInput CurrentRecipient { get => currentRecipient; set => SetProperty(ref currentRecipient, value); }
        private StatesOutput selectedState;
        public StatesOutput SelectedState { get => selectedState; set => SetProperty(ref selectedState, value); }

        private CitiesOutput selectedCity;
        public CitiesOutput SelectedCity { get => selectedCity; set => SetProperty(ref selectedCity, value); }

        private string _RecipientName;
        public string RecipientName { get => _RecipientName; set => SetProperty(ref _RecipientName, value); }

        /// <summary>
        /// Starts as an empty record and is replaced in OnAppearing. Its RecipientInfo field holds
        /// the recipient as JSON text, and that text is deserialized again each time it is needed.
        /// </summary>
        private TransactionFlow sqlData = new TransactionFlow();
        public TransactionFlow SqlData { get => sqlData; set => SetProperty(ref sqlData, value); }

        /// <summary>
        /// Validation result from the server. Its RecipientDetails values override typed values
        /// when the matching field is hidden, and RecipientIdentificationRequired decides whether
        /// the extra-info page comes next.
        /// </summary>
        private ValidateAdditionalRecipientInfoOutput validateAdditionalRecipientInfoOutput;
        public ValidateAdditionalRecipientInfoOutput ValidateAdditionalRecipientInfoOutput { get => validateAdditionalRecipientInfoOutput; set => SetProperty(ref validateAdditionalRecipientInfoOutput, value); }

        private RecipientsDetails recipientDetails;
        public RecipientsDetails RecipientDetails { get => recipientDetails; set => SetProperty(ref recipientDetails, value); }

        private bool infoCompleted;
        public bool InfoCompleted { get => infoCompleted; set => SetProperty(ref infoCompleted, value); }

        private FieldsToShow fieldsToShow;
        public FieldsToShow FieldsToShow { get => fieldsToShow; set => SetProperty(ref fieldsToShow, value); }
        #endregion
        /// <summary>
        /// Each command wraps an async void method, so executing a command returns before the
        /// awaited work finishes.
        /// </summary>
        public RecipientAdditionalInfoViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
        }

        #region <CloseCommandExecute>
        /// <summary>
        /// Outside validate mode, resets the send-money flow and pushes a fresh SendMoneyPage. In
        /// validate mode it only pops back one level. A loading dialog is shown first.
        /// </summary>
        public async void CloseCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            if (FromValidateInfo == false)
            {
                await AppShell.resetFlowToSendMoney();
                await Shell.Current.Navigation.PushAsync(new SendMoneyPage());
            }
            else
            {
                await Shell.Current.GoToAsync("..");
            }
        }
        #endregion

        #region <NextCommandExecute>
        /// <summary>
        /// Saves the recipient's contact data locally and to the server, then navigates.
        /// ApiException is handled with a server error page, and any other exception is only
        /// tracked.
        /// </summary>
        public async void NextCommandExecute()
        {
            try
            {
                // With no stored recipient JSON the whole save step is skipped, but the navigation
                // below still runs.
                if (!string.IsNullOrEmpty(SqlData.RecipientInfo))
                {
                    // Normal entry reconciles the fields with the server's data. Summary-edit
                    // entry only records whether anything changed.
                    if (!AppShell.SummaryEdit)
                    {
                        // A hidden phone field with no server phone is marked unavailable because
                        // nothing could be entered. Otherwise the server phone wins: with server
                        // "" and typed "555", the check stays false, PhoneNotAvailable becomes
                        // true, and the phone stays "555".
                        if (!AppShell.fieldsToShow.ShowPhone && string.IsNullOrEmpty(ValidateAdditionalRecipientInfoOutput.RecipientDetails.Phone))
                        {
                            PhoneBKChecked = true;
                            CurrentRecipient.PhoneNotAvailable = true;
                        }
                        else
                        {
                            PhoneBKChecked = string.IsNullOrEmpty(ValidateAdditionalRecipientInfoOutput.RecipientDetails.Phone) && string.IsNullOrWhiteSpace(CurrentRecipient.Phone);
                            CurrentRecipient.PhoneNotAvailable = string.IsNullOrEmpty(ValidateAdditionalRecipientInfoOutput.RecipientDetails.Phone);
                            CurrentRecipient.Phone = string.IsNullOrWhiteSpace(ValidateAdditionalRecipientInfoOutput.RecipientDetails.Phone) ? CurrentRecipient.Phone : ValidateAdditionalRecipientInfoOutput.RecipientDetails.Phone;
                        }
                        // This is the same rule as for the phone, but it applies only while the
                        // not-available checkbox is offered.
                        if (!AppShell.fieldsToShow.ShowAddress && string.IsNullOrEmpty(ValidateAdditionalRecipientInfoOutput.RecipientDetails.Address) && ShowCheckAddress)
                        {
                            AddressBKChecked = true;
                            CurrentRecipient.AddressNotAvailable = true;
                        }
                        else if (SqlData.TranTypeId != (int)PaymentWayEnum.CashPickup || !SqlData.DeliveryType.Equals("D"))
                        {
                            // Reached unless the transfer is cash pickup with delivery type "D".
                            // Here a server address overrides the typed one, and the check is set
                            // only when both are empty.
                            AddressBKChecked = string.IsNullOrEmpty(ValidateAdditionalRecipientInfoOutput.RecipientDetails.Address) == true && string.IsNullOrWhiteSpace(currentRecipient.Address) == true;
                            CurrentRecipient.AddressNotAvailable = string.IsNullOrEmpty(ValidateAdditionalRecipientInfoOutput.RecipientDetails.Address);
                            CurrentRecipient.Address = string.IsNullOrWhiteSpace(ValidateAdditionalRecipientInfoOutput.RecipientDetails.Address) == true ? CurrentRecipient.Address : ValidateAdditionalRecipientInfoOutput.RecipientDetails.Address;
                        }
                        else
                        {
                            // For cash pickup with delivery "D" the address is never flagged as
                            // unavailable.
                            AddressBKChecked = false;
                        }
                        // A hidden state field takes the server's state. Otherwise the picked
                        // state's name is used, or null when nothing is picked.
                        if (!AppShell.fieldsToShow.ShowState && !string.IsNullOrEmpty(ValidateAdditionalRecipientInfoOutput.RecipientDetails.State))
                        {
                            CurrentRecipient.State = ValidateAdditionalRecipientInfoOutput.RecipientDetails.State;
                        }
                        else
                        {
                            CurrentRecipient.State = SelectedState != null ? SelectedState.Name : null;
                        }
                        // Cities follow the same rule as states: a hidden field takes the server
                        // value, otherwise the picked city's name or null.
                        if (!AppShell.fieldsToShow.ShowCity && !string.IsNullOrEmpty(ValidateAdditionalRecipientInfoOutput.RecipientDetails.City))
                        {
                            CurrentRecipient.City = ValidateAdditionalRecipientInfoOutput.RecipientDetails.City;
                        }
                        else
                        {
                            CurrentRecipient.City = SelectedCity != null ? SelectedCity.Name : null;
                        }

                    }
                    else if (AppShell.SummaryEdit && !string.IsNullOrWhiteSpace(SqlData.RecipientInfo))
                    {
                        // The flag is set if phone, address, state, city or zip differs from the
                        // stored JSON. The comparison is ordinal, so a case change or null versus
                        // "" counts as a change.
                        var initialValues = JsonConvert.DeserializeObject<RecipientsDetails>(SqlData.RecipientInfo);
                        AppShell.ValidateByEditigInfo = !string.Equals(initialValues.Phone, CurrentRecipient.Phone) || !string.Equals(initialValues.Address, CurrentRecipient.Address) || !string.Equals(CurrentRecipient.State, initialValues.State) || !string.Equals(CurrentRecipient.City, initialValues.City) || !string.Equals(CurrentRecipient.Zip, initialValues.Zip);
                    }

                    #region <Add to DAO>
                    // Starts from the stored JSON so that fields not edited here, such as names
                    // and the id, are kept, and only the contact fields are replaced.
                    RecipientsDetails detail = JsonConvert.DeserializeObject<RecipientsDetails>(SqlData.RecipientInfo);
                    detail.Phone = CurrentRecipient.Phone;
                    detail.Address = CurrentRecipient.Address;
                    if (SelectedState != null)
                    {
                        detail.State = SelectedState.Name;
                    }
                    if (SelectedCity != null)
                    {
                        detail.City = SelectedCity.Name;
                    }
                    detail.Zip = CurrentRecipient.Zip;
                    detail.CPF = CurrentRecipient.Cpf;
                    detail.AddressNotAvailable = AddressBKChecked;
                    // These two lines overwrite the conditional assignments above, so a null
                    // selected state or city stores the value that is sent to the server.
                    detail.State = SelectedState != null ? SelectedState.Name : CurrentRecipient.State;
                    detail.City = SelectedCity != null ? SelectedCity.Name : CurrentRecipient.City;

                    // The local record is updated before the API call, so if the call throws, the
                    // database already holds the new values.
                    SqlData.RecipientInfo = JsonConvert.SerializeObject(detail);
                    await App.TransactionFlowDatabase.Update(SqlData);
                    #endregion

                    #region<API>
                    // Each not-available flag is false only when its check is clear and its value
                    // is non-empty. For example, phone "555" unchecked gives false, and phone ""
                    // gives true. A null zip is sent as "". A RecipientId that does not parse as a
                    // long throws into the general catch.
                    RecipientUpdateInput recipientUpdate = new RecipientUpdateInput
                    {
                        RecipientId = long.Parse(detail.RecipientId.ToString()),
                        Address = detail.Address,
                        AddressNotAvailable = AddressBKChecked == false && string.IsNullOrEmpty(detail.Address) == false ? false : true,
                        City = CurrentRecipient.City,
                        Country = SqlData.DestCountry,
                        CountryAbbr = CurrentRecipient.CountryAbbr,
                        Cpf = CurrentRecipient.Cpf,
                        FirstName = detail.FirstName,
                        FullName = detail.FullName,
                        Last1 = detail.Last1,
                        Last2 = detail.Last2,
                        Nickname = detail.Nickname,
                        NoSecLastName = detail.NoSecLastName,
                        Phone = detail.Phone,
                        PhoneNotAvailable = PhoneBKChecked == false && string.IsNullOrEmpty(detail.Phone) == false ? false : true,
                        State = CurrentRecipient.State,
                        Zip = string.IsNullOrEmpty(CurrentRecipient.Zip) ? "" : CurrentRecipient.Zip
                    };
                    // The language argument is English only when the preference is exactly
                    // "en-US". Any other value, including the default "en-MX", sends Spanish. The
                    // bearer token falls back to "" when it is missing.
                    await RecipientsApiService.UpdateRecipientNickName(ApiKey, Preferences.Get("BearerToken", ""), recipientUpdate, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                    #endregion
                }
                #region<Condcion check on how to get there>
                // In the normal flow or a shortcut, the identification page comes first when the
                // server requires it and P2 fields are shown. Otherwise a shortcut goes to the
                // summary and the normal flow goes to payment method selection.
                if (!FromValidateInfo || Shortcut)
                {
                    if (ValidateAdditionalRecipientInfoOutput.RecipientIdentificationRequired && AppShell.fieldsToShow.ShowP2)
                    {
                        await Navigation.PushAsync(new RecipientAdditionalInfoMorePage(AppShell.fieldsToShow, ValidateAdditionalRecipientInfoOutput, false, Shortcut));
                    }
                    else if (Shortcut)
                    {
                        await Navigation.PushAsync(new SummaryPage());
                    }
                    else
                    {
                        await Navigation.PushAsync(new SelectPaymentMethodPage());
                    }
                }
                else
                {
                    // Validate mode: a positive Level continues forward and passes
                    // FromValidateInfo and Level along, returning early. A null Level or one of
                    // zero or less pops back one page.
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                    if (Level != null)
                    {
                        if (Level > 0)
                        {
                            if (ValidateAdditionalRecipientInfoOutput.RecipientIdentificationRequired && AppShell.fieldsToShow.ShowP2)
                            {
                                await Navigation.PushAsync(new RecipientAdditionalInfoMorePage(AppShell.fieldsToShow, ValidateAdditionalRecipientInfoOutput, FromValidateInfo, false, Level));
                            }
                            else
                            {
                                await Navigation.PushAsync(new SelectPaymentMethodPage(FromValidateInfo, Level));
                            }
                            return;
                        }
                    }
                    await Shell.Current.GoToAsync("..");
                }
                #endregion
            }
            catch (ApiException ex)
            {
                // API failures hide the loading dialog and pass the response body to
                // HandleError.GetErrors, which receives the navigation to show the error.
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, ex.Content, false);
            }
            catch (Exception ex)
            {
                // Any other failure is only reported to crash tracking.
                Crashes.TrackError(ex);
            }
        }
        #endregion

        #region <Functions>
        /// <summary>
        /// Fetches cities for SelectedState and picks a selection. The list is replaced only when
        /// the API returns a non-null result.
        /// </summary>
        public async void LoadCities()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            try
            {
                var loadCities = await ConfigurationApiService.GetCities(SqlData?.DestCountryAbbr, SelectedState.Name, ApiKey, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                if (loadCities != null)
                {
                    Cities = new ObservableCollection<CitiesOutput>(loadCities);
                    // In validate mode with a loaded record, the stored city is preferred over the
                    // first city in the list.
                    if (FromValidateInfo && SqlData != null && CurrentRecipient != null)
                    {
                        var RecipientInfo = JsonConvert.DeserializeObject<RecipientsDetails>(SqlData.RecipientInfo);

                        // Because && binds tighter than ||, this reads as: the state is set and
                        // matches, or the city is set and matches. Both comparisons ignore case
                        // and outer spaces, so "Jalisco" matches "JALISCO ".
                        if (!string.IsNullOrEmpty(CurrentRecipient.State) && RecipientInfo.State.ToUpper().Trim().Equals(CurrentRecipient.State.ToUpper().Trim()) || !string.IsNullOrEmpty(CurrentRecipient.City) && RecipientInfo.City.ToUpper().Trim().Equals(CurrentRecipient.City.ToUpper().Trim()))
                        {
                            // If the stored city is not in the fetched list, both SelectedCity and
                            // CurrentRecipient.City become null.
                            SelectedCity = Cities.FirstOrDefault(f => f.Name.ToUpper().Trim() == RecipientInfo.City.ToUpper().Trim());
                            CurrentRecipient.City = Cities.FirstOrDefault(f => f.Name.ToUpper().Trim() == RecipientInfo.City.ToUpper().Trim())?.Name;
                        }

                        else
                        {
                            SelectedCity = Cities.FirstOrDefault();
                        }
                    }
                    else
                    {
                        SelectedCity = Cities.FirstOrDefault();
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                // Hides the loading dialog whether or not the fetch succeeded.
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Ensures CurrentRecipient exists, loads states and, for a picked state, its cities, then
        /// fills CurrentRecipient from the stored recipient JSON or from server data.
        /// </summary>
        public async void LoadReceiverDetails()
        {
            try
            {
               
                if(CurrentRecipient == null)
                {
                    CurrentRecipient = new RecipientUpdateInput();
                }
                var loadState = await ConfigurationApiService.GetStates(SqlData.DestCountryAbbr.Trim(), ApiKey, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                if (loadState != null)
                {
                    // States and Cities are assigned only while they are null, so later calls keep
                    // the first lists fetched.
                    if (States == null)
                    {
                        States = new ObservableCollection<StatesOutput>(loadState);
                    }
                    if (SelectedState != null)
                    {
                        // The picked state is matched by abbreviation to get the name that the
                        // cities endpoint takes.
                        var loadCities = await ConfigurationApiService.GetCities(SqlData.DestCountryAbbr.Trim(), States.Where(x => x.Abbr == SelectedState.Abbr).FirstOrDefault()?.Name, ApiKey, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                        if (loadCities != null && Cities == null)
                        {
                            Cities = new ObservableCollection<CitiesOutput>(loadCities);
                        }
                    }
                    if (FromValidateInfo && SqlData != null && CurrentRecipient != null)
                    {
                        var RecipientInfo = JsonConvert.DeserializeObject<RecipientsDetails>(SqlData.RecipientInfo);
                        var model = CurrentRecipient;
                        // A blank address, or "NOT AVAILABLE" in any case, is treated as empty so
                        // the input starts blank.
                        if (string.IsNullOrWhiteSpace(RecipientInfo.Address) || RecipientInfo.Address.ToUpper().Equals("NOT AVAILABLE"))
                        {
                            RecipientInfo.Address = string.Empty;
                        }
                        // && binds tighter than ||, so CPF is copied when the CPF field is shown,
                        // or when the server says CPF is not required.
                        if (AppShell.fieldsToShow.ShowCPF || ValidateAdditionalRecipientInfoOutput != null && ValidateAdditionalRecipientInfoOutput.CpfRequired == false)
                        {
                            model.Cpf = RecipientInfo.CPF;
                        }
                        // Hidden fields with no stored value are auto-marked as not available,
                        // mirroring the rule in NextCommandExecute.
                        if (!AppShell.fieldsToShow.ShowPhone && string.IsNullOrEmpty(RecipientInfo.Phone))
                        {
                            PhoneBKChecked = true;
                            model.PhoneNotAvailable = true;
                            RecipientInfo.Phone = string.Empty;
                        }
                        if (!AppShell.fieldsToShow.ShowAddress && string.IsNullOrEmpty(RecipientInfo.Address) && ShowCheckAddress)
                        {
                            AddressBKChecked = true;
                            model.AddressNotAvailable = true;
                            RecipientInfo.Address = string.Empty;
                        }
                        // Builds a new model from the stored names and contact fields plus the
                        // flags, country, CPF and image from the previous model. Assigning it
                        // through the property raises a change notification.
                        CurrentRecipient = new RecipientUpdateInput
                        {
                            RecipientId = long.Parse(RecipientInfo.RecipientId.ToString()),
                            FirstName = RecipientInfo.FirstName,
                            Last1 = RecipientInfo.Last1,
                            Last2 = RecipientInfo.Last2,
                            Nickname = RecipientInfo.Nickname,
                            PhoneNotAvailable = model.PhoneNotAvailable,
                            Phone = RecipientInfo.Phone,
                            AddressNotAvailable = model.AddressNotAvailable,
                            Address = RecipientInfo.Address,
                            Country = model.Country,
                            CountryAbbr = model.CountryAbbr,
                            State = RecipientInfo.State,
                            City = RecipientInfo.City,
                            Zip = RecipientInfo.Zip,
                            NoSecLastName = model.NoSecLastName,
                            Cpf = model.Cpf,
                            ImageUrl = model.ImageUrl,
                            FullName = model.FullName,
                        };
                        // The state is matched by name ignoring case, and SelectedState becomes
                        // null when no state matches.
                        if (!string.IsNullOrEmpty(RecipientInfo.State))
                        {
                            SelectedState = States.FirstOrDefault(f => f.Name.ToUpper() == RecipientInfo.State.ToUpper());
                        }
                    }
                    else if (SqlData.TranTypeId == (int)PaymentWayEnum.CashPickup && SqlData.DeliveryType.Equals("D") && CurrentRecipient != null)
                    {
                        // Outside validate mode, for cash pickup with delivery "D", a server
                        // address is placed into a rebuilt model when the address field is shown.
                        // "NOT AVAILABLE" becomes "", and AddressNotAvailable is forced to false.
                        var info = JsonConvert.DeserializeObject<RecipientsDetails>(SqlData.RecipientInfo);
                        var modelC = CurrentRecipient;

                        if (ValidateAdditionalRecipientInfoOutput.RecipientDetails != null && AppShell.fieldsToShow.ShowAddress && !string.IsNullOrEmpty(ValidateAdditionalRecipientInfoOutput.RecipientDetails.Address))
                        {
                            CurrentRecipient = new RecipientUpdateInput
                            {
                                RecipientId = long.Parse(info.RecipientId.ToString()),
                                FirstName = info.FirstName,
                                Last1 = info.Last1,
                                Last2 = info.Last2,
                                Nickname = info.Nickname,
                                PhoneNotAvailable = modelC.PhoneNotAvailable,
                                Phone = info.Phone,
                                AddressNotAvailable = false,
                                Address = ValidateAdditionalRecipientInfoOutput.RecipientDetails.Address.ToUpper().Equals("NOT AVAILABLE") ? "" : ValidateAdditionalRecipientInfoOutput.RecipientDetails.Address,
                                Country = modelC.Country,
                                CountryAbbr = modelC.CountryAbbr,
                                State = info.State,
                                City = info.City,
                                Zip = info.Zip,
                                NoSecLastName = modelC.NoSecLastName,
                                Cpf = modelC.Cpf,
                                ImageUrl = modelC.ImageUrl,
                                FullName = modelC.FullName,
                            };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                // Hides the loading dialog even on failure.
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Runs on every appearance. A malformed preparation id makes Guid.Parse throw, and the
        /// catch reports it, leaving the earlier SqlData in place.
        /// </summary>
        public async void OnAppearing()
        {
            try
            {
                Guid prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
                var sqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);

                SqlData = sqlData;

                if (!string.IsNullOrEmpty(SqlData.RecipientInfo))
                {
                    RecipientDetails = JsonConvert.DeserializeObject<RecipientsDetails>(SqlData.RecipientInfo);
                    if (!string.IsNullOrEmpty(RecipientDetails.FullName))
                    {
                        RecipientName = string.Format(AppResources.AdditionalInfo_ProvideInfoPerson, RecipientDetails.FullName);
                    }
                }
                if (SqlData != null)
                {
                    // Cash pickup with delivery "D" hides the address not-available checkbox and
                    // shows its faded version.
                    if (SqlData.TranTypeId == (int)PaymentWayEnum.CashPickup && SqlData.DeliveryType.Equals("D"))
                    {
                        ShowCheckAddress = false;
                        ShowCheckAddressWithOpacity = true;
                    }
                    else
                    {
                        ShowCheckAddress = true;
                        ShowCheckAddressWithOpacity = false;
                    }
                }

                // Not awaited because the method is async void. It runs only after SqlData and
                // ShowCheckAddress are set, because it reads them, and OnAppearing returns before
                // the states arrive.
                LoadReceiverDetails();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        public void OnDisappearing()
        {
        }
        #endregion
        #region <BackCommandExecute>
        /// <summary>
        /// A shortcut removes every non-null page and then goes to the absolute AboutPage route.
        /// Otherwise, with at least two pages, it pops when the page below exists and pushes
        /// RecipientBankPage when it is null. With fewer than two pages nothing happens.
        /// </summary>
        public async void BackCommandExecute()
        {
            try
            {
                if (Shortcut)
                {
                    // ToList copies the stack, so removing pages does not change the collection
                    // being looped over, which would otherwise throw.
                    foreach (var item in Navigation.NavigationStack.ToList())
                    {
                        if (item != null)
                        {
                            Navigation.RemovePage(item);
                        }
                    }
                    await Shell.Current.GoToAsync("//AboutPage");
                }
                else
                {
                    if (Navigation.NavigationStack.Count >= 2)
                    {
                        if (Navigation.NavigationStack[(Navigation.NavigationStack.Count - 2)] != null)
                        {
                            await Shell.Current.GoToAsync("..");
                        }
                        else
                        {
                            await Navigation.PushAsync(new RecipientBankPage());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is wrapped in a new one whose message names this method, so the
                // crash report shows where it came from.
                Crashes.TrackError(new Exception("Telbedor- BackCommandExecute", ex));
            }
        }
        #endregion
        #region <HelpCommandExecute>
        /// <summary>
        /// Opens the help popup through the Community Toolkit ShowPopup extension, and any failure
        /// is only tracked.
        /// </summary>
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
        #endregion
    }
}
