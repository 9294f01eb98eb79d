/*
 * A view model for the notifications page. It exposes a help command that opens HelpPopUp and a
 * back command that shows the loading indicator and goes to the AboutPage route.
 */
using System;

using Acr.UserDialogs;

using BeldaRo.Localization;
using BeldaRo.Views;

using Microsoft.AppCenter.Analytics;

using Xamarin.Essentials;
using Xamarin.Forms;

using global::Xamarin.CommunityToolkit.Extensions;
using BeldaRo.Views.PopUps;
using static BeldaRo.Data.RestApiClient;
using Microsoft.AppCenter.Crashes;
using Plugin.InputKit;

namespace BeldaRo.ViewModels
{
    public class NotificationsViewModel : BaseViewModel
    {
        public static string TAG = "NotificationsViewModel";

        public Command HelpCommand { get; set; }

        public Command BackCommand { get; set; }

        public NotificationsViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());

            BackCommand = new Command(() => BackCommandExecute());
        }
        public async void BackCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            Analytics.TrackEvent(TAG + "-BackCommandExecute");
            // The absolute "//AboutPage" route switches to that root page instead of popping a
            // single level.
            await Shell.Current.GoToAsync("//AboutPage");
        }

        public void HelpCommandExecute()
        {
            try
            {
                // If the popup fails to open, the error is only reported to Crashes and the user
                // sees nothing.
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

    }
}
