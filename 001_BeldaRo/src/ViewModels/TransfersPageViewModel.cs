/*
 * Backs the transfers list page. It fetches a sender's transfers from the REST API, turns each
 * record into a display row, and narrows the list by dates, recipient name or tracking code chosen
 * in a search popup. Loads go through LoadItemsCommandExecute, which checks the login state and
 * the stored bearer token, builds the date range from ParametersSearch and fills Transfers. Only
 * the unfiltered 90-day load also refreshes the TransfersBK copy. Tracking-code searches filter
 * that copy locally without calling the API, so they depend on an earlier unfiltered load.
 */
using Acr.UserDialogs;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using BeldaRo.Abstractions;
using BeldaRo.Data;
using BeldaRo.Data.Senders.TransactionsOutput;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Services;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;

namespace BeldaRo.ViewModels
{
    public class TransfersPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Prefix for every analytics event name in this class, so the constructor is tracked as
        /// "TransfersPageViewModel-Constructor".
        /// </summary>
        public static string TAG = nameof(TransfersPageViewModel);

        #region Properties
        /// <summary>
        /// Active search criteria that LoadItemsCommandExecute reads to pick the date range and the
        /// name filter. ApplyFilters sets it, and it is cleared on refresh and when the page
        /// disappears.
        /// </summary>
        private SearchTransferViewModel parametersSearch;
        /// <summary>
        /// Re-entrancy flag. While it is true, LoadItemsCommandExecute skips the API call and
        /// clears the list instead.
        /// </summary>
        private bool TransfersInProcess;
        private ObservableCollection<TransferViewModel> transfers;
        private ObservableCollection<TransferViewModel> transfersBK;
        /// <summary>
        /// Last result returned by the search popup; its setter starts filtering, while
        /// parametersSearch holds the criteria the load actually uses.
        /// </summary>
        private SearchTransferViewModel searchParameters;
        private bool withFilters;
        /// <summary>
        /// Backing field of WithoutTransfers; true means there are no rows to show.
        /// </summary>
        private bool withTransfers;
        private bool showLabel;
        private bool isRefreshing;

        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command SearchCommand { get; set; }
        public Command NextCommand { get; set; }
        public Command LoadItemsCommand { get; }
        public Command LoadNewItemsCommand { get; }
        public Command TransferDetailsCommand { get; set; }

        /// <summary>
        /// ShowLabel becomes the inverse of whether a search is active, but the Transfers setter
        /// also writes ShowLabel, so whichever setter runs last decides the value.
        /// </summary>
        public SearchTransferViewModel ParametersSearch
        {
            get => parametersSearch;
            set
            {
                SetProperty(ref parametersSearch, value);

                if (value == null)
                    ShowLabel = true;
                else
                    ShowLabel = false;
            }
        }

        public ObservableCollection<TransferViewModel> Transfers
        {
            get => transfers;
            set
            {
                SetProperty(ref transfers, value);

                // ShowLabel is true only for a non-empty list with no active search, so null,
                // empty or filtered results hide it. ApplyFilters and the loads set
                // ParametersSearch before Transfers, so this check sees the current search.
                if (value != null && value.Count > 0 && ParametersSearch == null)
                    ShowLabel = true;
                else
                    ShowLabel = false;
            }
        }

        /// <summary>
        /// Unfiltered copy from the last default 90-day load. It is the source for the
        /// tracking-code filter and for restoring the list when the search is cleared, and it is
        /// set to null whenever a load finds nothing or fails.
        /// </summary>
        public ObservableCollection<TransferViewModel> TransfersBK
        {
            get => transfersBK;
            set => SetProperty(ref transfersBK, value);
        }

