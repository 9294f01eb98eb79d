/*
 * Drives the location screen from two inputs: the device's GPS service state, read through
 * IGpsDependencyService, and the app's location-when-in-use permission. OnAppearing and
 * NextCommand both refresh the state with UpdateGpsState, so the button changes after a return
 * from the settings. NextCommand then sends the user to turn the service on, to grant the
 * permission, or on to the //AboutPage route. Skip goes to the same route without location.
 */
using System;
using BeldaRo.Controls;
using BeldaRo.DependencyServices;
using BeldaRo.Localization;
using BeldaRo.Platform;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// View model of the location gate. The button follows the device's GPS service: while it is
    /// off the button opens the location settings and Skip is offered; while it is on the button
    /// asks for the location permission and goes on to Home.
    /// </summary>
    public class GPSViewModel : BaseViewModel
    {
        /// <summary>
        /// Prefix for the analytics event names.
        /// </summary>
        public static string TAG = "GPSViewModel";
        private bool isGpsEnabled;
        private string buttonText;
        /// <summary>
        /// Starts green, and UpdateGpsState always sets it to green again.
        /// </summary>
        private ButtonBackgroundSetting buttonBackgroundSetting = ButtonBackgroundSetting.Green;
        private string icon = "ic_location";
        private Color iconColor;
        private Color textColorInformation;

        public Command HelpCommand { get; }
        public Command LegalNoticeCommand { get; }
        public Command NextCommand { get; }
        public Command NotificationsCommand { get; }
        public Command SkipCommand { get; }

        public GPSViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            LegalNoticeCommand = new Command(() => LegalNoticeCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            NotificationsCommand = new Command(() => NotificationsCommandExecute());
            SkipCommand = new Command(() => SkipCommandExecute());
        }

        public bool IsGpsEnabled
        {
            get => isGpsEnabled;
            set => SetProperty(ref isGpsEnabled, value);
        }

        public string ButtonText
        {
            get => buttonText;
            set => SetProperty(ref buttonText, value);
        }

        public ButtonBackgroundSetting ButtonBackgroundSetting
        {
            get => buttonBackgroundSetting;
            set => SetProperty(ref buttonBackgroundSetting, value);
        }

        public string Icon
        {
            get => icon;
            set => SetProperty(ref icon, value);
        }

        public Color IconColor
        {
            get => iconColor;
            set => SetProperty(ref iconColor, value);
        }

        public Color TextColorInformation
        {
            get => textColorInformation;
            set => SetProperty(ref textColorInformation, value);
        }

        public void OnAppearing()
        {
            Analytics.TrackEvent(TAG + "-OnAppearing");
            try
            {
                // Sets the status bar style for this screen. A failure is logged and does not stop
                // the GPS refresh that follows.
                DependencyService.Get<IDeviceStatusBarService>().SetColorFontStatusBar(StatusBarColor.White);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            UpdateGpsState();
        }

        /// <summary>
        /// Reads the GPS service state and sets the button text, icon colour and Skip visibility
        /// from it.
        /// </summary>
        private void UpdateGpsState()
        {
            try
            {
                // A failing platform call counts as GPS off, so the button leads to the settings.
                IsGpsEnabled = DependencyService.Get<IGpsDependencyService>().IsGpsEnable();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsGpsEnabled = false;
            }
            // The button label follows the service state: the enable-location label while it is
            // off, another label while it is on.
            ButtonText = IsGpsEnabled ? AppResources.UnhandledError_Stay_Label : AppResources.GPS_Enalbe_Location_Service;
            ButtonBackgroundSetting = ButtonBackgroundSetting.Green;
            // Colours come from the application resources: "FunGreen" when the service is on,
            // "Monza" when it is off. The information text is always "CharcoalGray".
            IconColor = (Color)Application.Current.Resources[IsGpsEnabled ? "FunGreen" : "Monza"];
            TextColorInformation = (Color)Application.Current.Resources["CharcoalGray"];
        }

        /// <summary>
        /// GPS off: opens the location settings (written steps on iOS). GPS on: asks for the
        /// permission, opens the app settings when it stays denied, else goes to Home.
        /// </summary>
        public async void NextCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-NextCommandExecute");
            try
            {
                // Reads the service again first, so a change made in the settings since the page
                // appeared is taken into account.
                UpdateGpsState();
                if (!IsGpsEnabled)
                {
                    // On iOS an alert gives the steps, formatted with two line breaks. Elsewhere
                    // the platform service opens the location settings.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        var message = string.Format(AppResources.Home_EnableLocation_Settings, Environment.NewLine, Environment.NewLine);
                        await Application.Current.MainPage.DisplayAlert(AppResources.Common_ErrorAlert_Title, message, AppResources.Common_Alert_OkButton);
                    }
                    else
                    {
                        DependencyService.Get<IGpsDependencyService>().OpenSettings();
                    }
                    return;
                }

                // Asks only when the permission is not already granted, then checks the result
                // again.
                var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                }
                if (status != PermissionStatus.Granted)
                {
                    // If it is still denied, opens this app's settings page, through
                    // AppInfo.ShowSettingsUI on iOS and the platform service elsewhere, and stays
                    // on this page.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        AppInfo.ShowSettingsUI();
                    }
                    else
                    {
                        DependencyService.Get<IGpsDependencyService>().OpenApplicationSetting();
                    }
                    return;
                }

                // An absolute Shell route, so the navigation stack is replaced instead of having a
                // page pushed on it.
                await Shell.Current.GoToAsync("//AboutPage");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Goes to Home without location and stops showing this page on later starts.
        /// </summary>
        public async void SkipCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-SkipCommandExecute");
            try
            {
                // Saved before navigating, so the choice is kept even if the navigation fails.
                Preferences.Set("ShowGpsScreen", false);
                await Shell.Current.GoToAsync("//AboutPage");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void LegalNoticeCommandExecute()
        {
            try
            {
                // Opens the legal notices in the system-preferred browser: the English page only
                // when Language is "en-US", the Spanish page otherwise.
                await Browser.OpenAsync(Preferences.Get("Language", "en-MX") == "en-US" ? "https://www.sendmoney.example/about-us/legal-notices" : "https://www.sendmoney.example/es/about-us/legal-notices", BrowserLaunchMode.SystemPreferred);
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
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
