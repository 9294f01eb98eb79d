/*
 * Developer page for push notifications. When it appears, it shows the stored Firebase token, the
 * web agent user id and the device id. One button registers the device through the resolved
 * registration service. Another sends a test push to this device. Each action shows a loading
 * dialog and hides it when it finishes.
 */
using Microsoft.AppCenter.Crashes;
using System;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.Data;
using BeldaRo.Localization;
using BeldaRo.Services;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Abstractions;
using BeldaRo.Utils;

namespace BeldaRo.Features.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevNotificationsPage : ContentPage
    {
        private readonly INotificationRegistrationService _notificationRegistrationService;
        public DevNotificationsPage()
        {
            InitializeComponent();
            _notificationRegistrationService = ServiceContainer.Resolve<INotificationRegistrationService>();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // The editor is only overwritten when a token is stored. The other two fields are
            // always set, even to empty.
            if (!string.IsNullOrEmpty(Preferences.Get("FirebaseToken", "")))
            {
                this.fcmEditor.Text = Preferences.Get("FirebaseToken", "");
            }
            this.webIdEntry.Text = Preferences.Get("WebAgentUserId", "");
            this.deviceIdEntry.Text = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
        }

        private void registerButton_Clicked(object sender, EventArgs e)
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            // The continuation may run off the UI thread, so ShowAlert switches to the main thread
            // before it touches dialogs.
            _notificationRegistrationService.RegisterDeviceAsync().ContinueWith((task) =>
            {
                ShowAlert(task.IsFaulted ? task.Exception.Message : "Device registered");
            });
        }

        private void ShowAlert(string message)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Hiding the loader here closes it after both success and failure.
                UserDialogs.Instance.HideLoading();
                DisplayAlert("Push Dev", message, "OK").ContinueWith((task) => { if (task.IsFaulted) throw task.Exception; });
            });
        }

        private async void sendNotificationBtn_Clicked(object sender, EventArgs e)
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

            try
            {
                // The last argument is 1 only when the stored Language is exactly en-US. It is 2
                // otherwise, including for the en-MX default.
                var response = await NotificationApiService.singlePushNotification("YOUR_PUSH_APP_KEY", Plugin.DeviceInfo.CrossDeviceInfo.Current.Id, this.MsgBodyEntry.Text, this.MsgTitleEntry.Text, Preferences.Get("Language", "en-MX").Equals("en-US") ? 1 : 2);
                // A null response or a false status goes to the shared error handler, with the
                // message when there is one.
                if (response == null || !response.status)
                {
                    await Utils.HandleError.GetErrors(this.Navigation, response?.message);
                    return;
                }
                await UserDialogs.Instance.AlertAsync("Notification sended", "Successfull", "Ok");

            }
            catch (Refit.ApiException apiEx)
            {
                // API errors also pass their response body to the error handler. Other exceptions
                // are only reported to App Center.
                Crashes.TrackError(apiEx);
                await Utils.HandleError.GetErrors(this.Navigation, apiEx.Content);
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
    }
}
