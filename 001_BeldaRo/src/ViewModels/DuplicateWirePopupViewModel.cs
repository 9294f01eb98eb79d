/*
 * The constructor puts the beneficiary name into the localized message, sets the question text and
 * wires the two commands. Each command logs an analytics event named TAG plus -Confirm or -Cancel
 * before closing the top popup. Failures are reported to Crashes rather than rethrown.
 */
using System;
using BeldaRo.Localization;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// View model of the warning shown when the backend finds a likely duplicate transfer. Confirm
    /// closes the popup and runs the send action it was given; Cancel only closes it.
    /// </summary>
    public class DuplicateWirePopupViewModel : BaseViewModel
    {
        public static string TAG = "DuplicateWirePopupViewModel";
        private readonly Action<string> action;
        private string message;
        private string question;

        public Command ConfirmCommandExecute { get; }
        public Command CancelCommandExecute { get; }

        public DuplicateWirePopupViewModel(string beneficiaryName, Action<string> action)
        {
            this.action = action;
            Message = string.Format(AppResources.Duplicate_Wire_Alert_Message, beneficiaryName);
            Question = AppResources.Duplicate_Wire_Alert_Question;
            ConfirmCommandExecute = new Command(() => Confirm());
            CancelCommandExecute = new Command(() => Cancel());
        }

        public string Message
        {
            get => message;
            set => SetProperty(ref message, value);
        }

        public string Question
        {
            get => question;
            set => SetProperty(ref question, value);
        }

        private async void Confirm()
        {
            Analytics.TrackEvent(TAG + "-Confirm");
            try
            {
                await PopupNavigation.Instance.PopAsync();
                // The popup is popped before the action runs, and a null action is skipped. An
                // exception from the pop or from the synchronous part of the action lands in the
                // catch, because nothing awaits this async void method.
                action?.Invoke(string.Empty);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async void Cancel()
        {
            Analytics.TrackEvent(TAG + "-Cancel");
            try
            {
                await PopupNavigation.Instance.PopAsync();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
