/*
 * Sets up the app's Shell: it registers two pushable routes, subscribes to messages that retitle
 * the tabs or force a timeout redirect, and installs the biometric completion command that routes
 * by page name. Static fields hold app-wide validation patterns, layout paddings and flags. Each
 * Shell navigation is first gated by the stored IsInUS preference. When navigation moves to
 * another tab, pages pushed above the current stack's root are removed. The hardware back button
 * is swallowed.
 */
using System;
using System.Linq;
using BeldaRo.Biometrics;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Services;
using BeldaRo.Utils;
using BeldaRo.ViewModels;
using BeldaRo.Views;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo
{
    public partial class AppNewShell : Shell {
        public static string TAG = nameof(AppNewShell);
        public static EstatusConfig StatusStyles = new EstatusConfig();

        public static string RegExForEmail =
            @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";
        /// <summary>
        /// Requires at least one digit, one lowercase and one uppercase letter, 8 to 20 characters
        /// in all; "Abcdefg1" matches, "abcdefg1" does not.
        /// </summary>
        public static string RegExForPassword =
            @"^((?=.*\d)(?=.*[a-z])(?=.*[A-Z]).{8,20})$";

        public static string RegExForPhone = @"^\d{10}$";

        /// <summary>
        /// Exactly six digits, such as "012345".
        /// </summary>
        public static string RegExFor2FACode = "^[0-9]{6,6}$";
        public static int PaddingTopHeader = 35;
        public static int PaddingBottomFooter = 25;
        public static bool SendInProcess = false;
        public static FieldsToShow fieldsToShow = null;
        public static bool ShortCut = false;
        public static bool SummaryEdit = false;
        public static bool AllowNotifications = false;

        public AppNewShell() {

            InitializeComponent();
            Routing.RegisterRoute("TransfersPage", typeof(TransfersPage));
            Routing.RegisterRoute("NewItemPage", typeof(NewItemPage));
            MessagingCenter.Subscribe<OnBoardingPage>(this, "UpdateControls", async s => {
                UpdateControls();
            });
            MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", s => {
                UpdateControls();
            });
            MessagingCenter.Subscribe<string>("Redirect", "RedirectUnAuthorized", s => {
                Redirect();
            });

            // ToUpper makes matching case-insensitive, so "TimeoutPage/True" hits the
            // TIMEOUTPAGE/TRUE case; names not listed do nothing.
            BiometricUtils.FinishCommand = new Command<string>(async pageName => {
                switch (pageName.ToUpper()) {
                    case "ABOUTPAGE":
                        MessagingCenter.Send<string>("ABOUTPAGE","ABOUTPAGE");
                        break;
                    case "TIMEOUTPAGE/TRUE":
                    case "EDITSENDERPHONEFIRSTSTEPPAGE":
                        await Navigation.PushAsync(new RecipientsPage(true, false));
                        break;
                    case "TIMEOUTPAGE/FALSE":
                    case "TWOFACTORPAGE":
                    case "TWOFACTORPAGE/FALSE":
                        await Shell.Current.GoToAsync($@"//AboutPage");
                        break;
                }
            });
        }
        public void UpdateControls(object args = null) {
            HomeTitle.Title = AppResources.Home_Title;
            TransfersTitle.Title = AppResources.Transfers_Title;
            MoreTitle.Title = AppResources.More_Title;
        }
        private async void Redirect(object s = null) {
            // Runs the navigation on the UI thread, so the redirect message may be sent from any
            // thread.
            MainThread.BeginInvokeOnMainThread(async () => {
                await Shell.Current.GoToAsync($"//TimeoutPage?istimeout=true");
            });
            
        }
        protected override void OnNavigating(ShellNavigatingEventArgs args)
        {
            Analytics.TrackEvent(TAG + "-OnNavigating");
            try {
                base.OnNavigating(args);
                // Unless IsInUS is stored as true, every Shell navigation is cancelled, tab
                // switches included.
                if (!Preferences.Get("IsInUS", false)) {
                    args.Cancel();
                    return;
                }
                if (args.Current == null || args.Target == null) return;
                var current = args.Current.Location.OriginalString;
                var target = args.Target.Location.OriginalString;

                // Only absolute routes are compared; relative pushes leave the stack untouched.
                if (!current.StartsWith("//") || !target.StartsWith("//")) return;

                // The first route segment names the tab, so "//AboutPage/Detail" yields
                // "AboutPage".
                var currentTab = current.TrimStart('/').Split('/').First();
                var targetTab = target.TrimStart('/').Split('/').First();

                if (!string.Equals(currentTab, targetTab, StringComparison.OrdinalIgnoreCase)
                    && Navigation.NavigationStack.Count > 1)
                {
                    // Stops above index 0 so the root page stays; removing from the top keeps the
                    // lower indices valid.
                    for (var i = Navigation.NavigationStack.Count - 1; i > 0; i--)
                        Navigation.RemovePage(Navigation.NavigationStack[i]);
                }
            }
            catch (Exception e) {
                Crashes.TrackError(new Exception("Telbedor - Error in AppNewShell -> OnNavigating", e));
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the system back button never pops
            // pages or leaves the app.
            return true;
        }
    }
}
