/*
 * Checks the configuration API for the newest mobile version, records the result in GlobalValues,
 * and shows an update popup when needed; it also opens the platform's store page. GetLatestVersion
 * returns at once and does its work on a background task. Its continuation then calls
 * DisplayUpdateVersionModal on the main thread, which reads the GlobalValues fields just set. The
 * preference key UpdateNumberVersion remembers the last optional version announced, so that popup
 * appears once per version.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using BeldaRo.Data;
using Rg.Plugins.Popup.Services;
using BeldaRo.Views.PopUps;
using static BeldaRo.Data.RestApiClient;
using Microsoft.AppCenter.Crashes;
using Refit;

namespace BeldaRo.Helpers
{
    public static class OpenStore
    {
        /// <summary>
        /// Opens the store for update.
        /// </summary>
        /// <returns>The store for update.</returns>
        public static async Task OpenStoreForUpdate()
        {
            // Android gets the Play Store page for this package id; every other platform gets the
            // single fixed App Store page.
            string url = Device.RuntimePlatform == "Android" ? ("https://play.google.com/store/apps/details?id=" + AppInfo.PackageName) : "https://apps.apple.com/us/app/sample-app/id0000000000";

            // If nothing on the device can handle the address, nothing opens and no error is
            // raised.
            bool canOpenStore = await Launcher.CanOpenAsync(url);

            if (canOpenStore)
            {
                await Launcher.OpenAsync(url);
            }
        }

        /// <summary>
        /// Gets the latest version.
        /// </summary>
        public static void GetLatestVersion()
        {

            Task.Run(async () =>
            {
                string currentVersion = VersionTracking.CurrentVersion;
                // Platform code sent to the API: 1 for Android, 2 for anything else.
                var platformType = Device.RuntimePlatform == "Android" ? 1 : 2;
                var partnerId = 1;

                try
                {
                    var response = await ConfigurationApiService.GetLastMobileVersionAvailable(
                        platformType,
                        currentVersion,
                        "YOUR_SUBSCRIPTION_KEY",
                        partnerId);

                    if (response != null)
                    {
                        GlobalValues.UpdateVersionNumber = response.LastVersion;
                        GlobalValues.IsVersionRequired = response.IsRequired;
                        // The release notes are copied into a new list; a null list throws here,
                        // and the generic catch below then marks no update, after the version
                        // fields above are already set.
                        GlobalValues.ReleaseNotes = new System.Collections.Generic.List<Data.Configuration.AppRelease>(response.ReleaseNotes);

                        // This is a plain string comparison, so any textual difference, such as
                        // 1.2 against 1.2.0, flags an update and sends the home badge message.
                        if (currentVersion == response.LastVersion)
                        {
                            GlobalValues.IsUpdateAvailable = false;
                        }
                        else
                        {
                            GlobalValues.IsUpdateAvailable = true;

                            MessagingCenter.Send("badgeIcon", "ChangeIconHome");
                        }
                    }
                    else
                    {
                        GlobalValues.IsUpdateAvailable = false;
                    }
                }
                catch (ApiException ex)
                {
                    GlobalValues.IsUpdateAvailable = false;
                    Crashes.TrackError(ex);
                }
                catch (Exception ex)
                {
                    GlobalValues.IsUpdateAvailable = false;
                    Crashes.TrackError(ex);
                }
            }).ContinueWith(t =>
            {

               // Runs after every outcome, including caught errors; the popup is shown on the
               // main thread.
               MainThread.BeginInvokeOnMainThread(() => DisplayUpdateVersionModal());

            });
        }

        public static async Task DisplayUpdateVersionModal()
        {
            try
            {
                // All three strings must parse as System.Version. If UpdateVersionNumber is
                // missing or malformed, the constructor throws, the catch logs it and no popup is
                // shown.
                var currentVersion = new Version(VersionTracking.CurrentVersion);
                var latestVersion = new Version(GlobalValues.UpdateVersionNumber);
                var localVersion = new Version(Preferences.Get("UpdateNumberVersion",
                                   "0.0"));

                // A required update shows the popup on every call, whatever version is remembered.
                if (GlobalValues.IsVersionRequired)
                {
                    await PopupNavigation
                            .Instance
                            .PushAsync(new UpdateVersionPopup(
                                GlobalValues.IsVersionRequired,
                                GlobalValues.UpdateVersionNumber), false);
                }
                else
                {
                    if (!GlobalValues.IsVersionRequired && latestVersion > currentVersion)
                    {
                        // Example: with current 1.2, latest 1.3 and nothing stored ("0.0"), the
                        // popup shows and "1.3" is stored. The next call finds 1.3 stored and
                        // stays silent until the API reports 1.4.
                        if (localVersion != latestVersion || localVersion.ToString() == "0.0")
                        {
                            string version = System.Convert.ToString(latestVersion);

                            Preferences.Set("UpdateNumberVersion", version);

                            await PopupNavigation.Instance.PushAsync(new UpdateVersionPopup(
                                GlobalValues.IsVersionRequired,
                                GlobalValues.UpdateVersionNumber), false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
