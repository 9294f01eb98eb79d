/*
 * Backs a screen with two actions: a help command that shows HelpPopUp through Navigation and a
 * back command that pops one Shell level with "..".
 */
using Microsoft.AppCenter.Crashes;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    public class BranchioViewModel : BaseViewModel
    {
        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public BranchioViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
        }
        public void HelpCommandExecute()
        {

            try
            {
                Navigation.ShowPopup(new BeldaRo.Views.PopUps.HelpPopUp());

            }
            catch (Exception ex)
            {
                // Errors from showing the popup are reported to App Center rather than thrown out
                // of the command.
                Crashes.TrackError(ex);
            }


        }
        public async void BackCommandExecute()
        {
            await Shell.Current.GoToAsync("..");
        }
    }

}