        public SearchTransferViewModel SearchParameters
        {
            get => searchParameters;
            set
            {
                SetProperty(ref searchParameters, value);
                // A non-null value starts ApplyFilters without awaiting it, because ApplyFilters
                // is async void, so the setter returns before filtering finishes. A null value
                // restores the backup only if it has rows; otherwise Transfers is left as it is.
                if (value != null)
                    ApplyFilters(value);
                else
                    if (TransfersBK != null && TransfersBK.Count > 0)
                    {
                        // A new collection is built so that later filtering of Transfers doesn't
                        // change the backup.
                        Transfers = new ObservableCollection<TransferViewModel>(TransfersBK);
                        WithoutTransfers = false;
                    }
            }
        }

        public bool WithFilters
        {
            get => withFilters;
            set => SetProperty(ref withFilters, value);
        }

        /// <summary>
        /// Empty-state flag. It is set to true when a load returns no records or fails, when the
        /// name filter finds no match, or when the tracking filter matches nothing.
        /// </summary>
        public bool WithoutTransfers
        {
            get => withTransfers;
            set => SetProperty(ref withTransfers, value);
        }

        public bool ShowLabel
        {
            get => showLabel;
            set => SetProperty(ref showLabel, value);
        }

        public bool IsRefreshing
        {
            get => isRefreshing;
            set => SetProperty(ref isRefreshing, value);
        }
        #endregion

