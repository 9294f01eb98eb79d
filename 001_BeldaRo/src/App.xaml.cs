/*
 * Sets up the application when it starts. The constructor points the REST client at a URL from an
 * environment variable or a built-in one, starts one store version check, sets up Material
 * theming, subscribes to push-action, tracking-permission and culture-change messages, picks a UI
 * culture and only then creates the shell. The static UpdateServiceCalled flag links the
 * constructor, OnSleep, OnResume and an iOS "IosSleep" message, so the version check runs once per
 * foreground period. Branch session callbacks pass link data to a DeepLinkingHandler built on the
 * current page's navigation. Tracking-permission results end up in AppShell.WithTrackPermission.
 */
using BranchXamarinSDK;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.Multilingual;
using BeldaRo.Views;
using BeldaRo.Data;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using BeldaRo.Helpers;
using Microsoft.AppCenter.Distribute;
using Microsoft.AppCenter.Analytics;
using BeldaRo.DependencyServices;
using BeldaRo.Data.SQLite;
using BeldaRo.Abstractions;
using System.Threading.Tasks;
using BeldaRo.Enums;
using BeldaRo.Services;
using System.Threading;
using Plugin.DeviceInfo;
using Sharpnado.Shades;
using XF.Material.Forms.Resources;
using XF.Material.Forms;
using BeldaRo.Localization;
using BeldaRo.DeepLinking;

namespace BeldaRo
{
    public partial class App : Application, IBranchSessionInterface
    {
        #region Properties

        /// <summary>
        /// Shared by every App instance. It is set to true when a version check starts and reset by
        /// sleep (OnSleep on Android, the "IosSleep" message on iOS), so the next resume checks
        /// again.
        /// </summary>
        public static bool UpdateServiceCalled = false;
        public static CultureInfo CurrentLanguage;
        public static Action OnWindowFocusChangedAction;
        public static string LOCAL_GUID = Constants.IM_ApiSubcriptionKey;

        private static SQLiteDataBase<TransactionFlow> transactionFlowDatabase;
        /// <summary>
        /// Created lazily on first access, so the platform database path is fetched only once
        /// DependencyService can resolve ISQLiteDependencyService. Not locked, so two first
        /// accesses at the same moment could each build an instance.
        /// </summary>
        public static SQLiteDataBase<TransactionFlow> TransactionFlowDatabase
        {
            get
            {
                if (transactionFlowDatabase == null)
                {
                    transactionFlowDatabase = new SQLiteDataBase<TransactionFlow>(DependencyService.Get<ISQLiteDependencyService>().GetDatabasePath());
                }

                return transactionFlowDatabase;
            }
        }

        /// <summary>
        /// True only when another page sits below the top one. For example, a stack count of 2
        /// means one page can be popped. MainPage must already be set.
        /// </summary>
        public bool DoBack
        {
            get => MainPage.Navigation.NavigationStack.Count > 1;
        }
        #endregion

        public App()
        {
            InitializeComponent();
            // The environment variable wins when it is set; otherwise the constant URL is used.
            // This must run before anything in the constructor that goes through the client, such
            // as the version check below.
            RestApiClient.Create(Environment.GetEnvironmentVariable("BELDARO_API_URL") ?? Constants.IM_ServicesApiBaseUrl);
            try
            {
                // USE TLS 1.2
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Resetting the flag here lets the next OnResume run the version check again
                    // on iOS.
                    MessagingCenter.Subscribe<string>(this, "IosSleep", (str) =>
                    {
                        UpdateServiceCalled = false;
                    });
                }
                // On a fresh start the flag is false, so the check runs here. It is set before the
                // call so that OnResume does not repeat it.
                if (!UpdateServiceCalled)
                {
                    UpdateServiceCalled = true;
                    OpenStore.GetLatestVersion();
                }
            }
            catch (Exception e)
            {
                // Only failures inside this block are reported, and the setup below still
                // continues.
                Crashes.TrackError(e);
            }

            Initializer.Initialize(false, false, null, null);

            VersionTracking.Track();

            Material.Init(this, new MaterialConfiguration()
            {
                ColorConfiguration = new MaterialColorConfiguration
                {
                    Primary = global::Xamarin.Forms.Color.FromHex("#57B04C"),
                    Secondary = global::Xamarin.Forms.Color.FromHex("#036227"),
                    Background = Color.Transparent
                }
            });

            DependencyService.Register<MockDataStore>();
            // Each action the push service raises is shown to the user as an alert through
            // NotificationActionTriggered.
            ServiceContainer.Resolve<IPushNotificationActionService>().ActionTriggered += NotificationActionTriggered;
            // The string "TrackPermissionsRequest" serves as both the subscriber and the message
            // key. The payload is passed on, but TrackPermissionsRequest does not use it.
            MessagingCenter.Subscribe<string>("TrackPermissionsRequest", "TrackPermissionsRequest", (s) =>
            {
                TrackPermissionsRequest(s);
            });

            // A language switch sends the new culture; the translated texts read it from here.
            MessagingCenter.Subscribe<object, CultureChangedMessage>(this, string.Empty, (sender, message) =>
            {
                CrossMultilingual.Current.CurrentCultureInfo = message.NewCultureInfo;
            });

