/*
 * Backs a page that offers only a help popup and back navigation; its appearing and disappearing
 * hooks do nothing.
 */
using System;
using Acr.UserDialogs;
using BeldaRo.Localization;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    public class RoutingNumberViewModel : BaseViewModel
    {
        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }

        /// <summary>
        /// Both commands run their handlers with no can-execute check.
        /// </summary>
        public RoutingNumberViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
        }

        public async void OnAppearing()
        {
        }

        public void OnDisappearing()
        {
        }

        public async void BackCommandExecute()
        {
            // Pops one level through Shell's relative route "..".
            await Shell.Current.GoToAsync("..");
        }

        public void HelpCommandExecute()
        {
            // A failure to show the popup is reported to crash tracking instead of being thrown.
            try
            {
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
    }
}
