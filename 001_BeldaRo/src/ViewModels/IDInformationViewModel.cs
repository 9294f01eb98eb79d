/*
 * Gives the ID information page two commands: Back pops the current page off the navigation stack,
 * and Help shows a help popup over it. Each action runs inside a try/catch, so a navigation
 * failure goes to crash tracking and the page stays where it is.
 */
using System;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// View model of the page that shows which IDs are accepted; it only goes back or opens help.
    /// </summary>
    public class IDInformationViewModel : BaseViewModel
    {
        /// <summary>
        /// Prefix for analytics event names, giving names such as
        /// "IDInformationViewModel-BackCommandExecute".
        /// </summary>
        public static string TAG = "IDInformationViewModel";

        public Command BackCommand { get; }
        public Command HelpCommand { get; }

        public IDInformationViewModel()
        {
            BackCommand = new Command(() => BackCommandExecute());
            HelpCommand = new Command(() => HelpCommandExecute());
        }

        /// <summary>
        /// The Command starts this without awaiting it, so this catch is the only place a failed
        /// pop is seen.
        /// </summary>
        public async void BackCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-BackCommandExecute");
            try
            {
                await Navigation.PopAsync();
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
