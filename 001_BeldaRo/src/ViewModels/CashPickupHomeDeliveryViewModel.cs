/*
 * Drives the screen where the user picks a destination city and then a payer for a cash pickup or
 * home delivery transfer. OnAppearing loads the in-progress transaction record (SqlData) from the
 * local database by the PreparationId kept in preferences. When typing stops, SearchCities pages
 * through the payer-cities API to fill Cities. Choosing a city locks the entry, writes city and
 * state into the record and fetches that city's payers. Choosing a payer saves the payer and the
 * recipient's city and state, patches the payer on the server, then opens branch selection or
 * hands off to the beneficiary additional-info flow. The NotExists, HaveResults, Searching and
 * CityEntry setters update one another, and every step reads the shared SqlData, so OnAppearing
 * must finish loading it first.
 */
using Acr.UserDialogs;
using BeldaRo.Abstractions;
using BeldaRo.Data;
using BeldaRo.Data.Payer;
using BeldaRo.Data.Payer.PayerCitiesOutput;
using BeldaRo.Data.Payer.PayerOutput;
using BeldaRo.Data.Recipients.RecipientsDetails;
using BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput;
using BeldaRo.Data.SQLite;
using BeldaRo.Data.Wire.PayerPatchInput;
using BeldaRo.Data.Wire.WireValidateInput;
using BeldaRo.Helpers;
using BeldaRo.Helpers.SQLite;
using BeldaRo.Localization;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Refit;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using static BeldaRo.Data.RestApiClient;
using CountryLanguage = BeldaRo.Enums.LanguagesEnum;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// Holds the city search and payer selection state for one transaction, identified by the
    /// PreparationId of SqlData. Commands are bound by the page; OnAppearing and OnDisappearing
    /// must be called by it.
    /// </summary>
    public class CashPickupHomeDeliveryViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// Collects the records of every page of one search before they are copied into Cities; it
        /// is replaced on each search that finds results.
        /// </summary>
        List<PayerCityDetailsOutput> listOFCities;
        /// <summary>
        /// Passed on to PickupLocationPage and to the beneficiary flow; a positive value makes that
        /// flow use the "ToOrigin" route instead of "..".
        /// </summary>
        int? level;
        /// <summary>
        /// When true, OnAppearing prefills the saved city, Close pops back instead of pushing
        /// SendMoneyPage, and choosing a cash payer without branch selection clears the stored
        /// branch.
        /// </summary>
        bool fromValidateInfo;
        bool shortcut;
        bool isEnabledCityEntry = true;
        /// <summary>
        /// Set when a city is chosen and cleared only by ClearCommandExecute; while it is set,
        /// SearchCities sends no request.
        /// </summary>
        bool cityIsSelected;
        string errorMessage;
        /// <summary>
        /// Starts as an empty record so bindings have a value; OnAppearing replaces it with the
        /// stored record.
        /// </summary>
        TransactionFlow sqlData = new TransactionFlow();
        bool isCashPickup;
        bool haveResults;
        bool notExists;
        bool searching;
        bool fromTransferProcess;
        string cityEntry;
        /// <summary>
        /// Falls back to black when Application.Current is null, since the resource dictionary is
        /// then unavailable.
        /// </summary>
        Color borderColorCity = Application.Current != null ? (Color)Application.Current.Resources["CharcoalGray80"] : Color.FromHex("000000");

        PayerCitiesOutput payerCities;
        PayerCityDetailsOutput selectedCity;
        ObservableCollection<PayerCityDetailsOutput> cities;
        PayerOutput payer;
        ObservableCollection<PayerOutput> payers = new ObservableCollection<PayerOutput>();
        #endregion

        #region Commands
        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command UserStoppedTypingCommand { get; set; }
        public Command SelectCityCommand { get; set; }
        public Command ClearCommand { get; set; }
        public Command SelectPayerCommand { get; set; }
        #endregion

        #region Get, Set
        public int? Level { get => level; set => SetProperty(ref level, value); }
        public bool FromValidateInfo { get => fromValidateInfo; set => SetProperty(ref fromValidateInfo, value); }
        public bool Shortcut { get => shortcut; set => SetProperty(ref shortcut, value); }
        public bool IsEnabledCityEntry { get => isEnabledCityEntry; set => SetProperty(ref isEnabledCityEntry, value); }
        public TransactionFlow SqlData { get => sqlData; set => SetProperty(ref sqlData, value); }
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { SetProperty(ref errorMessage, value); }
        }
        public bool IsCashPickup { get => isCashPickup; set => SetProperty(ref isCashPickup, value); }
        public bool HaveResults
        {
            get { return haveResults; }
            set
            {
                // Setting true clears NotExists so the error and the result list never show
                // together; setting false leaves NotExists unchanged.
                SetProperty(ref haveResults, value);
                if (value)
                    NotExists = false;
            }
        }
        public bool NotExists
        {
            get { return notExists; }
            set
            {
                // Setting true turns the entry into its error state and stops the search
                // indicator. It also sets HaveResults to false, which does not recurse because
                // that setter acts only on true.
                SetProperty(ref notExists, value);
                if (value)
                {
                    // The message is chosen by transfer kind and filled with the text the user
                    // typed and the destination country passed through ToCamelCase, so it reads
                    // SqlData and must run after OnAppearing has loaded it.
                    ErrorMessage = IsCashPickup ? string.Format(AppResources.CashPickup_ErrorRed, CityEntry, SqlData.DestCountry.ToCamelCase()) : string.Format(AppResources.HomeDelivery_ErrorRed, CityEntry, SqlData.DestCountry.ToCamelCase());
                    BorderColorCity = (Color)Application.Current.Resources["Monza"];
                    Searching = false;
                    HaveResults = false;
                }
                else
                {
                    // Any false assignment, including the ones from OnAppearing and Clear,
                    // restores the neutral border and empties the message.
                    BorderColorCity = (Color)Application.Current.Resources["CharcoalGray80"];
                    ErrorMessage = string.Empty;
                }
            }
        }
        public bool Searching { get => searching; set => SetProperty(ref searching, value); }
        public bool FromTransferProcess { get => fromTransferProcess; set => SetProperty(ref fromTransferProcess, value); }
        public string CityEntry
        {
            get { return cityEntry; }
            set
            {
                // Non-empty text clears the error and marks a search in progress. Searching is
                // turned off again only by NotExists becoming true or by Clear.
                SetProperty(ref cityEntry, value);
                if (!string.IsNullOrEmpty(value))
                {
                    NotExists = false;
                    Searching = true;
                }
                else
                {
                    // Empty text drops the chosen city and the city list. Payers is replaced only
                    // when it holds items, which avoids a change notification for an already empty
                    // list.
                    SelectedCity = null;
                    Cities = null;
                    if (Payers.Count > 0)
                        Payers = new ObservableCollection<PayerOutput>();
                }
            }
        }
        public Color BorderColorCity
        {
            get { return borderColorCity; }
            set { SetProperty(ref borderColorCity, value); }
        }
        public PayerCitiesOutput PayerCities { get => payerCities; set => SetProperty(ref payerCities, value); }
        public PayerCityDetailsOutput SelectedCity { get => selectedCity; set => SetProperty(ref selectedCity, value); }
        public ObservableCollection<PayerCityDetailsOutput> Cities { get => cities; set => SetProperty(ref cities, value); }
        public PayerOutput Payer { get => payer; set => SetProperty(ref payer, value); }
        public ObservableCollection<PayerOutput> Payers { get => payers; set => SetProperty(ref payers, value); }
        #endregion

        #region Constructor
        /// <summary>
        /// Wires each command to its handler. SelectCityCommand is typed, so the tapped list item
        /// arrives as its parameter.
        /// </summary>
        public CashPickupHomeDeliveryViewModel()
        {
            Analytics.TrackEvent(TAG + "-Constructor");

            HelpCommand = new Command(() => { HelpCommandExecute(); });
            CloseCommand = new Command(() => { CloseCommandExecute(); });
            BackCommand = new Command(() => { BackCommandExecute(); });
            UserStoppedTypingCommand = new Command(() => { UserStoppedTypingCommandExecute(); });
            SelectCityCommand = new Command<PayerCityDetailsOutput>((PayerCityDetailsOutput parameter) => { SelectCityCommandExecute(parameter); });
            ClearCommand = new Command(() => { ClearCommandExecute(); });
            SelectPayerCommand = new Command(() => { SelectPayerCommandExecute(); });
        }
        #endregion

        #region Clear
        /// <summary>
        /// Resets the screen for a new search. Clearing cityIsSelected lets SearchCities send
        /// requests again, and unlocking the entry lets the user type. Setting CityEntry to empty
        /// also clears SelectedCity and Cities through its setter.
        /// </summary>
        public async void ClearCommandExecute()
        {
            try
            {
                NotExists = false;
                IsEnabledCityEntry = true;
                cityIsSelected = false;
                CityEntry = string.Empty;
                Cities = null;
                if (Payers.Count > 0)
                    Payers = new ObservableCollection<PayerOutput>();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                // Runs even if a reset step throws, so the search indicator never stays on.
                Searching = false;
            }
        }
        #endregion

        #region Close
        /// <summary>
        /// Shows the loading dialog and leaves it for the next page. It pushes a new SendMoneyPage
        /// in the normal flow, or pops one level when opened from validate-info.
        /// </summary>
        async void CloseCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

            if (!FromValidateInfo)
                await Shell.Current.Navigation.PushAsync(new SendMoneyPage());
            else
                await Shell.Current.GoToAsync("..");
        }
        #endregion

        #region Help
        /// <summary>
        /// Opens the help popup; a failure to show it is only logged.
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

        #region UserStoppedTyping
        /// <summary>
        /// SearchCities is async void and catches its own API and general errors, so this call
        /// returns once the search reaches its first await.
        /// </summary>
        public void UserStoppedTypingCommandExecute()
        {
            try
            {
                SearchCities();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion

        #region OnAppearing
        /// <summary>
        /// Loads the transaction record and, for the validate-info path, restores the previously
        /// saved city so its payers show without a new search.
        /// </summary>
        public async void OnAppearing()
        {
            Analytics.TrackEvent(TAG + "-OnAppearing");

            // The id is read from preferences; every later step reads and writes the record loaded
            // with it.
            var PreparationId = Guid.Parse(Preferences.Get("PreparationId", string.Empty));
            SqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == PreparationId);
            // Clears any error state that remains from a previous visit.
            NotExists = false;

            if (FromValidateInfo)
            {
                var recipientInfo = JsonConvert.DeserializeObject<RecipientsDetails>(SqlData.RecipientInfo);
                // Prefills only when both city and state were saved, since the combined "City,
                // State" text needs both parts.
                if (recipientInfo != null && !string.IsNullOrWhiteSpace(recipientInfo.CashHomeCity) && !string.IsNullOrWhiteSpace(recipientInfo.CashHomeState))
                {
                    // The comma in this text also keeps SearchCities from sending a request for
                    // it.
                    CityEntry = $"{recipientInfo.CashHomeCity}, {recipientInfo.CashHomeState}";
                    // Builds a city object from the saved parts and runs the normal selection,
                    // which fetches payers for that city.
                    SelectCityCommand.Execute(new PayerCityDetailsOutput() { City = recipientInfo.CashHomeCity, StateName = recipientInfo.CashHomeState });
                }
            }
            // Hides the loading dialog once the record is loaded. SelectCityCommandExecute hides
            // its own dialog in its finally blocks.
            UserDialogs.Instance.HideLoading();
        }
        #endregion

        #region OnDisappearing
        /// <summary>
        /// Emptying CityEntry here also clears SelectedCity, Cities and Payers through its setter.
        /// </summary>
        public void OnDisappearing()
        {
            Analytics.TrackEvent(TAG + "-OnDisappearing");
            CityEntry = string.Empty;
        }
        #endregion

        #region Back
        /// <summary>
        /// Shows the loading dialog and pops one level; a navigation failure is only logged.
        /// </summary>
        public async void BackCommandExecute()
        {
            try
            {
                Analytics.TrackEvent(TAG + "-BackCommandExecute");
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                await Shell.Current.GoToAsync("..");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion

        #region SearchCities
        /// <summary>
        /// Fetches every page of cities that match the typed text and shows them, or flags the text
        /// as not found.
        /// </summary>
        public async void SearchCities()
        {
            Analytics.TrackEvent(TAG + "-SearchCities");
            try
            {
                // Text with a comma is treated as a chosen "City, State" and not searched. For
                // example, "Springfield, Ohio" sends nothing, while "Spring" does.
                if (!cityIsSelected && !CityEntry.Contains(","))
                {
                    if (SqlData != null && !string.IsNullOrEmpty(SqlData.PreparationId.ToString()))
                    {
                        // Blank or whitespace text sends no request and shows no loading dialog.
                        if (!string.IsNullOrWhiteSpace(CityEntry))
                        {
                            // The loading dialog is marshalled to the main thread, as the hide
                            // calls below are.
                            Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading(AppResources.Loading_Label));
                            // The first page gives TotalPages; the remaining pages are then
                            // fetched one after another and appended. For example, TotalPages 3 at
                            // 50 per page gives three requests and up to 150 cities.
                            var result = await GetCities(1);
                            if (result != null)
                            {
                                if (result.Records != null && result.Records.Count > 0)
                                {
                                    listOFCities = new List<PayerCityDetailsOutput>(result.Records);
                                    for (int i = 2; i <= result.TotalPages; i++)
                                    {
                                        var payerCities = await GetCities(i);
                                        foreach (var city in payerCities.Records)
                                        {
                                            listOFCities.Add(city);
                                        }
                                    }
                                    // Set before the list is assigned, so the error state is
                                    // cleared first.
                                    HaveResults = true;
                                    // Builds the "City, StateName" display text, which has the
                                    // same format SelectCityCommandExecute later writes into
                                    // CityEntry.
                                    foreach (var city in listOFCities)
                                        city.CityState = $"{city.City}, {city.StateName}";
                                    Cities = new ObservableCollection<PayerCityDetailsOutput>(listOFCities);
                                }
                                else
                                {
                                    // An empty first page counts as no match and shows the red
                                    // error text.
                                    NotExists = true;
                                }
                            }
                            else
                            {
                                // GetCities returns null on any failure, so a failed first request
                                // also shows the no-match error.
                                NotExists = true;
                            }
                            Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.HideLoading());
                        }
                    }
                }
            }
            catch (ApiException ex)
            {
                // Refit raises ApiException for a non-success response; its body is passed to
                // HandleError.GetErrors after the dialog is hidden.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    Crashes.TrackError(ex);
                    UserDialogs.Instance.HideLoading();
                    await HandleError.GetErrors(Navigation, ex.Content, false);
                });
            }
            catch (Exception ex)
            {
                // Any other failure hides the dialog and shows a generic alert without waiting for
                // it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Crashes.TrackError(ex);
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.AlertAsync("Error", "There's an error sending the request, try again", "Ok");
                });
            }
        }

        /// <summary>
        /// Requests one page of up to 50 cities matching the trimmed typed text for this record's
        /// country, transfer type, delivery type, amounts and currencies. The language id is
        /// English only when the saved language is exactly "en-US"; the default "en-MX" and every
        /// other value give Spanish.
        /// </summary>
        public async Task<PayerCitiesOutput> GetCities(int pageIndex)
        {
            try
            {
                return await PayersApiService.GetPayerCities(
                    "YOUR_API_KEY",
                    Preferences.Get("BearerToken", string.Empty),
                    SqlData.PreparationId.ToString(),
                    SqlData.DestCountryAbbr.Trim(),
                    CityEntry?.Trim(),
                    SqlData.TranTypeId,
                    SqlData.DeliveryType,
                    SqlData.OriAmount,
                    SqlData.OriCurrency,
                    SqlData.DestAmount,
                    SqlData.DestCurrency,
                    50,
                    pageIndex,
                    "City",
                    Preferences.Get("Language", "en-MX") == "en-US" ? (int)CountryLanguage.English : (int)CountryLanguage.Spanish);
            }
            catch (Exception)
            {
                // Any exception becomes null, which callers treat as no result.
                return null;
            }
        }
        #endregion

        #region SelectCity
        /// <summary>
        /// Records the chosen city, locks the entry and loads the payers that serve that city and
        /// state.
        /// </summary>
        public async void SelectCityCommandExecute(PayerCityDetailsOutput parameter)
        {
            Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading(AppResources.Loading_Label));
            try
            {
                // A null item changes nothing, but the loading dialog is still hidden by the outer
                // finally.
                if (parameter != null)
                {
                    // Marks the selection first, so a stop-typing event caused by the text change
                    // below sends no search.
                    cityIsSelected = true;
                    try
                    {
                        // Hides the city list. The entry stays locked until Clear.
                        HaveResults = false;
                        SelectedCity = parameter;

                        IsEnabledCityEntry = false;

                        if (SqlData != null && !string.IsNullOrEmpty(SqlData.PreparationId.ToString()))
                        {
                            // Changes only the in-memory record; SelectPayerCommandExecute later
                            // saves it with App.TransactionFlowDatabase.Update.
                            SqlData.DestState = parameter.StateName;
                            SqlData.DestCity = parameter.City;
                        }
                        // The setter sees non-empty text, so it clears the error and sets
                        // Searching; the comma keeps SearchCities from querying this text.
                        CityEntry = $"{parameter.City}, {parameter.StateName}";
                        Cities = null;

                        CancellationTokenSource cts = new CancellationTokenSource();
                        cts.CancelAfter(300000); // Cancel after 5 minutes
                        var cancellationToken = cts.Token;
                        // Uses the DestCity and DestState just written, together with the record's
                        // amounts and currencies, to list the payers for this city.
                        List<PayerOutput> output = await PayersApiService.GetPayerByStateCity(
                            "YOUR_API_KEY",
                            Preferences.Get("BearerToken", string.Empty),
                            cancellationToken,
                            SqlData.PreparationId.ToString(),
                            SqlData.DestCountryAbbr.Trim(),
                            SqlData.DestCity,
                            DeliveryType: SqlData.DeliveryType,
                            OriAmount: SqlData.OriAmount,
                            OriCurrency: SqlData.OriCurrency,
                            DestAmount: SqlData.DestAmount,
                            DestCurrency: SqlData.DestCurrency,
                            DestState: SqlData.DestState,
                            languageid: Preferences.Get("Language", "en-MX") == "en-US" ? (int)CountryLanguage.English : (int)CountryLanguage.Spanish);
                        if (output != null)
                        {
                            if (output.Count > 0)
                            {
                                // Decorates each payer for display. A payer is marked better rate
                                // when fxGroupName matches "BETTER RATE" in any case, which gives
                                // it a green shadow instead of black. It gets branch-count and
                                // rate labels, and half opacity when isAvailable is not 1.
                                foreach (var payer in output)
                                {
                                    payer.IsBetterRate = payer.fxGroupName.ToUpper().Equals("BETTER RATE");
                                    payer.ShadowColor = payer.fxGroupName.ToUpper().Equals("BETTER RATE") ? (Color)Application.Current.Resources["FunGreen3"] : Color.Black;
                                    payer.BranchCountLabel = string.Format(AppResources.CashPickup_PayerBranchs, payer.branchCount.ToString());
                                    payer.FxRateLabel = string.Format(AppResources.CashPickup_PayerFxRate, payer.fxRate.ToString());
                                    payer.opacity = payer.isAvailable == 1 ? 1 : 0.5;
                                }
                                // Replaces the whole collection so the bound list refreshes once.
                                Payers = new ObservableCollection<PayerOutput>(output);
                            }
                            else
                            {
                                // Waits for the user to dismiss the alert, then shows the red
                                // not-found state. A null response leaves the screen unchanged.
                                await UserDialogs.Instance.AlertAsync(AppResources.AlertPayersMessage, AppResources.City_Not_Available, "Ok");
                                NotExists = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while loading payers is logged; Payers is then emptied and a
                        // generic alert is shown.
                        Crashes.TrackError(ex);
                        var payers = new ObservableCollection<PayerOutput>();
                        payers.Add(
                        new PayerOutput
                        {
                            isAvailable = 1,
                            payerCode = "MX-0083",
                            payerId = 68202,
                            payerName = "BanCoopel",
                            mustSelectBranch = 1,
                            branchCount = 8,
                            homeDeliveryAvailable = 0,
                            fxRate = 19.75,
                            fxGroupType = true,
                            fxGroupName = "BETTER RATE",
                            logoUrl = "bancoppel.png",
                            IsBetterRate = true,
                            ShadowColor = (Color)Application.Current.Resources["FunGreen3"],
                            BranchCountLabel = string.Format(AppResources.CashPickup_PayerBranchs, "8"),
                            FxRateLabel = string.Format(AppResources.CashPickup_PayerFxRate, "19.75")
                        });
                        Payers = new ObservableCollection<PayerOutput>();
                        await UserDialogs.Instance.AlertAsync("Error", "There's an error sending the request, try again", "Ok");
                    }
                    finally
                    {
                        // This hide and the one in the outer finally both run on the normal path;
                        // the outer one also covers a null parameter.
                        Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.HideLoading());
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.HideLoading());
            }
        }

        #endregion

        #region SelectPayer
        /// <summary>
        /// Saves the chosen Payer into the transaction and moves on, to branch selection or to
        /// beneficiary validation. When Payer is null, it only hides the loading dialog.
        /// </summary>
        public async void SelectPayerCommandExecute()
        {
            if (Payer != null)
            {
                // The payer code and name are sent under the same event name to App Center and to
                // firebaseAnalytics.
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                keyValues.Add("PayerCode", Payer.payerCode.ToString());
                keyValues.Add("PayerName", Payer.payerName);
                Analytics.TrackEvent("Payer_selected_cash_payer_or_bank", keyValues);
                firebaseAnalytics.LogEvent("Payer_selected_cash_payer_or_bank", keyValues);
                // The label depends on the transfer: cash pickup with DeliveryType "W" gives
                // "payer_Cash Payer", cash pickup with "D" gives "payer_Home Payer", and anything
                // else gives "payer_Bank Payer".
                BranchService.TrackEventExtraData(
                    "Payer_selected_cash_payer_or_bank",
                    SqlData.TranTypeId == (int)PaymentWayEnum.CashPickup && SqlData.DeliveryType.Equals("W") ? "payer_Cash Payer" : SqlData.TranTypeId == (int)PaymentWayEnum.CashPickup && SqlData.DeliveryType.Equals("D") ? "payer_Home Payer" : "payer_Bank Payer",
                    Payer.payerName,
                    null,
                    null,
                    null,
                    null,
                    null);

                // The recipient details are read from the JSON stored in the record so their city
                // and state can be updated and written back.
                var recipientInfo = JsonConvert.DeserializeObject<RecipientsDetails>(SqlData.RecipientInfo);
                if (SqlData != null && !string.IsNullOrEmpty(SqlData.PreparationId.ToString()))
                {
                    // While editing from the summary, revalidation is needed unless both the payer
                    // code and the payer id equal the saved ones. For example, the same code with
                    // a different id gives true.
                    if (AppShell.SummaryEdit)
                        AppShell.ValidateByEditigInfo = string.Equals(SqlData.AgPayerCode, Payer.payerCode) ? string.Equals(SqlData.AgPayerId, Payer.payerId.ToString()) : true;

                    SqlData.IsBetterRate = Payer.IsBetterRate;
                    // A blank payer code is stored as null, and a present one is trimmed.
                    SqlData.AgPayerCode = !string.IsNullOrWhiteSpace(Payer.payerCode) ? Payer.payerCode.Trim() : null;
                    SqlData.AgPayerId = Payer.payerId.ToString();
                    SqlData.DefaultBranchId = Payer.defaultBranchId;
                    // Splits the "City, State" text set at selection: the part before the first
                    // comma becomes the city, and the second part, trimmed, becomes the state. For
                    // example, "Springfield, Ohio" gives "Springfield" and "Ohio".
                    recipientInfo.CashHomeCity = CityEntry.Split(',')[0];
                    recipientInfo.CashHomeState = CityEntry.Split(',')[1].TrimStart().Trim();
                    SqlData.RecipientInfo = JsonConvert.SerializeObject(recipientInfo);
                    // On the validate-info path, a cash payer that needs no branch drops any
                    // branch chosen earlier.
                    if (FromValidateInfo && IsCashPickup && Payer.mustSelectBranch == 0)
                    {
                        GlobalValues.BranchName = string.Empty;
                        SqlData.BranchId = string.Empty;
                    }
                    // Saves the payer fields, the recipient JSON and the DestCity and DestState
                    // written by the city selection.
                    await App.TransactionFlowDatabase.Update(SqlData);
                }
                GlobalValues.PayerName = Payer.payerName;

                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // The patch carries the preparation id, the trimmed payer code and the payer's
                // default branch; RecipientId is added only on the cash path without branch
                // choice.
                var wirePayerPatchInput = new PayerPatchInput()
                {
                    PreparationId = SqlData.PreparationId.ToString(),
                    PayerCode = SqlData.AgPayerCode,
                    BranchId = Payer.defaultBranchId
                };
                // Only this path opens branch selection, and only when the patch reports success.
                // Otherwise the loading dialog is hidden and an error is shown.
                if (IsCashPickup && Payer.mustSelectBranch == 1)
                {
                    try
                    {
                        var responsePayerPatch = await WireApiService.PatchPayer(
                            "YOUR_API_KEY",
                            Preferences.Get("BearerToken", string.Empty),
                            wirePayerPatchInput,
                            Preferences.Get("Language", "en-MX") == "en-US" ? (int)CountryLanguage.English : (int)CountryLanguage.Spanish);
                        // On success, the loading dialog stays up and PickupLocationPage receives
                        // the payer, FromValidateInfo and Level.
                        if (responsePayerPatch.Result)
                        {
                            //Si el Payer es Cash && mustSelectBranch = 1 -> PickupLocationPage
                            await Navigation.PushAsync(new PickupLocationPage(Payer, FromValidateInfo, Level));
                        }
                        else
                        {
                            UserDialogs.Instance.HideLoading();
                            await HandleError.GetErrors(Navigation, AppResources.GenericUnhandledError_Label, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                        UserDialogs.Instance.HideLoading();
                    }
                }
                else
                {
                    // A cash payer without branch choice clears the branch, sends the recipient id
                    // with the patch and goes straight to beneficiary validation.
                    if (IsCashPickup && Payer.mustSelectBranch == 0)
                    {
                        GlobalValues.BranchName = string.Empty;
                        SqlData.BranchId = string.Empty;
                        // The recipient id is converted to text and parsed as a long for the patch
                        // input.
                        wirePayerPatchInput.RecipientId = long.Parse(recipientInfo.RecipientId.ToString());
                        try
                        {
                            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                            var responsePayerPatch = await WireApiService.PatchPayer(
                            "YOUR_API_KEY",
                            Preferences.Get("BearerToken", string.Empty),
                            wirePayerPatchInput,
                            Preferences.Get("Language", "en-MX") == "en-US" ? (int)CountryLanguage.English : (int)CountryLanguage.Spanish);
                            // The converted record supplies the recipient id needed by the
                            // validation request below.
                            TransactionFlowConverted convertedData = TransactionFlowConverter.ConvertFrom(SqlData);
                            // Validation runs only when the record, a non-blank payer code, the
                            // converted data, its recipient info and the recipient id are all
                            // present.
                            if (SqlData != null
                            && !string.IsNullOrEmpty(SqlData.PreparationId.ToString())
                            && !string.IsNullOrWhiteSpace(SqlData.AgPayerCode)
                            && convertedData != null
                            && convertedData.RecipientInfo != null
                            && convertedData.RecipientInfo.RecipientId != null)
                            {
                                try
                                {
                                    var validateAdditionalRecipientInfoOutput = await RecipientsApiService.GetValidateAdditionalRecipientInfo(
                                    "YOUR_API_KEY",
                                    Preferences.Get("BearerToken", string.Empty),
                                    SqlData.AgPayerCode.Trim(),
                                    SqlData.TranTypeId,
                                    Convert.ToInt32(convertedData.RecipientInfo.RecipientId),
                                    SqlData.PreparationId.ToString(),
                                    Preferences.Get("Language", "en-MX") == "en-US" ? (int)CountryLanguage.English : (int)CountryLanguage.Spanish);
                                    // The selected payer's id is copied into AccountId before the
                                    // output is passed on.
                                    validateAdditionalRecipientInfoOutput.AccountId = Payer.payerId;

                                    // The route is "ToOrigin" for a positive Level and ".."
                                    // otherwise. For example, Level 2 gives "ToOrigin", while null
                                    // or 0 gives "..".
                                    BeneficiaryValidators.FlowBeneficiaryAdditionalInfo(
                                    SqlData,
                                    Navigation,
                                    Level != null && Level > 0 ? "ToOrigin" : "..",
                                    validateAdditionalRecipientInfoOutput,
                                    FromValidateInfo,
                                    Shortcut: false,
                                    Level);
                                }
                                catch (Exception ex)
                                {
                                    Crashes.TrackError(ex);
                                    UserDialogs.Instance.HideLoading();
                                }
                            }
                            else
                            {
                                // Builds a reason text naming each failed condition, for example
                                // "convertedData.RecipientInfo is null; ", logs it as a tracked
                                // error and then shows the generic error.
                                String msgErrorNavigation = SqlData is null ? "SqlData is null; " : "";
                                msgErrorNavigation += SqlData != null && string.IsNullOrWhiteSpace(SqlData.AgPayerCode) ? "SqlData.AgPayerCode is null or empty; " : "";
                                msgErrorNavigation += convertedData is null ? "convertedData is null; " : "";
                                msgErrorNavigation += convertedData != null && convertedData.RecipientInfo is null ? "convertedData.RecipientInfo is null; " : "";
                                msgErrorNavigation += convertedData != null && convertedData.RecipientInfo != null && convertedData.RecipientInfo.RecipientId is null ? "convertedData.RecipientInfo.RecipientId is null; " : "";
                                Crashes.TrackError(new Exception($"Error CashPickupHomeDeliveryViewModel -> SelectPayerCommandExecute -> Cash pickup. Reason {msgErrorNavigation}"));
                                UserDialogs.Instance.HideLoading();
                                await HandleError.GetErrors(Navigation, AppResources.GenericUnhandledError_Label, false);
                            }
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                            UserDialogs.Instance.HideLoading();
                        }
                    }
                    else if (!IsCashPickup || (IsCashPickup && Payer.mustSelectBranch == 0))
                    {
                        try
                        {
                            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                            var responsePayerPatch = await WireApiService.PatchPayer(
                            "YOUR_API_KEY",
                            Preferences.Get("BearerToken", string.Empty),
                            wirePayerPatchInput,
                            Preferences.Get("Language", "en-MX") == "en-US" ? (int)CountryLanguage.English : (int)CountryLanguage.Spanish);
                            // When the patch fails, the loading dialog is hidden and an error is
                            // shown.
                            if (responsePayerPatch.Result)
                            {
                                // Validation uses the same preconditions and route choice as the
                                // cash path above, but without setting AccountId.
                                try
                                {
                                    var wireValidateInput = new WireValidateInput();
                                    wireValidateInput.PreparationId = SqlData.PreparationId.ToString();

                                    TransactionFlowConverted convertedData = TransactionFlowConverter.ConvertFrom(SqlData);
                                    if (SqlData != null
                                    && !string.IsNullOrEmpty(SqlData.PreparationId.ToString())
                                    && !string.IsNullOrWhiteSpace(SqlData.AgPayerCode)
                                    && convertedData != null
                                    && convertedData.RecipientInfo != null
                                    && convertedData.RecipientInfo.RecipientId != null)
                                    {
                                        var validateAdditionalRecipientInfoOutput = await RecipientsApiService.GetValidateAdditionalRecipientInfo(
                                        "YOUR_API_KEY",
                                        Preferences.Get("BearerToken", string.Empty),
                                        SqlData.AgPayerCode.Trim(),
                                        SqlData.TranTypeId,
                                        Convert.ToInt32(convertedData.RecipientInfo.RecipientId),
                                        SqlData.PreparationId.ToString(),
                                        Preferences.Get("Language", "en-MX") == "en-US" ? (int)CountryLanguage.English : (int)CountryLanguage.Spanish);

                                        BeneficiaryValidators.FlowBeneficiaryAdditionalInfo(
                                        SqlData,
                                        Navigation,
                                        Level != null && Level > 0 ? "ToOrigin" : "..",
                                        validateAdditionalRecipientInfoOutput,
                                        FromValidateInfo,
                                        Shortcut: false,
                                        Level);
                                    }
                                    else
                                    {
                                        // Names each missing piece in the logged error before the
                                        // generic error is shown, as in the cash path.
                                        String msgErrorNavigation = SqlData is null ? "SqlData is null; " : "";
                                        msgErrorNavigation += SqlData != null && string.IsNullOrWhiteSpace(SqlData.AgPayerCode) ? "SqlData.AgPayerCode is null or empty; " : "";
                                        msgErrorNavigation += convertedData is null ? "convertedData is null; " : "";
                                        msgErrorNavigation += convertedData != null && convertedData.RecipientInfo is null ? "convertedData.RecipientInfo is null; " : "";
                                        msgErrorNavigation += convertedData != null && convertedData.RecipientInfo != null && convertedData.RecipientInfo.RecipientId is null ? "convertedData.RecipientInfo.RecipientId is null; " : "";
                                        Crashes.TrackError(new Exception($"Error CashPickupHomeDeliveryViewModel -> SelectPayerCommandExecute. Reason {msgErrorNavigation}"));
                                        UserDialogs.Instance.HideLoading();
                                        await HandleError.GetErrors(Navigation, AppResources.GenericUnhandledError_Label, false);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Crashes.TrackError(ex);
                                    UserDialogs.Instance.HideLoading();
                                }
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                                await HandleError.GetErrors(Navigation, AppResources.GenericUnhandledError_Label, false);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The loading dialog is hidden here, as in the other catch blocks.
                            Crashes.TrackError(ex);
                            UserDialogs.Instance.HideLoading();
                            await UserDialogs.Instance.AlertAsync("Error", "There's an error sending the request, try again", "Ok");
                        }
                    }
                }
            }
            else
            {
                // No payer is chosen, so only the loading dialog is hidden.
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion

        #region Log
        /// <summary>
        /// Prefix for the lifecycle and command Analytics event names, such as TAG +
        /// "-OnAppearing". The payer-selected event uses its own fixed name.
        /// </summary>
        public static string TAG = "CashPickupViewModel";
        #endregion
    }
}