            // The stored "Language" preference defaults to "es-MX", so the else branch runs only
            // when a stored value is empty.
            var lang = Preferences.Get("Language", "es-MX");
            if (!string.IsNullOrEmpty(lang))
            {
                CultureInfo cultureInfo = new CultureInfo(lang);
                // The same culture goes to the thread, the resource lookup and the multilingual
                // plugin, so all three agree.
                Thread.CurrentThread.CurrentUICulture = cultureInfo;
                AppResources.Culture = cultureInfo;
                CrossMultilingual.Current.CurrentCultureInfo = cultureInfo;
            }
            else
            {
                string osCurrentLanguageCode = CrossMultilingual.Current.CurrentCultureInfo.IetfLanguageTag;
                // Keeps the first two letters of the OS tag. For example, "en-GB" becomes "en" and
                // maps to "en-US", while "fr-FR" falls through to "es-MX". A tag shorter than two
                // characters would make Substring throw.
                osCurrentLanguageCode = osCurrentLanguageCode.Substring(0, 2);
                if (osCurrentLanguageCode == "es")
                {
                    lang = "es-MX";
                }
                else if (osCurrentLanguageCode == "en")
                {
                    lang = "en-US";
                }
                else
                {
                    lang = "es-MX";
                }

                CultureInfo cultureInfo = new CultureInfo(lang);
                Thread.CurrentThread.CurrentUICulture = cultureInfo;
                AppResources.Culture = cultureInfo;
                CrossMultilingual.Current.CurrentCultureInfo = cultureInfo;
            }

            GlobalValues.IsNotNewAccount = false;

            // Created after the culture is set, so any resource texts the shell reads while it is
            // built use the chosen language.
            MainPage = new AppShell();

            GlobalValues.IsLogIn = false;
            GlobalValues.IsTimeOut = false;

            // Any code that invokes this static action runs OnResume, including the version check
            // and the APP_RESUMED message.
            OnWindowFocusChangedAction = OnResume;
        }

        private void NotificationActionTriggered(object sender, NotificationActionsEnum e)
        {
            ShowActionAlert(e);
        }

        private void ShowActionAlert(NotificationActionsEnum action)
        {
            // DisplayAlert is marshalled onto the main thread because the push event can be raised
            // from another thread. When MainPage is null, no alert is shown.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                MainPage?.DisplayAlert("PushDemo", $"{action} action received", "OK").ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        throw task.Exception;
                    }
                });
            });
        }

        protected override async void OnStart()
        {
            // Starts App Center with Analytics, Crashes and Distribute.
            AppCenter.Start("ios=YOUR_APPCENTER_IOS_SECRET;" +
              "android=YOUR_APPCENTER_ANDROID_SECRET;",
              typeof(Analytics), typeof(Crashes), typeof(Distribute));

            // On Android, tracking counts as allowed without asking. Elsewhere the value comes
            // from the tracking-permission flow.
            if (DeviceInfo.Platform == DevicePlatform.Android)
                AppShell.WithTrackPermission = true;
        }

        protected override void OnSleep()
        {
            // Only Android resets the flag here; on iOS the "IosSleep" subscription does it. On
            // other platforms base.OnSleep is not called.
            if (Device.RuntimePlatform == "Android")
            {
                UpdateServiceCalled = false;
                base.OnSleep();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The flag limits the store check to once per foreground period. Repeated resumes
            // without a sleep in between skip it.
            if (!UpdateServiceCalled)
            {
                UpdateServiceCalled = true;

                OpenStore.GetLatestVersion();
            }

            // Sent on every resume, whether or not the version check ran.
            MessagingCenter.Send(this, MessagingCenterKeys.APP_RESUMED);
        }

        private async void TrackPermissionsRequest(string x = null)
        {
            // Null when no platform implementation is registered. In that case nothing happens and
            // WithTrackPermission keeps its current value.
            var appTrackingTransparencyPermission = DependencyService.Get<IAppTrackingTransparencyPermission>();

            if (appTrackingTransparencyPermission != null)
            {
                var cancellationTokenSource = new CancellationTokenSource();

                // Waits three seconds before checking the status.
                await Task.Delay(TimeSpan.FromSeconds(3), cancellationTokenSource.Token);

                var permissionStatus = await appTrackingTransparencyPermission.CheckStatusAsync();
                if (permissionStatus != PermissionStatus.Granted)
                {
                    // The result arrives through the callback rather than as a return value, and
                    // the request is not awaited.
                    appTrackingTransparencyPermission.RequestAsync((s) => OnAppTrackingPermissionStatusChange(s));
                }
                else
                {
                    AppShell.WithTrackPermission = true;
                }
            }
        }

        private void OnAppTrackingPermissionStatusChange(PermissionStatus status)
        {
            // Any status other than Granted, such as Denied, switches tracking off.
            if (status == PermissionStatus.Granted)
            {
                AppShell.WithTrackPermission = true;
            }
            else
            {
                AppShell.WithTrackPermission = false;
            }
        }
        #region Branch
        /// <summary>
        /// Branch hands over the link that opened the app (if any) when its session starts.
        /// </summary>
        public void InitSessionComplete(Dictionary<string, object> data)
        {
            // A new handler is built on each call, using the navigation of whatever MainPage is
            // current at that moment.
            new DeepLinkingHandler(MainPage.Navigation).OnAppLinkRequestAsync(data);
        }

        public void SessionRequestError(BranchError error)
        {
            // Passes Branch's error message and code to the same handler type used for successful
            // links.
            new DeepLinkingHandler(MainPage.Navigation).OnAppLinkRequestError(error.ErrorMessage, error.ErrorCode);
        }

        #endregion Branch

        void OnPageAppearing(object sender, Page e)
        {
            // Writes the full type name of each page that appears to the console.
            Console.WriteLine($"====> Navigate to {e.GetType()}");
        }
    }
}
