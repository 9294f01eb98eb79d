/*
 * Lets the user pick a pickup branch for a money transfer. SearchBranches loads the current
 * TransactionFlow record from the local database, using the PreparationId kept in Preferences,
 * then asks the payers API for branches to fill Branches; LoadMore enlarges the request and
 * searches again. Picking a branch writes its id to that record, saves it locally and patches it
 * on the server, and Next validates extra recipient info before handing navigation to
 * BeneficiaryValidators. SqlData is the shared state: selection and Next use whatever
 * SearchBranches loaded. Commands show the loading dialog, and the search's finally block or the
 * error paths hide it.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using Acr.UserDialogs;
using BeldaRo.Data;
using BeldaRo.Data.Payer;
using BeldaRo.Data.Payer.PayerOutput;
using BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput;
using BeldaRo.Data.SQLite;
using BeldaRo.Data.Wire.BranchInput;
using BeldaRo.Data.Wire.WireValidateInput;
using BeldaRo.Helpers.SQLite;
using BeldaRo.Localization;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    public class PickupLocationViewModel : BaseViewModel
    {
        public static string TAG = nameof(PickupLocationViewModel);

        /// <summary>
        /// Each load-more adds this to PageSize (4, 8, 12, …), and the search always asks for page
        /// 1 with that size. So the list is fetched again, larger, rather than having a second page
        /// appended.
        /// </summary>
        private const int InitialPageSize = 4;
        private int PageSize = InitialPageSize;

        public PickupLocationViewModel()
        {
            Analytics.TrackEvent(TAG + "-Constructor");

            HelpCommand = new Command(() => HelpCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            CloseCommand = new Command(CloseCommandExecute);
            NextCommand = new Command(() => NextCommandExecute());
            LoadMoreCommand = new Command(() => LoadMoreCommandExecute());
            SelectBranchCommand = new Command<BranchDetailOutput>(
                (parameter) => SelectBranchCommandExecute(parameter)
            );
        }

        /// <summary>
        /// Only records an analytics event; any failure is sent to crash reporting.
        /// </summary>
        public async void OnAppearing()
        {
            try
            {
                Analytics.TrackEvent(TAG + "-OnAppearing");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// When the page was not opened from validate info, this resets the send-money flow and
        /// pushes a fresh SendMoneyPage. Otherwise it goes back one level.
        /// </summary>
        private async void CloseCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            if (!FromValidateInfo)
            {
                await AppShell.resetFlowToSendMoney();
                await Shell.Current.Navigation.PushAsync(new SendMoneyPage());
            }
            else
            {
                await Shell.Current.GoToAsync("..");
            }
        }

        public void OnDisappearing()
        {
            Analytics.TrackEvent(TAG + "-OnDisappearing");
        }

        #region Properties
        /// <summary>
        /// Read by NextCommandExecute: a value above zero picks the "ToOrigin" route, and zero or
        /// null (null &gt; 0 is false) picks "../..".
        /// </summary>
        private int? level;

        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command NextCommand { get; set; }
        public Command SelectBranchCommand { get; set; }
        public Command LoadMoreCommand { get; set; }

        public int? Level
        {
            get { return level; }
            set { SetProperty(ref level, value); }
        }

        /// <summary>
        /// Chooses how CloseCommandExecute leaves the page and is passed on to
        /// BeneficiaryValidators.
        /// </summary>
        public bool FromValidateInfo
        {
            get { return fromValidateInfo; }
            set { SetProperty(ref fromValidateInfo, value); }
        }

        /// <summary>
        /// Guards SearchBranches against starting a second API call while one is running; the
        /// search's finally block clears it.
        /// </summary>
        public bool SearchBranchInProcess
        {
            get { return searchBranchInProcess; }
            set { SetProperty(ref searchBranchInProcess, value); }
        }

        public bool IsEnabledNxtBtn
        {
            get { return isEnabledNxtBtn; }
            set { SetProperty(ref isEnabledNxtBtn, value); }
        }

        public TransactionFlow SqlData
        {
            get { return sqlData; }
            set { SetProperty(ref sqlData, value); }
        }

        public bool ShowLoadMore
        {
            get { return showLoadMore; }
            set { SetProperty(ref showLoadMore, value); }
        }

        public Color BorderColorCity { get => borderColorCity; set => SetProperty(ref borderColorCity, value); }

        public ObservableCollection<BranchDetailOutput> Branches
        {
            get => this.branches;
            set => this.SetProperty(ref this.branches, value);
        }

        /// <summary>
        /// Next is enabled exactly when a branch is set and disabled when it is cleared to null.
        /// </summary>
        public BranchDetailOutput SelectedBranch
        {
            get => this.selectedBranch;
            set
            {
                this.SetProperty(ref this.selectedBranch, value);

                if (value != null)
                {
                    IsEnabledNxtBtn = true;
                }
                else
                {
                    IsEnabledNxtBtn = false;
                }
            }
        }
        public PayerOutput Payer
        {
            get => this.payer;
            set => this.SetProperty(ref this.payer, value);
        }
        public ObservableCollection<PayerOutput> Payers
        {
            get => this.payers;
            set => this.SetProperty(ref this.payers, value);
        }

        #endregion

        #region Private
        /// <summary>
        /// Starts as an empty record until SearchBranches replaces it with the one loaded from the
        /// database, which may be null if no row matches.
        /// </summary>
        TransactionFlow sqlData = new TransactionFlow();
        private bool fromValidateInfo = false;
        private bool searchBranchInProcess = false;
        private bool isEnabledNxtBtn = false;
        private bool showLoadMore = false;
        /// <summary>
        /// Without a running Application there are no resources to read, so the color falls back to
        /// a fixed hex value.
        /// </summary>
        Color borderColorCity = Application.Current != null ? (Color)Application.Current.Resources["CharcoalGray80"] : Color.FromHex("#000000");

        private ObservableCollection<BranchDetailOutput> branches;
        private BranchDetailOutput selectedBranch;
        private PayerOutput payer;
        private ObservableCollection<PayerOutput> payers;
        #endregion

        #region Methods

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

        public async void BackCommandExecute()
        {
            try
            {
                Analytics.TrackEvent(TAG + "-BackCommandExecute");
                // The loading dialog goes up before navigation, so the user sees it while the pop
                // runs.
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                await Shell.Current.GoToAsync("..");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// The hardware back key goes the Back button's way and returns true, so the page is not
        /// popped a second time.
        /// </summary>
        public bool OnBackPressed()
        {
            BackCommandExecute();
            return true;
        }

        public async void NextCommandExecute()
        {
            try
            {
                Analytics.TrackEvent(TAG + "-NextCommandExecute");
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                try
                {
                    var validateInput = new WireValidateInput();

                    validateInput.PreparationId = SqlData.PreparationId.ToString();

                    // The converted form is needed only for its RecipientInfo.RecipientId, which
                    // the validation call requires as an int.
                    TransactionFlowConverted convertedData = TransactionFlowConverter.ConvertFrom(SqlData);

                    // Every listed value must be present before the validation call. If any is
                    // missing, the else branch reports which ones and shows a generic error
                    // instead.
                    if (SqlData != null && SqlData.PreparationId != null && !string.IsNullOrWhiteSpace(SqlData.AgPayerCode) && convertedData != null && convertedData.RecipientInfo != null && convertedData.RecipientInfo.RecipientId != null)
                    {

                        // Sends the trimmed payer code, the transfer type, the recipient id
                        // converted to int and the preparation id along with the bearer token from
                        // Preferences.
                        ValidateAdditionalRecipientInfoOutput response = 
                            await RestApiClient.RecipientsApiService.GetValidateAdditionalRecipientInfo("YOUR_API_KEY", Preferences.Get("BearerToken", ""), SqlData.AgPayerCode.Trim(), SqlData.TranTypeId, Convert.ToInt32(convertedData.RecipientInfo.RecipientId), SqlData.PreparationId.ToString(), 1);
                        
                        // BeneficiaryValidators decides where to go from the response. Level
                        // selects the back route it uses.
                        BeneficiaryValidators.FlowBeneficiaryAdditionalInfo(SqlData, Navigation, Level > 0 ? "ToOrigin" : "../..", response, FromValidateInfo, Level: Level);
                    }
                    else
                    {
                        // Each fragment stays empty unless its own check fails, so the message
                        // lists only the failing fields. For example, a blank payer code with no
                        // RecipientInfo gives "SqlData.AgPayerCode is null or empty;
                        // convertedData.RecipientInfo is null; ".
                        string SqlDataIsNull = SqlData == null ? "SqlData is null; " : "";
                        string SqlDataPreparationIdIsNull = SqlData != null && SqlData.PreparationId == null ? "SqlData.PreparationId is null; " : "";
                        string SqlDataAgPayerCodeIsNullOrEmpty = SqlData != null && string.IsNullOrWhiteSpace(SqlData.AgPayerCode) ? "SqlData.AgPayerCode is null or empty; " : "";
                        string convertedDataIsNull = convertedData == null ? "convertedData is null; " : "";
                        string convertedDataRecipientInfoIsNull = convertedData != null && convertedData.RecipientInfo == null ? "convertedData.RecipientInfo is null; " : "";
                        string convertedDataRecipientInfoRecipientIdIsNull = convertedData != null && convertedData.RecipientInfo != null && convertedData.RecipientInfo.RecipientId == null ? "convertedData.RecipientInfo.RecipientId is null; " : "";

                        Crashes.TrackError(new Exception($"Error PickupLocationViewModel -> NextCommandExecute. Reason {SqlDataIsNull}{SqlDataPreparationIdIsNull}{SqlDataAgPayerCodeIsNullOrEmpty}{convertedDataIsNull}{convertedDataRecipientInfoIsNull}{convertedDataRecipientInfoRecipientIdIsNull}"));
                        UserDialogs.Instance.HideLoading();
                        await HandleError.GetErrors(Navigation, AppResources.GenericUnhandledError_Label);
                    }
                    UserDialogs.Instance.HideLoading();
                }
                catch (Refit.ApiException ex)
                {
                    // API errors pass the server's response content to HandleError. Any other
                    // exception is shown as an alert with its message.
                    Crashes.TrackError(ex);
                    UserDialogs.Instance.HideLoading();
                    await HandleError.GetErrors(Navigation, ex.Content);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(
                        ex.Message, "Error",
                        AppResources.OutsideUsOk);
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner handlers, such as in analytics, the loading
                // dialog or the error handlers themselves.
                Crashes.TrackError(ex);
            }
        }

        public async void SearchBranches()
        {
            Analytics.TrackEvent(TAG + "-SearchBranches");
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            try
            {
                // An empty or malformed stored PreparationId makes Guid.Parse throw a
                // FormatException. That is caught by the general catch below, which shows the
                // error alert.
                var prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
                var currentValues = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
                SqlData = currentValues;

                // Searching needs a loaded record with a preparation id; otherwise nothing is
                // requested and only the finally block runs.
                if (SqlData != null && SqlData.PreparationId != null && !string.IsNullOrEmpty(SqlData.PreparationId.ToString()))
                {
                    var __cancellationToken__ = new CancellationTokenSource();
                    // The request is cancelled after 300000 ms, that is five minutes.
                    __cancellationToken__.CancelAfter(300000);
                    var _cancellationToken_ = __cancellationToken__.Token;

                    if (!SearchBranchInProcess)
                    {
                        SearchBranchInProcess = true;

                        // Requests page 1 at the current PageSize using the record's destination,
                        // amounts, currencies and payer code. The language argument is English
                        // only for "en-US"; any other setting, including the default "en-MX",
                        // sends Spanish.
                        var getPayers = await RestApiClient.PayersApiService.GetPayerBranches("YOUR_API_KEY", Preferences.Get("BearerToken", ""), _cancellationToken_, SqlData.PreparationId.ToString(), SqlData.DestCountryAbbr.Trim(), SqlData.TranTypeId, SqlData.DeliveryType, SqlData.OriAmount, SqlData.OriCurrency,
                            SqlData.DestAmount, SqlData.DestCurrency, SqlData.DestState, SqlData.DestCity, SqlData.AgPayerCode, PageSize, 1, "BranchId", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                        if (getPayers != null)
                        {
                            // The API's hasNextPage flag decides whether the load-more control is
                            // shown.
                            ShowLoadMore = getPayers.hasNextPage;

                            if (getPayers.records != null && getPayers.records.Count > 0)
                            {
                                // Fills each record's localized opening-hours labels. The loop
                                // below then sets the day labels and builds the new list.
                                foreach (var item in getPayers.records)
                                {
                                    item.monFriHoursLabel = AppResources.PickupLocations_MonFri;
                                    item.satHoursLabel = AppResources.PickupLocations_Saturday;
                                    item.sunHoursLabel = AppResources.PickupLocations_Sunday;
                                }

                                ObservableCollection <BranchDetailOutput> BranchesTmp = new ObservableCollection<BranchDetailOutput>();

                                getPayers.records.ForEach(c => {
                                    c.monFriLabel = AppResources.PickupLocations_MonFri;
                                    c.satLabel =  AppResources.PickupLocations_Saturday;
                                    c.sunLabel = AppResources.PickupLocations_Sunday;

                                    // A branch is marked selected when its id, as a string, equals
                                    // the BranchId already saved in the record. This way a
                                    // returning user sees the choice made earlier.
                                    if (!string.IsNullOrEmpty(SqlData.BranchId))
                                        if (c.branchId.ToString().Equals(SqlData.BranchId))
                                            c.isSelected = true;
                                    BranchesTmp.Add(c);
                                });

                                // The whole collection is replaced rather than changed item by
                                // item. A null response or an empty page sets Branches to null.
                                Branches = new ObservableCollection<BranchDetailOutput>(BranchesTmp);
                            }
                            else
                                Branches = null;
                        }
                        else
                            Branches = null;
                    }
                }
            }
            catch (Refit.ApiException ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, ex.Content);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await UserDialogs.Instance.AlertAsync("Error", "There's an error sending the request, try again", "Ok");
            }
            finally
            {
                // Runs on every path, so the guard is cleared and the loading dialog is hidden
                // whether the search succeeded, failed or was skipped.
                SearchBranchInProcess = false;
                UserDialogs.Instance.HideLoading();
            }
        }

        public void LoadMoreCommandExecute()
        {
            try
            {
                Analytics.TrackEvent(TAG + "-BackCommandExecute");
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // For example, the first load-more raises 4 to 8 and the next to 12.
                // SearchBranches is async void, so it is not awaited, and its errors are handled
                // inside it.
                PageSize = PageSize + InitialPageSize;
                SearchBranches();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void SelectBranchCommandExecute(BranchDetailOutput parameter)
        {
            try
            {
                if (parameter != null)
                {
                    // Setting SelectedBranch enables Next. The branch name is also kept in
                    // GlobalValues for use elsewhere.
                    SelectedBranch = parameter;
                    GlobalValues.BranchName = parameter.brPlaceName;
                    if (SqlData != null && SqlData.PreparationId != null && !string.IsNullOrEmpty(SqlData.PreparationId.ToString()))
                    {
                        // In summary-edit mode, ValidateByEditigInfo becomes true only when the
                        // new branch differs from the stored one. That comparison must run before
                        // BranchId is overwritten on the next line.
                        if (AppShell.SummaryEdit)
                            AppShell.ValidateByEditigInfo = !string.Equals(SqlData.BranchId, SelectedBranch.branchId.ToString());

                        SqlData.BranchId = SelectedBranch.branchId.ToString();
                        // The choice is saved to the local record before the server patch, so it
                        // is kept locally even if the patch fails.
                        await App.TransactionFlowDatabase.Update(SqlData);
                    }
                    try
                    {
                        if (SqlData != null && SqlData.PreparationId != null && !string.IsNullOrEmpty(SqlData.PreparationId.ToString()))
                        {
                            //IN632 - Call patch 
                            var input = new BranchInput { PreparationId = SqlData.PreparationId.ToString(), BranchId = SelectedBranch.branchId };                            
                            // Next first takes the patch's Result, but the finally block sets it
                            // true on every path. So neither a false result nor an exception
                            // leaves it disabled.
                            IsEnabledNxtBtn = (await RestApiClient.WireApiService.PatchBranch("YOUR_API_KEY", Preferences.Get("BearerToken", ""), input, 1)).Result;
                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                    finally
                    {
                        IsEnabledNxtBtn = true;
                    }
                }
                else
                    SelectedBranch = null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        #endregion
    }
}
