/*
 * Hosts the app's tab shell and acts as a hub for app-wide state and navigation rules. Static
 * fields hold validation patterns, layout paddings and flags shared across pages, and
 * resetFlowToSendMoney rebuilds the in-progress send-money draft from the SQLite transaction flow.
 * The constructor registers routes and wires MessagingCenter subscriptions and the biometric
 * finish command, which drive retitling the tabs, the timeout redirect and opening a transfer from
 * a push notification. OnNavigating cancels every navigation unless the IsInUS preference is true,
 * and otherwise trims the stack when switching root sections. OnBackButtonPressed lets pages
 * implementing IBackPage decide how the hardware back button behaves.
 */
using BeldaRo.Abstractions;
using BeldaRo.Biometrics;
using BeldaRo.Controls;
using BeldaRo.Data;
using BeldaRo.Data.Notification;
using BeldaRo.Data.SQLite;
using BeldaRo.Features.Notifications;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Utils;
using BeldaRo.ViewModels;
using BeldaRo.Views;
using BeldaRo.Views.Interface;
using Newtonsoft.Json;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using BeldaRo.Extensions;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace BeldaRo
{
    public partial class AppShell : TabBarShellRenderer
    {
        #region Properties
        public static string TAG = "AppShell";
        public static bool IsLogged = false;
        /// <summary>
        /// Lookup table of per-status icons and colors, matched on WebAgentStatus when a
        /// notification opens a transfer.
        /// </summary>
        public static EstatusConfig StatusStyles = new EstatusConfig();
        public static string RegExForEmail = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";
        /// <summary>
        /// Accepts 8 to 20 characters that include at least one digit, one lowercase and one
        /// uppercase letter, so "Abcdefg1" passes while "abcdefg1" fails.
        /// </summary>
        public static string RegExForPassword = @"^((?=.*\d)(?=.*[a-z])(?=.*[A-Z]).{8,20})$";
        /// <summary>
        /// Exactly ten digits with no separators, so "2145550100" passes and "214-555-0100" fails.
        /// </summary>
        public static string RegExForPhone = @"^\d{10}$";
        /// <summary>
        /// Exactly six digits, the length of the two-factor code.
        /// </summary>
        public static string RegExFor2FACode = @"^[0-9]{6,6}$";
        public static int PaddingTopHeader = 35;
        public static int PaddingBottomFooter = 25;
        public static bool SendInProcess = false;
        public static FieldsToShow fieldsToShow = null;
        public static bool ShortCut = false;
        public static bool ShortCutValidate = false;
        public static bool ValidateByEditigInfo = false;
        public static bool SummaryEdit = false;
        public static TransactionFlow sqlDataBK = new TransactionFlow();
        public static bool AllowNotifications = false;
        public static bool ApplyFeesAndRates = false;
        public static int CarruselPosition = 0;
        public static bool RequireSendIdInfo = false;
        private Page lastValidPage;
        public static bool FromValidate = false;
        public static int? Level = null;
        public static bool WithTrackPermission = false;
        public static bool IsFirstLaunch = false;
        /// <summary>
        /// Draft of the send-money amounts page that is kept across screens; resetFlowToSendMoney
        /// either rebuilds it or sets it to null.
        /// </summary>
        public static StylesAndAmountPageModel DataInProcess = null;
        public static string Latitude = "32.87457614970112";
        public static string Longitude = "-96.8483366029137";
        public static bool testNavigation = false;
        #endregion

        public AppShell()
        {
            // Builds the XAML tab items, so HomeTitle, TransfersTitle and MoreTitle exist before
            // UpdateControls can set their titles.
            InitializeComponent();

            #region Routing
            Routing.RegisterRoute(nameof(TransfersPage), typeof(TransfersPage));
            Routing.RegisterRoute(nameof(NewItemPage), typeof(NewItemPage));
            #endregion

            #region Update Shell elements on Message Center
            // The onboarding page and any language change both retitle the tabs in the current
            // language.
            MessagingCenter.Subscribe<OnBoardingPage>(this, "UpdateControls", async (OnBoardingPage s) => UpdateControls());

            MessagingCenter.Subscribe<string>("FromAllPages2", "ChangeLanguage2", (s) =>
            {
                UpdateControls();
            });
            #endregion

            #region Global Loggout
            // Any caller that hits an unauthorized response sends this message to force the global
            // logout to the timeout page.
            MessagingCenter.Subscribe<string>("Redirect", "RedirectUnAuthorized", (s) =>
            {
                Redirect();
            });
            #endregion

            #region Redirect Notification
            // The message body is the raw JSON of the push notification, parsed in
            // RedirectNotifications.
            MessagingCenter.Subscribe<string>("Redirect", "RedirectNotification", (s) =>
            {
                RedirectNotifications(s);
            });
            #endregion

            #region Biometric Tap
            // Called when biometric authentication finishes, with the name of the page that
            // started it; the name is upper-cased, so matching ignores case and unknown names do
            // nothing.
            BiometricUtils.FinishCommand = new Command<string>(async (pageName) =>
            {
                switch (pageName.ToUpper())
                {
                    case "TIMEOUTPAGE/FALSE":
                    case "TWOFACTORPAGE":
                    case "TWOFACTORPAGE/FALSE":
                        // The absolute "//" route replaces the whole navigation stack with
                        // AboutPage, so the user cannot go back into the authentication pages.
                        await Shell.Current.GoToAsync("//AboutPage");
                        break;
                    case "ABOUTPAGE":
                        MessagingCenter.Send<string>("ABOUTPAGE", "ABOUTPAGE");
                        break;
                    case "TIMEOUTPAGE/TRUE":
                        case "EDITSENDERPHONEFIRSTSTEPPAGE":
                        await Navigation.PushAsync(new RecipientsPage(true, false));
                        break;
                    default:
                        break;
                }
            });
            #endregion
        }

        /// <summary>
        /// Resets the send-money flow so a new transfer starts from the last origin state,
        /// destination country and currency, while the amount goes to 1.0 and the destination
        /// amount to 0. The transaction type, delivery method and style are cleared. Any exception
        /// is only reported to Crashes.
        /// </summary>
        public static async Task resetFlowToSendMoney()
        {
            try
            {
                ShortCut = false;
                SummaryEdit = false;

                Guid prepId = new Guid();

                // The stored PreparationId identifies the saved TransactionFlow row; the draft is
                // rebuilt from that row only when the preference is set and a row with a non-empty
                // id is found.
                if (!string.IsNullOrWhiteSpace(Preferences.Get("PreparationId", "")))
                {
                    Guid.TryParse(Preferences.Get("PreparationId", ""), out prepId);

                    // If TryParse fails, prepId keeps its initial value and the lookup runs with
                    // it.
                    var sqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
                    if (sqlData != null && sqlData.PreparationId != Guid.Empty)
                    {
                        DataInProcess = new StylesAndAmountPageModel();
                        DataInProcess.currentStateCode = sqlData.OriStateAbbr;
                        DataInProcess.destCountryAbbr = sqlData.DestCountryAbbr;
                        DataInProcess.destCurrencyCode = sqlData.DestCurrency;
                        DataInProcess.oriAmount = 1.0;
                        DataInProcess.destAmount = 0.0;
                        DataInProcess.tranTypeId = sqlData.TranTypeId;
                        DataInProcess.deliveryMethod = sqlData.DeliveryType;
                        DataInProcess.styleId = sqlData.StyleId;
                        DataInProcess.tranTypeId = 0;
                        DataInProcess.deliveryMethod = string.Empty;
                        DataInProcess.styleId = 0;
                    }
                    else if (DataInProcess != null && !string.IsNullOrWhiteSpace(DataInProcess.currentStateCode) && !string.IsNullOrWhiteSpace(DataInProcess.destCountryAbbr) && !string.IsNullOrWhiteSpace(DataInProcess.destCurrencyCode))
                    {
                        DataInProcess.oriAmount = 1.0;
                        DataInProcess.destAmount = 0.0;
                        DataInProcess.tranTypeId = 0;
                        DataInProcess.deliveryMethod = string.Empty;
                        DataInProcess.styleId = 0;
                    }
                    else
                    {
                        // A draft without complete codes cannot seed the amounts page, so it is
                        // dropped.
                        DataInProcess = null;
                    }
                }
                else if (DataInProcess != null && !string.IsNullOrWhiteSpace(DataInProcess.currentStateCode) && !string.IsNullOrWhiteSpace(DataInProcess.destCountryAbbr) && !string.IsNullOrWhiteSpace(DataInProcess.destCurrencyCode))
                {
                    DataInProcess.oriAmount = 1.0;
                    DataInProcess.destAmount = 0.0;
                    DataInProcess.tranTypeId = 0;
                    DataInProcess.deliveryMethod = string.Empty;
                    DataInProcess.styleId = 0;
                }
                else
                {
                    DataInProcess = null;
                }
            }
            catch (Exception serviceException)
            {
                Crashes.TrackError(serviceException);
            }
        }

        #region UI Updates
        /// <summary>
        /// Reapplies the localized tab titles from AppResources and asks the home tab to refresh
        /// its badge icon. The args parameter is ignored, which lets it match the subscription
        /// signatures.
        /// </summary>
        public void UpdateControls(object args = null)
        {
            HomeTitle.Title = AppResources.Home_Title;
            TransfersTitle.Title = AppResources.Transfers_Title;
            MoreTitle.Title = AppResources.More_Title;
            MessagingCenter.Send("badgeIcon", "ChangeIconHome");
        }
        #endregion


        #region Logout
        /// <summary>
        /// Marks the session as logged out and timed out, then pushes TimeoutPage. The push runs on
        /// the main thread because the message can arrive from a background call.
        /// </summary>
        private async void Redirect(object s = null)
        {
            try
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        GlobalValues.IsLogIn = false;
                        GlobalValues.IsTimeOut = true;
                        await Shell.Current.Navigation.PushAsync(new TimeoutPage(false, true));
                    }
                    catch (Exception serviceException)
                    {
                        // Errors inside the queued lambda are caught here, because the outer try
                        // only covers queueing it.
                        Crashes.TrackError(new Exception("Telbedor - Error in AppShell -> Redirect -> BeginInvokeOnMainThread", serviceException));
                    }
                });
            }
            catch (Exception serviceException)
            {
                Crashes.TrackError(new Exception("Telbedor - Error in AppShell -> Redirect", serviceException));
            }
        }
        #endregion

        #region Notifications
        /// <summary>
        /// Parses the push payload and, when it has a PinNumber, finds the matching transfer among
        /// the user's recent transfers and opens its details page. Invalid JSON or a missing pin
        /// only hides the loading dialog.
        /// </summary>
        private async void RedirectNotifications(string s = null)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                NotificationPush incoming = null;

                try
                {
                    incoming = JsonConvert.DeserializeObject<NotificationPush>(s);
                }
                catch (Exception serviceException)
                {
                    Crashes.TrackError(serviceException);
                    UserDialogs.Instance.HideLoading();
                }

                if (incoming != null && !string.IsNullOrEmpty(incoming.PinNumber))
                {
                    try
                    {
                        TransferViewModel transferVM = new TransferViewModel();

                        string agentId = "YOUR_AGENT_ID";
                        // Searches the last 90 days: on a run dated 2024-06-30 the range is
                        // 2024-04-01 to 2024-06-30, as yyyy-MM-dd strings.
                        string fromDate = DateTime.Now.AddDays(-90).ToString("yyyy-MM-dd");
                        string toDate = DateTime.Now.ToString("yyyy-MM-dd");
                        // Asks for up to 100000 records so the whole window comes back in one
                        // page; every language except "en-US" sends the Spanish value.
                        var response = await RestApiClient.SendersApiService.GetTransfers(agentId, Preferences.Get("BearerToken", ""), fromDate, toDate, null, 100000, null, "WireDateTime", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                        // The pin match ignores case and surrounding spaces, so " ab12 " matches
                        // "AB12".
                        var transferTmp = response?.Records.FirstOrDefault(f => f.pinNumber.ToUpper().Trim().Equals(incoming.PinNumber.ToUpper().Trim()));
                        if (transferTmp != null)
                        {
                            // A status with no entry in StatusStyles falls back to the "ic_faq"
                            // icon and the "#B00020" color.
                            var icon = StatusStyles.Estatus.FirstOrDefault(f => transferTmp.webAgentStatus == f.WebAgentStatus) == null ? "ic_faq" : StatusStyles.Estatus.FirstOrDefault(f => transferTmp.webAgentStatus == f.WebAgentStatus).Icon;
                            var color = StatusStyles.Estatus.FirstOrDefault(f => transferTmp.webAgentStatus == f.WebAgentStatus) == null ? "#B00020" : StatusStyles.Estatus.FirstOrDefault(f => transferTmp.webAgentStatus == f.WebAgentStatus).Color;

                            transferVM.PinNumber = transferTmp.pinNumber;
                            transferVM.RecipientName = transferTmp.recipientName;
                            transferVM.OriginCurrencyCode = transferTmp.oriCurrency;
                            transferVM.OriginAmount = transferTmp.oriAmount.ToString();
                            transferVM.DestinationAmount = transferTmp.destAmount.ToString();
                            transferVM.DestinationCurrencyCode = transferTmp.destCurrency;
                            transferVM.Date = transferTmp.wireDate;
                            // Short upper-case month and day in the current culture, for example
                            // "MAR 05".
                            transferVM.DateToShow = transferTmp.wireDate.ToString("MMM dd").ToUpper();
                            transferVM.ImageShowDest = "ic_help";
                            transferVM.ImageShowOri = "ic_history_inactive";
                            transferVM.StatusName = transferTmp.webAgentWireStatusName;
                            transferVM.ImageStatus = icon;
                            transferVM.ColorStatus = Color.FromHex(color);
                            // FromHomePage is set so TransferDetails treats the page as opened
                            // from the home flow.
                            transferVM.FromHomePage = true;
                            await Navigation.PushAsync(new TransferDetails(transferVM));
                        }
                    }
                    catch (Refit.ApiException serviceException)
                    {
                        Crashes.TrackError(serviceException);
                        UserDialogs.Instance.HideLoading();
                        // API errors pass their response body to HandleError, which may display or
                        // navigate based on it.
                        await HandleError.GetErrors(Navigation, serviceException.Content);
                    }
                    catch (Exception serviceException)
                    {
                        Crashes.TrackError(serviceException);
                        UserDialogs.Instance.HideLoading();
                    }
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                }
            });
        }
        #endregion

        /// <summary>
        /// Runs before every Shell navigation. Outside the US all navigation is cancelled; inside
        /// it, moving to a different root section clears the pushed pages.
        /// </summary>
        protected override void OnNavigating(ShellNavigatingEventArgs args)
        {
            Analytics.TrackEvent($"{TAG}-OnNavigating");
            base.OnNavigating(args);
            // IsInUS defaults to false, so until it is stored the app stays on its current page.
            if (!Preferences.Get("IsInUS", false))
            {
                UserDialogs.Instance.HideLoading();
                args.Cancel();
                try
                {
                    // Navigation to AboutPage or to the default shell route is still cancelled,
                    // but without the alert; an empty target shows the alert.
                    if (string.IsNullOrWhiteSpace(args.Target.Location.OriginalString) || !(args.Target.Location.OriginalString.ToUpper().Contains("ABOUTPAGE") || args.Target.Location.OriginalString.ToUpper().Contains("D_FAULT_SHELL")))
                    { 
                        ShowUSAlert();
                    }
                }
                catch (Exception serviceException)
                {
                    Crashes.TrackError(serviceException);
                }
            }
            else
            {
                try
                {
                    if (args.Current != null && args.Target != null && args.Current.Location.OriginalString.StartsWith("//") && args.Target.Location.OriginalString.StartsWith("//"))
                    {
                        // Takes the first route segment, for example "//AboutPage/Details" gives
                        // "AboutPage", so only a move between root sections counts as a switch.
                        var currentLocation = args.Current.Location.OriginalString.TrimStart('/').Split('/').First();
                        var targetLocation = args.Target.Location.OriginalString.TrimStart('/').Split('/').First();

                        if (!string.Equals(currentLocation, targetLocation, StringComparison.OrdinalIgnoreCase) && Navigation.NavigationStack.Count > 1)
                        {
                            var navigationStackList = Navigation.NavigationStack.ToList();
                            if (navigationStackList != null && navigationStackList.Count > 0)
                            {
                                // Removes pages from the top down to index 1, leaving only the
                                // root page at index 0, so no pages from the old section stay on
                                // the stack after the switch.
                                for (int i = Navigation.NavigationStack.Count - 1; i > 0; i--)
                                {
                                    if (Navigation.NavigationStack[i] != null)
                                    {
                                        Navigation.RemovePage(Navigation.NavigationStack[i]);
                                    }                                    
                                }
                            }
                        }
                    }
                }
                catch (Exception serviceException)
                {
                    Crashes.TrackError(new Exception("Telbedor - Error in AppShell -> OnNavigating", serviceException));
                }
            }
        }

        /// <summary>
        /// Shows the outside-US alert on the main thread; errors are reported to Crashes and never
        /// rethrown, so a failed alert does not break navigation.
        /// </summary>
        private void ShowUSAlert()
        {
            try
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.OutsideUsInternationalMessage, AppResources.OutsideUsTitle, AppResources.OutsideUsOk);
                    }
                    catch (Exception serviceException)
                    {
                        Crashes.TrackError(new Exception("Telbedor - Error in AppShell -> ShowUSAlert -> BeginInvokeOnMainThread", serviceException));
                    }
                });
            }
            catch (Exception serviceException)
            {
                Crashes.TrackError(new Exception("Telbedor - Error in AppShell -> ShowUSAlert", serviceException));
            }
        }

        #region Back Button
        /// <summary>
        /// Pages implementing IBackPage return a dictionary of flags. Missing keys read as false:
        /// defaultGoBack true uses normal back handling, and otherwise the page runs its own
        /// executeGoBack unless exceptionGoBack is true. Returning true marks the press as handled.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (Shell.Current.CurrentPage is IBackPage currentPage)
            {
                var defaultGoBack = currentPage.isDefaultGoBack();
                defaultGoBack.TryGetValue("defaultGoBack", out bool defaultValue);
                defaultGoBack.TryGetValue("exceptionGoBack", out bool exceptionValue);

                if (defaultValue)
                {
                    return base.OnBackButtonPressed();
                }
                else
                {
                    if (!exceptionValue)
                    {
                        currentPage.executeGoBack();
                    }
                    return true;
                }
            }
            // Pages that do not implement IBackPage never handle the hardware back press.
            return true;
        }
        #endregion

    }
}
