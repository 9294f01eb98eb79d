/*
 * Drives the e-mail step shown before sign in or sign up: the page binds EmailEntry and the four
 * commands, and calls OnAppearing and OnDisappearing, which log analytics events.
 * NextCommandExecute checks the trimmed e-mail locally, saves it and the terms flag in
 * Preferences, then queries UserApiService and pushes the matching page. Back and Close share one
 * handler whose target depends on FromTransferProcess, which the caller sets before use. Failures
 * are reported to Crashes; API errors go to HandleError and other errors may trigger a retry.
 */
using System;
using Acr.UserDialogs;
using BeldaRo.Extensions;
using BeldaRo.Helpers;
using BeldaRo.Localization;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Refit;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using static BeldaRo.Data.RestApiClient;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// View model of the e-mail step of sign in and sign up. Next stores the e-mail under
    /// "tempEmail", asks the backend whether the user exists and opens the password page for a
    /// known user or SignUpPage for a new one.
    /// </summary>
    public class SignInSignUpViewModel : BaseViewModel
    {
        private const string AppToken = "YOUR_APP_TOKEN";
        public static string TAG = "SignInSignUpViewModel";
        private string emailEntry;
        private bool emailEntryHasError;
        private bool fromTransferProcess;

        public Command BackCommand { get; }
        public Command CloseCommand { get; }
        public Command HelpCommand { get; }
        public Command NextCommand { get; }

        public SignInSignUpViewModel()
        {
            BackCommand = new Command(() => BackCommandExecute());
            // Close behaves exactly like Back, so it also restarts the transfer flow when
            // FromTransferProcess is true.
            CloseCommand = new Command(() => BackCommandExecute());
            HelpCommand = new Command(() => HelpCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
        }

        public string EmailEntry
        {
            get => emailEntry;
            set => SetProperty(ref emailEntry, value);
        }

        public bool EmailEntryHasError
        {
            get => emailEntryHasError;
            set => SetProperty(ref emailEntryHasError, value);
        }

        public bool FromTransferProcess
        {
            get => fromTransferProcess;
            set => SetProperty(ref fromTransferProcess, value);
        }

        public void OnAppearing()
        {
            Analytics.TrackEvent(TAG + "-OnAppearing");
            // Clears any loading indicator still showing when the page appears.
            UserDialogs.Instance.HideLoading();
        }

        public void OnDisappearing()
        {
            Analytics.TrackEvent(TAG + "-OnDisappearing");
        }

        /// <summary>
        /// Inside the transfer flow this restarts Send money, otherwise it pops the page.
        /// </summary>
        public async void BackCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-BackCommandExecute");
            try
            {
                if (FromTransferProcess)
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                    // SendMoneyPage is pushed only after the flow reset has completed.
                    await AppShell.resetFlowToSendMoney();
                    await Shell.Current.Navigation.PushAsync(new SendMoneyPage());
                }
                else
                {
                    await Shell.Current.GoToAsync("..");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Runs after either branch and after a caught error, so the indicator shown on the
            // transfer path never stays up.
            UserDialogs.Instance.HideLoading();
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

        /// <summary>
        /// A known user gets the password page without the terms box; a new user must accept the
        /// terms on SignUpPage, so "tempTC" follows whether the account is new.
        /// </summary>
        public async void NextCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-NextCommandExecute");
            var email = EmailEntry?.Trim();
            // A null, empty or whitespace-only entry becomes null or empty after the trim and
            // fails here, as does any text that does not match AppShell.RegExForEmail; no request
            // is sent in that case.
            if (string.IsNullOrEmpty(email) || !email.IsValid(AppShell.RegExForEmail))
            {
                EmailEntryHasError = true;
                await UserDialogs.Instance.AlertAsync(AppResources.SignIn_Wrong_Email, AppResources.Common_ErrorAlert_Title, AppResources.Common_Alert_OkButton);
                return;
            }

            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // Saved before the request, so it holds the e-mail even when the call fails.
                Preferences.Set("tempEmail", email);
                // Only a saved "en-US" selects English; any other value, including the "en-MX"
                // default when nothing is saved, sends Spanish.
                var result = await UserApiService.GetValidateEmail(email, AppToken, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                // A null response counts as a new user, so result == null gives userExists false
                // and tempTC true.
                bool userExists = result != null && result.Exists;
                Preferences.Set("tempTC", !userExists);

                if (userExists)
                {
                    await Navigation.PushAsync(new TimeoutPage(FromTransferProcess, false));
                }
                else
                {
                    await Navigation.PushAsync(new SignUpPage(FromTransferProcess));
                }
            }
            catch (ApiException ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, ex.Content);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
                // When the helper returns true the method runs again from the start, re-checking
                // the entry and resending the request.
                if (await SomethingWentWrongAlertHelper.SomethigWentWrongAlert(ex))
                {
                    NextCommandExecute();
                }
            }
            // Also reached after a successful push, hiding the indicator shown at the start of the
            // request.
            UserDialogs.Instance.HideLoading();
        }
    }
}
