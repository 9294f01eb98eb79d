/*
 * The platform's installation service supplies the installation id and push channel. The stored
 * user id, the platform number and a language number are sent with them. A token refresh stores
 * the token first and then runs the same registration with the fixed subscription tags.
 */
using System;
using System.Threading.Tasks;
using BeldaRo.Abstractions;
using BeldaRo.Data;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.Services
{
    /// <summary>
    /// Sends the device installation of the platform's IDeviceInstallationService to POST /notifications/api/devices.
    /// </summary>
    public class NotificationRegistrationService : INotificationRegistrationService
    {
        public async Task RegisterDeviceAsync(params string[] tags)
        {
            var deviceService = DependencyService.Get<IDeviceInstallationService>()
                ?? throw new InvalidOperationException("No device installation service is registered");
            var installation = deviceService.GetDeviceInstallation(tags);
            // Every platform other than iOS is sent as Android.
            var typeId = DeviceInfo.Platform == DevicePlatform.iOS ? DevicePlatformId.Ios : DevicePlatformId.Android;

            // Only a stored Language of exactly en-US selects English; any other value, including
            // the en-MX default, selects Spanish. A missing WebAgentUserId is sent as an empty
            // string.
            var response = await RestApiClient.NotificationApiService.registerDevice("YOUR_PUSH_APP_KEY", Preferences.Get("WebAgentUserId", ""),
                (int)typeId, installation.InstallationId, installation.PushChannel, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
            if (response == null || !response.success)
            {
                throw new Exception("Device registration failed");
            }
        }

        /// <summary>
        /// Keeps the new token and registers the device again with it.
        /// </summary>
        public Task RefreshRegistrationAsync(string Token)
        {
            var deviceService = DependencyService.Get<IDeviceInstallationService>();
            if (deviceService != null)
            {
                deviceService.Token = Token;
            }
            // Saved before registering, so the token stays stored even when the registration that
            // follows throws, for example because no device service is registered.
            Preferences.Set("FirebaseToken", Token);
            return RegisterDeviceAsync(Constants.Notifications_SubscriptionTags);
        }
    }
}
