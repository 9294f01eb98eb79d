/*
 * Backs the home screen. It loads a promotional banner and public best exchange rates for every
 * user, and, when AppShell reports a signed-in user, short lists of recent transfers and
 * recipients. These are exposed through bindable properties, and the Transfers setter also sizes
 * the transfers list. OnAppearing shows a loading indicator, runs the Load command (GPS
 * preparation followed by ReloadControls) and refreshes the GPS and location-permission banner.
 * The fetch methods run as fire-and-forget async void calls and share the job of hiding that
 * indicator. Commands route taps to navigation, popups, the browser or device settings, an
 * APP_RESUMED message re-checks location state, and state is read and written through AppShell
 * flags and Preferences entries such as LastRequest, BearerToken and Language.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using BeldaRo.Abstractions;
using BeldaRo.Biometrics;
using BeldaRo.Data;
using BeldaRo.Data.Media.PromotionBannerOutput;
using BeldaRo.Data.Pricing.BestRatesOutput;
using BeldaRo.DependencyServices;
using BeldaRo.Helpers;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Views;
using BeldaRo.Utils;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Refit;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.UI.Views;
using static BeldaRo.Data.RestApiClient;
namespace BeldaRo.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        /// <summary>
        /// Prefixes every Analytics event name sent from this class, giving names such as
        /// "AboutViewModel-OnAppearing".
        /// </summary>
        public static string TAG = "AboutViewModel";
        /// <summary>
        /// Hex colors that SetIsGpsEnabled assigns to GpsMessageColor: DarkGray when the GPS itself
        /// is off, DarkOrange when only the location permission is missing.
        /// </summary>
        private const string DarkGray = "#7E8288";
        private const string DarkOrange = "#f56a1c";
        private static string HomeEnableLocation = nameof(AppResources.Home_EnableLocation);
        private static string HomeEnablePermissions = nameof(AppResources.Home_EnablePermissions);
        bool continueProcess;
        bool btnSendIsSelected;
        int heightTransfers;
        bool showImage;
        bool showSiginOrSignup = true;
        string bannerImage;
        string bannerUrl;
        ObservableCollection<BestRateViewModel> bestRates;
        ObservableCollection<TransferViewModel> transfers;
        ObservableCollection<RecipientViewModel> recipients = new ObservableCollection<RecipientViewModel>();
        /// <summary>
        /// Each flag is set false when its fetch starts and true when it ends, on success or
        /// failure. GetLastRecipients reads the transfer flag to decide whether it may hide the
        /// loading indicator.
        /// </summary>
        bool getLastTransferFinished = false;
        bool getLastRecipientsFinished = false;
        /// <summary>
        /// Resting color of the send button. TransferCommandExecute swaps in the FunGreen3 resource
        /// while GPS validation runs, then writes this same hex back.
        /// </summary>
        Color btnSendColor = Color.FromHex("#50AE55");
        private bool _isGpsEnabled = false;
        private bool _isLocationPermissionGranted = false;
        private bool _showGpsMessage = false;
        string _gpsMessage;
        string _gpsMessageColor;

        public ICommand OpenWebImageCommand { get; }
        public Command SignInOrSignUpCommand { get; set; }
        public Command TransferCommand { get; set; }
        public Command SeeMoreTransferCommand { get; set; }
        public Command HelpCommand { get; set; }
        public Command NotificationsCommand { get; set; }
        public Command RecipientsPageCommand { get; set; }
        public Command TransferDetailsCommand { get; set; }
        public Command Load { get; set; }
        public Command BeneficiaryLastWireCommand { get; set; }
        public Command OpenGpsSettingsCommand { get; set; }

        public bool BtnSendIsSelected { get => btnSendIsSelected; set => SetProperty(ref btnSendIsSelected, value); }
        public int HeightTransfers { get => heightTransfers; set => SetProperty(ref heightTransfers, value); }
        public bool ShowImage { get => showImage; set => SetProperty(ref showImage, value); }
        public bool ShowSiginOrSignup { get => showSiginOrSignup; set => SetProperty(ref showSiginOrSignup, value); }
        public string BannerImage {
            get => bannerImage; 
            set{ SetProperty(ref bannerImage, value); }
        }
        public string BannerUrl
        {
            get => bannerUrl;
            set => SetProperty(ref bannerUrl, value);
        }
        public ObservableCollection<BestRateViewModel> BestRates
        {
            get => bestRates;
            set => SetProperty(ref bestRates, value);
        }
        public ObservableCollection<TransferViewModel> Transfers { 
            get=> transfers;
            set { 
                SetProperty(ref transfers, value);



                // Row heights exist only for one to three transfers. A null collection, an empty
                // one or one with more than three items leaves HeightTransfers at its previous
                // value. Example: two transfers give 290; three give 390 on iOS and 435 elsewhere.
                if (value != null)
                {
                    switch (value.Count)
                    {

                        case 1:
                            HeightTransfers = 145;
                            break;
                        case 2:
                            HeightTransfers = 290;
                            break;
                        case 3:
                            HeightTransfers = Device.RuntimePlatform == "iOS" ? 390 : 435;
                            break;
                        default:
                            break;
                    }
                }
            }

        }
        public ObservableCollection<RecipientViewModel> Recipients {
            get => recipients; 
            set {
                SetProperty(ref recipients, value);
                // Every assignment clears the image flag, including the null assigned on sign-out.
                ShowImage = false;
            }
        }
        public bool GetLastTransferFinished { get => getLastTransferFinished; set => SetProperty(ref getLastTransferFinished, value); }
        public bool GetLastRecipientsFinished { get => getLastRecipientsFinished; set => SetProperty(ref getLastRecipientsFinished, value); }
        public Color BtnSendColor { get => btnSendColor; set => SetProperty(ref btnSendColor, value); }
        public bool IsGpsEnabled { get => _isGpsEnabled; set => SetProperty(ref _isGpsEnabled, value); }
        public bool IsLocationPermissionGranted { get => _isLocationPermissionGranted; set => SetProperty(ref _isLocationPermissionGranted, value); }
        public bool ShowGpsMessage { get => _showGpsMessage; set => SetProperty(ref _showGpsMessage, value); }
        public string GpsMessage { get => _gpsMessage; set => SetProperty(ref _gpsMessage, value); }
        public string GpsMessageColor { get => _gpsMessageColor; set => SetProperty(ref _gpsMessageColor, value); }

        public AboutViewModel()
        {
            try
            {
                // The subscription is keyed on this instance, so each resume of the app reaches
                // OnAppResumed and refreshes the GPS banner, for example after the user returns
                // from the settings screen that OpenGpsSettings opens.
                MessagingCenter.Subscribe<App>(this, MessagingCenterKeys.APP_RESUMED, OnAppResumed);
                Analytics.TrackEvent(TAG + "-AboutViewModel", null);
                Title = "About";

                OpenWebImageCommand = new Command(
                  async () =>
                  {
                      OpenWebImageCommandExecute();
                  });

                TransferCommand = new Command(() =>
                {
                    TransferCommandExecute();
                });

                SignInOrSignUpCommand = new Command(() =>
                {
                    SignInOrSignUpCommandExecute();
                });

                HelpCommand = new Command(() =>
                {
                    HelpCommandExecute();
                });

                NotificationsCommand = new Command(() =>
                {
                    NotificationsCommandExecute();
                });

                RecipientsPageCommand = new Command(() =>
                {
                    RecipientsPageCommandExecute();
                });

                SeeMoreTransferCommand = new Command(() =>
                {
                    SeeMoreTransferCommandExecute();
                });

                // The bound CommandParameter is handed on typed, as a TransferViewModel here and
                // as a long recipient id below.
                TransferDetailsCommand = new Command<TransferViewModel>(
                    (TransferViewModel parameter) => TransferDetailsCommandExecute(parameter)
                );

                BeneficiaryLastWireCommand = new Command<long>(
                    (long param) => BeneficiaryLastWireCommandExecute(param)    
                );

                OpenGpsSettingsCommand = new Command(() =>
                    OpenGpsSettings()
                );
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Created outside the try so that Load exists even if building an earlier command
            // throws, because OnAppearing executes it unconditionally.
            Load = new Command(load);
        }

        private async void BeneficiaryLastWireCommandExecute(long recipientId)
        {
            // Everything about validating and starting a transfer for this recipient is delegated
            // to BeneficiaryValidators.
            await BeneficiaryValidators.ShortCut_Transfer(Navigation, recipientId);
        }

        async void TransferDetailsCommandExecute(TransferViewModel parameter)
        {
            Analytics.TrackEvent(TAG + "-TransferDetailsCommandExecute", null);
            // A null parameter does nothing. Otherwise the loading indicator is shown and nothing
            // in this method hides it; FromHomePage is set before the push so TransferDetails
            // receives the item already marked.
            if (parameter != null)
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                parameter.FromHomePage = true;
                await Navigation.PushAsync(new TransferDetails(parameter));
            }
        }

        public async void OpenWebImageCommandExecute()
        {
            try
            {
                // A blank or missing BannerUrl makes the tap a no-op. A string that Uri cannot
                // parse throws and is only reported to Crashes.
                if (!string.IsNullOrWhiteSpace(BannerUrl))
                {
                    await Browser.OpenAsync(new Uri(BannerUrl));
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }
        public async void OnAppearing()
        {
            Analytics.TrackEvent(TAG + "-OnAppearing", null);

            // This indicator is hidden later by whichever path ends the load: GetBestRates when
            // signed out, GetLastTransactions and GetLastRecipients when signed in, or the error
            // handlers.
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

            if (AppShell.IsFirstLaunch)
            {

                // On first launch, one download event carrying the platform and the stored
                // tempActualState goes to App Center, Firebase and Branch. Any platform other than
                // iOS is labelled Android.
                var data = new Dictionary<string, string>
                {
                    {"Platform", DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" :"Android" },
                    {"OriState", Preferences.Get("tempActualState","") }
                };

                Analytics.TrackEvent("Download", data);
                firebaseAnalytics.LogEvent("Download", data);

                BranchService.TrackEvent("Download",
                     (DeviceInfo.Platform == DevicePlatform.iOS ? "iOS" : "Android", Preferences.Get("tempActualState", ""))
                   );

                AppShell.SendInProcess = false;
            }

            BeldaRo.Data.GlobalValues.IsSendMoney = false;
            // Load wraps an async void method, so Execute returns at its first await and the GPS
            // check below runs alongside the data loading.
            Load.Execute(null);

            await SetIsGpsEnabled();
        }

        void OnAppResumed(App obj)
        {
            // Not awaited because the messaging callback is synchronous; the bound properties
            // update when the check completes.
            SetIsGpsEnabled();
        }

        internal async Task SetIsGpsEnabled()
        {
            // GPS state and the when-in-use permission are read fresh on each call, and the banner
            // shows unless both are on. Example: GPS on with permission denied gives the
            // enable-permissions text in DarkOrange; GPS off gives the enable-location text in
            // DarkGray whatever the permission is.
            IsGpsEnabled = DependencyService.Get<IGpsDependencyService>().IsGpsEnable();

            var permission = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            IsLocationPermissionGranted = (permission == PermissionStatus.Granted);
            
            // When both checks pass, the message text and color below are still written but stay
            // hidden behind ShowGpsMessage.
            ShowGpsMessage = !(IsGpsEnabled && IsLocationPermissionGranted);
            GpsMessage = !IsGpsEnabled ? AppResources.Home_EnableLocation : AppResources.Home_EnablePermissions;
            GpsMessageColor = !IsGpsEnabled ? DarkGray : DarkOrange;
        }

        /// <summary>
        /// Acts on the values cached by the last SetIsGpsEnabled run and does not re-read GPS
        /// state. When GPS and permission are both fine it does nothing; the changed state is
        /// picked up by OnAppResumed after the user comes back.
        /// </summary>
        async void OpenGpsSettings()
        {
            // Check if GPS is disabled
            if (!IsGpsEnabled)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    // On iOS the user only gets written instructions. The two NewLine arguments
                    // fill the placeholders of the localized format text.
                    var locationMessage = string.Format(AppResources.Home_EnableLocation_Settings, Environment.NewLine, Environment.NewLine);
                    await Application.Current.MainPage.DisplayAlert(AppResources.Common_ErrorAlert_Title, locationMessage, AppResources.Common_Alert_OkButton);
                }
                else
                {
                    DependencyService.Get<IGpsDependencyService>().OpenSettings();
                }
            } 
            // Check for location permission
            else if (!IsLocationPermissionGranted)
            {
                // Show OS dialog the first time
                var permissionCheck = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                // Any iOS status other than Denied leads to the system prompt, while a Denied
                // status sends the user to the app's settings page instead. The request result is
                // not read; the banner updates on the next SetIsGpsEnabled run.
                if (Device.RuntimePlatform == "iOS" && permissionCheck != PermissionStatus.Denied)
                {
                    var result = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                }
                // Open App settings if already denied to let the user change it
                else if (Device.RuntimePlatform == "iOS")
                {
                    AppInfo.ShowSettingsUI();
                }
                else
                {
                    // Every non-iOS platform goes straight to the application settings through the
                    // platform service, with no runtime permission request.
                    DependencyService.Get<IGpsDependencyService>().OpenApplicationSetting();
                }
                
            }
        }

        private void OnTrackingPermissionAnswered(PermissionStatus status)
        {
        }

        async void load()
        {
            try
            {
                // The validation result is ignored here and failures are only reported.
                // ReloadControls runs after the preparation either way.
                await GPSValidation.StartPreparation(Navigation);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            ReloadControls();
        }


        public async void RecipientsPageCommandExecute()
        {
            try
            {
                await Navigation.PushAsync(new RecipientsPage(false, false));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void NotificationsCommandExecute()
        {
            try
            {
                await Navigation.PushAsync(new NotificationsPage()); 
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
                NavigationExtensions.ShowPopup(Navigation, new Views.PopUps.HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void TransferCommandExecute()
        {
            // Resets the shell's validation, level and summary-edit state and the stored pin so
            // the send flow starts from a clean state.
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            AppShell.ValidateByEditigInfo = false;
            AppShell.FromValidate = false;
            AppShell.Level = null;
            // Pressed-state color shown during GPS validation. The hex written below restores it
            // on both the success path and the exception path.
            BtnSendColor = (Color)Application.Current.Resources["FunGreen3"];

            Analytics.TrackEvent(TAG + "-TransferCommandExecute", null);
            bool responseGpsValidation = false;
            try
            {
                BeldaRo.Data.GlobalValues.PinNumber = string.Empty;

                AppShell.SummaryEdit = false;

                try
                {
                    responseGpsValidation = await GPSValidation.StartPreparation(Navigation);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    BtnSendColor = Color.FromHex("#50AE55");
                }

                BtnSendColor = Color.FromHex("#50AE55");

                // A pending shortcut is consumed exactly once: it clears SendInProcess and itself.
                // Without one, this tap marks a send as in progress.
                if (AppShell.ShortCut)
                {
                    AppShell.SendInProcess = false;
                    AppShell.ShortCut = false;
                }
                else
                {
                    AppShell.SendInProcess = true;
                }

                // SendMoneyPage is pushed only when validation returned true. An exception leaves
                // the flag false, so the user stays on this page.
                if (responseGpsValidation)
                    await Shell.Current.Navigation.PushAsync(new SendMoneyPage());

                // The finally block still runs after this return, so the loading indicator is
                // hidden on every exit.
                return;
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

        public async void SeeMoreTransferCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-SeeMoreTransferCommandExecute", null);
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // The absolute // route switches to the transfers shell item rather than pushing
                // onto the current stack. The indicator shown above is not hidden in this method.
                await Shell.Current.GoToAsync("//TransfersPage");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void ReloadControls()
        {
            try
            {
                Analytics.TrackEvent(TAG + "-ReloadControls", null);
                try
                {
                    // LastRequest limits the public banner and rate calls to one round per five
                    // minutes. Example: a stamp of 10:00 read at 10:06 gives 10:05, which is
                    // earlier than now, so both are fetched and the stamp moves to 10:06. At 10:03
                    // the cached rates are kept unless BestRates is empty.
                    string lasRequest = Preferences.Get("LastRequest","");
                    if (!string.IsNullOrEmpty(lasRequest))
                    {
                        if (DateTime.Parse(lasRequest).AddMinutes(5).CompareTo(DateTime.Now) < 0)
                        {
                            Preferences.Set("LastRequest", DateTime.Now.ToString());
                            GetBannerImage();
                            GetBestRates();
                        }
                        else
                        {
                            // Inside the window nothing is fetched when rates are already present.
                            // When signed out, this path hides the indicator and starts biometrics
                            // itself instead of leaving that to GetBestRates.
                            if (!AppShell.IsLogged)
                            {

                                if (BestRates != null && BestRates.Count > 0)
                                {
                                    UserDialogs.Instance.HideLoading();
                                    BiometricUtils.ExecuteBiometrics("AboutPage");
                                }
                            }
                            if (BestRates == null || BestRates.Count <= 0)
                            {
                                Preferences.Set("LastRequest", DateTime.Now.ToString());
                                GetBannerImage();
                                GetBestRates();
                            }
                        }
                    }
                    else
                    {
                        Preferences.Set("LastRequest", DateTime.Now.ToString());
                        GetBannerImage();
                        GetBestRates();
                    }
                }
                catch (Exception)
                {
                    // A stamp that DateTime.Parse rejects, such as one written under a different
                    // culture, lands here and is treated as expired. Biometrics start when signed
                    // out, the stamp is rewritten and both public calls run again.
                    if (!AppShell.IsLogged)
                    {
                        BiometricUtils.ExecuteBiometrics("AboutPage");
                    }
                    Preferences.Set("LastRequest", DateTime.Now.ToString());
                    GetBannerImage();
                    GetBestRates();
                }

                // GetLastTransactions and GetLastRecipients are awaited only inside themselves, so
                // ReloadControls returns before transfers and recipients arrive.
                if (AppShell.IsLogged)
                {
                    GlobalValues.IsLogIn = true;
                    ShowSiginOrSignup = false;
                    GetLastTransactions();
                    GetLastRecipients();
                }
                else
                {
                    // Signed out: the personal lists are cleared and the sign-in prompt shows only
                    // when the IsInUS preference is true. The stored bearer token is blanked, so
                    // later authenticated calls read an empty token.
                    Recipients = null;
                    Transfers = null;
                    ShowImage = false;
                    var IsInUS = Preferences.Get("IsInUS",false);
                    if (IsInUS)
                    {
                        ShowSiginOrSignup = true;
                    }
                    else
                    {
                        ShowSiginOrSignup = false;
                    }
                    Preferences.Set("BearerToken", "");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }
        public async void GetBannerImage()
        {
            Analytics.TrackEvent(TAG + "-GetBannerImage", null);

            try
            {
                // A Language preference of exactly en-US selects English; anything else, including
                // the en-MX default, selects Spanish. Every API call in this class makes the same
                // choice.
                var response = await MediaApiService.GetPromotionBanner(1, "EST", "YOUR_SUBSCRIPTION_KEY", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);


                if (response != null)
                {
                    // Only the first returned banner is used. BannerUrl keeps its previous value
                    // when the new banner has no destination.
                    if (response.FirstOrDefault().ImageUrl != null)
                    {
                        BannerImage = response.FirstOrDefault().ImageUrl.ToString();

                        if (!string.IsNullOrWhiteSpace(response.FirstOrDefault().DestinationUrl))
                        {
                            // A destination with no "http" anywhere in it, such as a bare host
                            // name, gets the secure scheme prefix. One that already contains http
                            // or https is used unchanged.
                            if (!response.FirstOrDefault().DestinationUrl.Contains("http"))
                            {
                                BannerUrl = "https://" + response.FirstOrDefault().DestinationUrl;
                            }
                            else
                            {
                                BannerUrl = response.FirstOrDefault().DestinationUrl;
                            }
                        }
                    }
                }

                else
                {
                    // A null response hides the indicator at once; a successful one leaves hiding
                    // to the rate and list fetches.
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }

        }

        public async void SignInOrSignUpCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-SignInOrSignUpCommandExecute", null);
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                await Shell.Current.Navigation.PushAsync(new SignInSignUpPage());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }




        public async void GetBestRates()    ///obtiene mejores tasas de cambio publico
        {
            Analytics.TrackEvent(TAG + "-GetBestRates", null);
            try
            {
                var response = await PricingApiService.GetBestRates("YOUR_SUBSCRIPTION_KEY", "", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                // A null or empty response leaves the previous BestRates untouched. A non-empty
                // one replaces the collection with a new empty one first, and the items are then
                // added to it one by one.
                if (response != null && response.Count > 0)
                {
                    BestRates = new ObservableCollection<BestRateViewModel>();
                    foreach (BestRatesOutput item in response)
                    {
                        double convertedFxRate = item.FxRate;
                        // Rates are truncated, not rounded, to two decimals: 17.4567 becomes
                        // 1745.67, floors to 1745 and ends as 17.45.
                        convertedFxRate = Math.Floor(convertedFxRate * 100) / 100;
                        BestRates.Add(new BestRateViewModel
                        {
                            FxRate = convertedFxRate,
                            DestCurrency = item.DestCurrency,
                            PayerCodeId = item.PayerCodeId,
                            OriCurrency = item.OriCurrency,
                            OriCurrencyLogoUrl = item.OriCurrencyLogoUrl.ToString(),
                            DestCurrencyLogoUrl = item.DestCurrencyLogoUrl.ToString()
                        });
                    }
                    return;
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return;
            }
            finally
            {
                // Runs after each return above and after failures. When signed out, this is where
                // loading ends and the biometric prompt for AboutPage starts.
                if(!AppShell.IsLogged)
                {
                    UserDialogs.Instance.HideLoading();
                    BiometricUtils.ExecuteBiometrics("AboutPage");
                }
            }

        }


        public async void GetLastTransactions()
        {
            GetLastTransferFinished = false;
            Analytics.TrackEvent(TAG + "-GetLastTransactions", null);

            string jsonRequest = null;

            try
            {
                /*JSON BITACORA*/
                try
                {
                    // The PreparationId and WebAgentUserId values are serialized only to attach to
                    // an error report. A serialization failure is reported too, and the request
                    // still goes out with jsonRequest left null.
                    var bitacora = new AppCenterAttachment() { PreparationId = Preferences.Get("PreparationId", ""), WebAgentUserId = Preferences.Get("WebAgentUserId", "N/A") };
                    jsonRequest = JsonConvert.SerializeObject(bitacora);
                }
                catch (Exception e)
                {
                    Crashes.TrackError(new Exception("JsonRequest", e));
                }

                // Requests transfers dated from 90 days ago through today, both formatted
                // yyyy-MM-dd, with WireDateTime as the sort field. The 3 matches the largest count
                // the Transfers setter sizes rows for.
                var transfers = await Data.RestApiClient.SendersApiService.GetTransfers("YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""),
                    DateTime.Now.AddDays(-90).ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"), null, 3, 1, "WireDateTime", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                var data = new ObservableCollection<TransferViewModel>();


                if (transfers != null && transfers.Records != null && transfers.Records.Count > 0)
                {
                    foreach (var rate in transfers.Records)
                    {
                        // Each record's webAgentStatus is looked up in the shell's status table.
                        // An unmatched status gets the fallback icon and color noted in the
                        // trailing comments.
                        var status = AppShell.StatusStyles.Estatus.FirstOrDefault(f => rate.webAgentStatus == f.WebAgentStatus)?.Icon ?? "ic_faq"; //Placeholder icon
                        var hexColor = AppShell.StatusStyles.Estatus.FirstOrDefault(f => rate.webAgentStatus == f.WebAgentStatus)?.Color ?? "#B00020"; //Red

                        // DateToShow is the current culture's month abbreviation and day,
                        // upper-cased, for example MAR 05.
                        data.Add(new TransferViewModel
                        {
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
                            ImageStatus = status,
                            ColorStatus = Color.FromHex(hexColor)
                        });
                    }
                    // Transfers is replaced only when records came back, so an empty result keeps
                    // whatever list was shown before.
                    Transfers = new ObservableCollection<TransferViewModel>(data);
                }
                GetLastTransferFinished = true;
                return;

            }
            catch (Exception ex)
            {
                // A failure whose message is exactly "403 - Unauthorized" skips the attachment
                // report. Every failure still marks the fetch finished, so GetLastRecipients can
                // hide the indicator.
                if(ex.Message.Equals("403 - Unauthorized")== false)
                {
                    HandleError.AppCenterAttachments(ex, jsonRequest, "AboutViewModel_GetTransfers_Request");
                }
                GetLastTransferFinished = true;
                return;
            }
            finally
            {
                // Hides the indicator on every exit, whether or not the recipients have arrived
                // yet.
                if (UserDialogs.Instance != null)
                {
                    UserDialogs.Instance.HideLoading();

                }
            }

        }

        public async void GetLastRecipients()
        {
            GetLastRecipientsFinished = false;
            Analytics.TrackEvent(TAG + "-GetLastRecipients", null);

            try
            {

                var bearerToken = Preferences.Get("BearerToken", "");

                var recipientsResult = await Data.RestApiClient.RecipientsApiService.GetRecipients("YOUR_SUBSCRIPTION_KEY", bearerToken, 3, 1, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                var data = new ObservableCollection<RecipientViewModel>();

                if (recipientsResult != null && recipientsResult.Records != null && recipientsResult.Records.Count > 0)
                {
                    foreach (var rate in recipientsResult.Records)
                    {
                        // The display name prefers a non-empty Nickname over FullName, and an
                        // empty ImageUrl falls back to the default profile image.
                        data.Add(new RecipientViewModel
                        {
                            Id = rate.RecipientId,
                            Name = string.IsNullOrEmpty(rate.Nickname) ? rate.FullName : rate.Nickname,
                            ImageUrl = string.IsNullOrEmpty(rate.ImageUrl) ? "ic_recipient_default_profile" : rate.ImageUrl

                            // Default placeholder
                        });
                    }
                    // As with Transfers, the list is replaced only when records arrived. The
                    // Recipients setter also clears ShowImage.
                    Recipients = new ObservableCollection<RecipientViewModel>(data);
                }
                GetLastRecipientsFinished = true;
                return;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                GetLastRecipientsFinished = true;
                return;
            }
            finally
            {
                // Hides the indicator only if the transfers fetch has already finished. If
                // recipients arrive first, the finally block of GetLastTransactions hides it
                // later.
                if (UserDialogs.Instance != null && GetLastTransferFinished)
                {
                    UserDialogs.Instance.HideLoading();

                }
            }

        }

    }

}