        #region Methods
        public TransfersPageViewModel()
        {
            Analytics.TrackEvent(TAG + "-Constructor");

            HelpCommand = new Command(() => HelpCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            SearchCommand = new Command(() => SearchCommandExecute());
            LoadItemsCommand = new Command(async () => await LoadItemsCommandExecute());
            // Differs from LoadItemsCommand only by passing true, which clears the active search
            // so the default 90-day range is fetched.
            LoadNewItemsCommand = new Command(async () => await LoadItemsCommandExecute(true));
            TransferDetailsCommand = new Command<TransferViewModel>((parameter) => TransferDetailsCommandExecute(parameter));
        }

        internal async void OnAppearing()
        {
        }

        /// <summary>
        /// Resets page state when the page is hidden: the empty flag is turned off, the load guard
        /// is released and the search is cleared, which sets ShowLabel true. Transfers and the
        /// backup copy are kept.
        /// </summary>
        internal void OnDisappearing()
        {
            WithoutTransfers = false;
            TransfersInProcess = false;
            ParametersSearch = null;
        }

        public async void SearchCommandExecute()
        {
            try
            {
                // Awaits the popup's dismissal result. The cast below throws InvalidCastException
                // if the popup returns another type, and that exception is only tracked. A null
                // result casts fine and clears the search through the SearchParameters setter.
                object parameters = await Navigation.ShowPopupAsync(new SearchTransferPopUp()) as object;

                SearchParameters = (SearchTransferViewModel)parameters;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void HelpCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-HelpCommandExecute");

            try
            {
                // The help popup is shown without waiting for its result.
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Only records an analytics event.
        /// </summary>
        public async void NextCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-NextCommandExecute");
        }

        public async void BackCommandExecute()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                Analytics.TrackEvent(TAG + "-BackCommandExecute");
                // ".." navigates one level up the Shell route stack; any failure is only reported
                // to Crashes.
                await Shell.Current.GoToAsync("..");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Has three outcomes. Null parameters reload with no search. The tracking toggle filters
        /// TransfersBK locally by PinNumber. Any other parameters reload from the API using the
        /// dates and name in ParametersSearch. Callers can't await this method, and its errors are
        /// only tracked.
        /// </summary>
        public async void ApplyFilters(SearchTransferViewModel parameters = null)
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            try
            {
                // Stored first so the load below reads the new criteria, and so the later
                // Transfers assignment sees the search as active.
                ParametersSearch = parameters;
                if (parameters == null)
                {
                    await LoadItemsCommandExecute();
                }
                else
                {
                    if (parameters != null && parameters.IsByTrackingToogled)
                    {
                        // Case-insensitive substring match, so the code "ab1" matches the pin
                        // "XAB12". If TransfersBK is null, for example before any unfiltered load
                        // or after a failed one, Where throws. A null PinNumber or Code throws as
                        // well, and such errors are only tracked.
                        Transfers = new ObservableCollection<TransferViewModel>(TransfersBK.Where(w => w.PinNumber.ToLower().Contains(parameters.Code.ToLower())));
                        WithoutTransfers = Transfers.Count <= 0;
                    }
                    else
                    {
                        if (parameters != null && !parameters.IsByTrackingToogled)
                        {
                            // Non-tracking searches go back to the API, with the dates and name
                            // read from ParametersSearch inside the load.
                            await LoadItemsCommandExecute();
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
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Fetches transfers and rebuilds Transfers. The fetch runs only when no other load is in
        /// progress, the user is logged in and a bearer token is stored. The date branch is chosen
        /// by which of the FromDate and ToDate values are set. With no search, or a search without
        /// dates, the last 90 days are fetched, and that result also replaces TransfersBK.
        /// </summary>
        public async Task LoadItemsCommandExecute(bool isRefreshing = false)
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            Analytics.TrackEvent(TAG + "-LoadItemsCommandExecute");
            try
            {
                // Marks the default-range load; only such results replace the backup copy.
                bool isFull = false;

                if (!TransfersInProcess)
                {
                    // A missing or empty stored token skips the API call and falls through to
                    // clearing the lists.
                    if (AppShell.IsLogged && !string.IsNullOrEmpty(Preferences.Get("BearerToken", "")))
                    {
                        // Set before the first await so that an overlapping call, such as
                        // LoadItemsCommand while a refresh runs, takes the clearing path instead
                        // of sending a second request.
                        TransfersInProcess = true;
                        TransactionsOutput results = null;
                        try
                        {
                            if (isRefreshing)
                            {
                                // A refresh drops the active search so the default branch is
                                // taken; this also sets ShowLabel true.
                                ParametersSearch = null;
                            }
                            string _fromDate = null;
                            string _toDate = null;

                            // When both dates are set, each is sent as a date-only "yyyy-MM-dd"
                            // string formatted with the invariant culture.
                            if (ParametersSearch != null && ParametersSearch.FromDate.HasValue && ParametersSearch.ToDate.HasValue)
                            {
                                if (ParametersSearch.FromDate.HasValue)
                                {
                                    _fromDate = ParametersSearch.FromDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
                                }
                                if (ParametersSearch.ToDate.HasValue)
                                {
                                    _toDate = ParametersSearch.ToDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
                                }
                                // The language argument is English only when the stored "Language"
                                // is exactly "en-US". Any other value, including the default
                                // "en-MX", sends Spanish. All four calls use the same rule.
                                results = await RestApiClient.SendersApiService.GetTransfers("YOUR_PARTNER_ID", Preferences.Get("BearerToken", ""), _fromDate, _toDate, null, 100, null,
                                                                                             "WireDateTime", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                            }
                            else
                            if (ParametersSearch != null && ParametersSearch.FromDate.HasValue && !ParametersSearch.ToDate.HasValue)
                            {
                                if (ParametersSearch.FromDate.HasValue)
                                {
                                    // With only a start date, the value is sent as a full
                                    // timestamp with milliseconds and UTC offset, not the
                                    // date-only form used when both dates are set.
                                    _fromDate = ParametersSearch.FromDate.Value.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzz", DateTimeFormatInfo.InvariantInfo);
                                }

                                results = await RestApiClient.SendersApiService.GetTransfers("YOUR_PARTNER_ID", Preferences.Get("BearerToken", ""), _fromDate, null, null, 100, null,
                                                                                             "WireDateTime", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                            }
                            else
                            if (ParametersSearch != null && !ParametersSearch.FromDate.HasValue && ParametersSearch.ToDate.HasValue)
                            {
                                if (ParametersSearch.ToDate.HasValue)
                                {
                                    // With only an end date, the same full timestamp format is
                                    // used for the end of the range.
                                    _toDate = ParametersSearch.ToDate.Value.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzz", DateTimeFormatInfo.InvariantInfo);
                                }
                                results = await RestApiClient.SendersApiService.GetTransfers("YOUR_PARTNER_ID", Preferences.Get("BearerToken", ""), null, _toDate, null, 100, null,
                                                                                             "WireDateTime", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                            }
                            else
                            {
                                // This branch also covers a search with a Name but no dates: it
                                // fetches 90 days, refreshes TransfersBK, and the name filter
                                // below still narrows Transfers. These dates are formatted with
                                // the current culture, not the invariant one the other branches
                                // pass, and the numeric argument is 100000 instead of 100.
                                isFull = true;
                                results = await RestApiClient.SendersApiService.GetTransfers("YOUR_PARTNER_ID", Preferences.Get("BearerToken", ""), (DateTime.Now.AddDays(-90)).ToString("yyyy-MM-dd"),
                                                                                         (DateTime.Now).ToString("yyyy-MM-dd"), null, 100000, null, "WireDateTime", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                            }

                            // Rows are collected separately so Transfers is assigned once with the
                            // finished list.
                            var tempTransfers = new ObservableCollection<TransferViewModel>();
                            TransfersInProcess = false;
                            if (results != null)
                                if (results.Records != null && results.Records.Count > 0)
                                {
                                    // Cleared before the name filter, which may set it back to
                                    // true.
                                    WithoutTransfers = false;
                                    foreach (var rate in results.Records)
                                    {
                                        // Amounts are converted with ToString under the current
                                        // culture. DateToShow is the month abbreviation and
                                        // two-digit day, upper-cased. Status icon and color come
                                        // from the first AppShell.StatusStyles.Estatus entry whose
                                        // WebAgentStatus equals the record's. With no match they
                                        // fall back to "ic_faq" and a fixed hex color.
                                        tempTransfers.Add(new TransferViewModel
                                        {
                                            StatusId = rate.webAgentStatus,
                                            PinNumber = rate.pinNumber,
                                            RecipientName = rate.recipientName,
                                            OriginCurrencyCode = rate.oriCurrency,
                                            OriginAmount = rate.oriAmount.ToString(),
                                            DestinationAmount = rate.destAmount.ToString(),
                                            DestinationCurrencyCode = rate.destCurrency,
                                            Date = rate.wireDate,
                                            DateToShow = rate.wireDate.ToString("MMM dd").ToUpper(),
                                            ImageShowDest = "ic_help",
                                            ImageShowOri = "ic_history_inactive",
                                            StatusName = rate.webAgentWireStatusName,
                                            ImageStatus = AppShell.StatusStyles.Estatus.FirstOrDefault(f => rate.webAgentStatus == f.WebAgentStatus) == null ? "ic_faq" : AppShell.StatusStyles.Estatus.FirstOrDefault(f => rate.webAgentStatus == f.WebAgentStatus).Icon,
                                            ColorStatus = AppShell.StatusStyles.Estatus.FirstOrDefault(f => rate.webAgentStatus == f.WebAgentStatus) == null ? Color.FromHex("#B00020") : Color.FromHex(AppShell.StatusStyles.Estatus.FirstOrDefault(f => rate.webAgentStatus == f.WebAgentStatus).Color)
                                        });
                                    }

                                    // The name filter runs on the client after the fetch, because
                                    // no name is passed to GetTransfers. A null RecipientName
                                    // throws here, and that exception ends in the outer catch with
                                    // Transfers unchanged.
                                    if (ParametersSearch != null && !string.IsNullOrEmpty(ParametersSearch.Name))
                                    {
                                        if (tempTransfers.Any(a => a.RecipientName.ToLower().Contains(ParametersSearch.Name.ToLower())))
                                            Transfers = new ObservableCollection<TransferViewModel>(tempTransfers.Where(w => w.RecipientName.ToLower().Contains(ParametersSearch.Name.ToLower())));
                                        else
                                        {
                                            // With no match, Transfers becomes an empty
                                            // collection, not null, and WithoutTransfers is set to
                                            // true.
                                            WithoutTransfers = true;
                                            Transfers = new ObservableCollection<TransferViewModel>();
                                        }
                                    }
                                    else
                                        Transfers = new ObservableCollection<TransferViewModel>(tempTransfers);

                                    // Date-filtered results never replace the backup, so clearing
                                    // the search restores the last 90-day list.
                                    if (isFull)
                                        TransfersBK = new ObservableCollection<TransferViewModel>(tempTransfers);
                                }
                                else
                                {
                                    // An empty response clears both lists; the return still passes
                                    // through the finally block below.
                                    WithoutTransfers = true;
                                    Transfers = null;
                                    TransfersBK = null;
                                    return;
                                }
                            else
                            {
                                WithoutTransfers = true;
                                Transfers = null;
                                TransfersBK = null;
                            }
                            // Every path that reaches the API returns here or in the catch, so the
                            // clearing code after this block runs only when the load was skipped.
                            return;
                        }
                        catch (Refit.ApiException ex)
                        {
                            // Refit raises ApiException for failed HTTP responses, and these are
                            // treated like an empty result. Other exception types reach the outer
                            // catch without clearing the lists.
                            Crashes.TrackError(ex);
                            WithoutTransfers = true;
                            Transfers = null;
                            TransfersBK = null;
                            TransfersInProcess = false;
                            return;
                        }
                        finally
                        {
                            // Runs on every exit from the inner try, including returns and other
                            // exceptions, so the guard is always released and the busy and refresh
                            // flags are reset.
                            UserDialogs.Instance.HideLoading();
                            IsBusy = false;
                            IsRefreshing = false;
                            TransfersInProcess = false;
                        }
                    }
                }
                // Reached only when the load was skipped: another load is running, the user isn't
                // logged in, or there is no token. Both lists are cleared. WithoutTransfers is set
                // only when no load is running, so an overlapping call clears the list without
                // showing the empty state.
                Transfers = null;
                TransfersBK = null;
                UserDialogs.Instance.HideLoading();
                IsRefreshing = false;
                IsBusy = false;
                if (!TransfersInProcess)
                    WithoutTransfers = true;

            }
            catch (Exception ex)
            {
                // Exceptions other than ApiException are only tracked, and the lists keep their
                // last assigned values.
                Crashes.TrackError(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Opens the details page for a tapped row; a null parameter is ignored.
        /// </summary>
        public async void TransferDetailsCommandExecute(TransferViewModel parameter)
        {
            Analytics.TrackEvent(TAG + "-TransferDetailsCommandExecute");
            try
            {
                if (parameter != null)
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                    // The row is marked as opened from this page before it is handed to the
                    // TransferDetails constructor.
                    parameter.FromHomePage = false;
                    await Navigation.PushAsync(new TransferDetails(parameter));
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion
    }

    /// <summary>
    /// Display row for one transfer, built in LoadItemsCommandExecute and passed to the details
    /// page. Amounts are kept as preformatted strings, Date keeps the raw wire date, and DateToShow
    /// holds its label.
    /// </summary>
    public class TransferViewModel : BaseViewModel
    {
        /// <summary>
        /// Key for the status icon and color lookup in AppShell.StatusStyles.
        /// </summary>
        public int? StatusId { get; set; }
        /// <summary>
        /// Matched by the tracking-code filter in ApplyFilters.
        /// </summary>
        public string PinNumber { get; set; }
        /// <summary>
        /// Matched by the name filter; it must be non-null when a name search is active.
        /// </summary>
        public string RecipientName { get; set; }
        public string OriginCurrencyCode { get; set; }
        public string OriginAmount { get; set; }
        public string DestinationCurrencyCode { get; set; }
        public string DestinationAmount { get; set; }
        public string ImageShowOri { get; set; }
        public string ImageShowDest { get; set; }
        public string ImageStatus { get; set; }
        public Color ColorStatus { get; set; }
        public DateTimeOffset Date { get; set; }
        public string DateToShow { get; set; }
        public string StatusName { get; set; }
        /// <summary>
        /// Set to false before TransferDetails is opened from this page.
        /// </summary>
        public bool FromHomePage { get; set; }
        public ICommand SelectedCommand { get; set; }
    }
}
