/*
 * Code-behind for a page in the sender phone editing flow. The page shows a verification-code
 * entry, checks it against a regex as the user types, and pushes the resulting border color and
 * error state into its view model. The constructor attaches lifecycle handlers, then gives the
 * view model its mode flag, navigation and the current sender. On each appearance the page
 * subscribes to language changes, refreshes localized text, configures the header and iOS padding,
 * and calls the view model's OnAppearing. Disappearing removes that subscription, and back
 * navigation goes to the view model's BackCommand.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.ViewModels;
using BeldaRo.Localization;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using BeldaRo.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using BeldaRo.Data;
using BeldaRo.Data.Senders.ProfileOutput;
using BeldaRo.Controls;
using BeldaRo.Views.Interface;
using Plugin.DeviceInfo;
using BeldaRo.CustomForms;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditSenderPhoneFirstStepPage : ContentPage, IBackPage
    {
        /// <summary>
        /// FromMore decides the page's mode: it picks an arrow icon instead of a close icon here,
        /// and later the title and whether step progress is shown. The casts after
        /// InitializeComponent need BindingContext to already be an
        /// EditSenderPhoneFirstStepViewModel. Any exception, including a failed cast, is sent to
        /// App Center Crashes and swallowed, so the page may stay partly set up.
        /// </summary>
        public EditSenderPhoneFirstStepPage(ProfileOutput currentSender = null, bool FromMore = false)
        {
            try
            {
                Analytics.TrackEvent(TAG + "-Constructor");
                InitializeComponent();
                AttachEventhandlers();
                ((EditSenderPhoneFirstStepViewModel)BindingContext).FromMore = FromMore;
                ((EditSenderPhoneFirstStepViewModel)BindingContext).Navigation = Navigation;
                ((EditSenderPhoneFirstStepViewModel)BindingContext).LoadReceiverDetails(currentSender);
                header.Image = FromMore ? "ic_arrow_left.png" : "ic_close.png";
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
                string message = exc.Message;
            }
        }

        /// <summary>
        /// Runs on every appearance and on every ChangeLanguage message, so an open page picks up a
        /// new language at once. The parameter is ignored.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            header.Title = ((EditSenderPhoneFirstStepViewModel)BindingContext).FromMore ? AppResources.Edit_SenderPhone_FS_Title : AppResources.SignIn_Sender_Title;
            L1.Text = AppResources.Edit_SenderPhone_FS_warning;
            codeEntry.Placeholder = AppResources.SignIn_TwoFactorAuth_CodeEntry_Placeholder;
            ResendLabel.Text = AppResources.SignIn_TwoFactorAuth_ResendLabel;
            EmailButton.Text = AppResources.SignIn_TwoFactorAuth_ResendEmailButton;
            contactlabel.Text = ((EditSenderPhoneFirstStepViewModel)BindingContext).IsResendBySMS ? AppResources.SignIn_TwoFactorAuth_ContactServiceCenterSMSLabel : AppResources.ContactServiceCenterMessage;
            dontaskcheck.Text = AppResources.SignIn_TwoFactorAuth_DontAskAgainCheckBox;
            SkipButton.Text = AppResources.Common_BackButton;
            NextBtn2.Text = NextBtn.Text = AppResources.Common_NextButton;
            if (!((EditSenderPhoneFirstStepViewModel)BindingContext).IsResendBySMS)
            {
                ((EditSenderPhoneFirstStepViewModel)BindingContext).RecipientString = string.Format(AppResources.TwoFactor_Recipient_Email_Title, Preferences.Get("tempEmail", ""));
            }
            else
            {
                // A non-empty "tempPhone2" preference replaces the sender's phone before masking.
                // Only the last four characters are shown, so "0712345678" becomes "****** 5678".
                // Substring needs at least four characters.
                if (!string.IsNullOrEmpty(Preferences.Get("tempPhone2", "")))
                    ((EditSenderPhoneFirstStepViewModel)BindingContext).CurrentSender.Phone = Preferences.Get("tempPhone2", ((EditSenderPhoneFirstStepViewModel)BindingContext).CurrentSender.Phone);
                ((EditSenderPhoneFirstStepViewModel)BindingContext).RecipientString = string.Format(AppResources.TwoFactor_Recipient_Phone_Title, "****** " + ((EditSenderPhoneFirstStepViewModel)BindingContext).CurrentSender.Phone.Substring(((EditSenderPhoneFirstStepViewModel)BindingContext).CurrentSender.Phone.Length - 4));
            }
        }

        private void AttachEventhandlers()
        {
            Analytics.TrackEvent(TAG + "-AttachEventHandlers");
            // Subscribing here and unsubscribing in Disappearing limits language refreshes to the
            // time the page is on screen.
            Appearing += (object sender, EventArgs e) =>
            {
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });
                if (BindingContext is EditSenderPhoneFirstStepViewModel vm)
                {
                    try
                    {
                        UpdateControls();
                        // The page's iOS safe-area flag is read into the header before it is
                        // turned off below, so the header and the bottom padding handle the insets
                        // instead of the page.
                        header.UseSafeArea = On<iOS>().UsingSafeArea();
                        // The bottom-zero check keeps the footer padding from being replaced again
                        // when the page reappears.
                        if (Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
                            Padding = new Thickness(0, 0, 0, On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                        On<iOS>().SetUseSafeArea(false);
                        header.Title = ((EditSenderPhoneFirstStepViewModel)BindingContext).FromMore ? AppResources.Edit_SenderPhone_FS_Title : AppResources.SignIn_Sender_Title;
                        // Progress is shown only outside the FromMore mode, and this page is
                        // marked as step 2.
                        header.ShowsProgress = !((EditSenderPhoneFirstStepViewModel)BindingContext).FromMore;
                        header.CurrentStep = 2;
                        vm.OnAppearing();
                    }
                    catch (Exception exc)
                    {
                        Crashes.TrackError(exc);
                        string message = exc.Message;
                    }
                }
            };
            Disappearing += (object sender, EventArgs e) =>
            {
                MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
                if (BindingContext is EditSenderPhoneFirstStepViewModel vm)
                {
                    vm.OnDisappearing();
                }
            };
        }

        /// <summary>
        /// Three cases. Non-empty text matching AppShell.RegExFor2FACode hides the error and uses
        /// the FunGreen border. Non-empty text that does not match shows the wrong-format message
        /// with the Monza border. Empty text clears the error and uses FunGreen while focused,
        /// RollingStone otherwise. Thickness is always 2.
        /// </summary>
        private void codeEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Analytics.TrackEvent(TAG + "-EntryCodeChangedText");
            if (BindingContext is EditSenderPhoneFirstStepViewModel vm)
            {
                if (!string.IsNullOrEmpty(codeEntry.Text.ToString()))
                {
                    if (codeEntry.Text.IsValid(AppShell.RegExFor2FACode))
                    {
                        IconError.IsVisible = false;
                        vm.CodeEntryHasError = false;
                        codeEntry.BorderThickness = 2;
                        vm.CodeEntryBorderColor = (Color)Application.Current.Resources["FunGreen"];
                        ErrorLabel.IsVisible = false;
                    }
                    else
                    {
                        ErrorLabel.IsVisible = true;
                        vm.CodeEntryHasError = true;
                        vm.ErrorMessage = AppResources.TwoFactor_WrongFormat_NumberCode;
                        IconError.IsVisible = true;
                        codeEntry.BorderThickness = 2;
                        vm.CodeEntryBorderColor = (Color)Application.Current.Resources["Monza"];
                    }
                }
                else
                {
                    IconError.IsVisible = false;
                    ErrorLabel.IsVisible = false;
                    vm.CodeEntryHasError = false;
                    codeEntry.BorderThickness = 2;
                    if (!codeEntry.IsFocused)
                        vm.CodeEntryBorderColor = (Color)Application.Current.Resources["RollingStone"];
                    else
                        vm.CodeEntryBorderColor = (Color)Application.Current.Resources["FunGreen"];
                }
            }
        }

        /// <summary>
        /// The check on the error icon keeps a red error border from being replaced by green when
        /// the entry gains focus.
        /// </summary>
        private void codeEntry_Focused(object sender, FocusEventArgs e)
        {
            Analytics.TrackEvent(TAG + "-EntryCodeFocused");
            if (BindingContext is EditSenderPhoneFirstStepViewModel vm)
            {
                if (!IconError.IsVisible)
                {
                    codeEntry.BorderThickness = 2;
                    vm.CodeEntryBorderColor = (Color)Application.Current.Resources["FunGreen"];
                }
            }
        }

        /// <summary>
        /// On losing focus the border goes back to RollingStone only when no error is shown, so an
        /// invalid code keeps its error state.
        /// </summary>
        private void codeEntry_Unfocused(object sender, FocusEventArgs e)
        {
            Analytics.TrackEvent(TAG + "-EntryCodeUnFocused");
            if (BindingContext is EditSenderPhoneFirstStepViewModel vm)
            {
                if (!IconError.IsVisible)
                {
                    IconError.IsVisible = false;
                    ErrorLabel.IsVisible = false;
                    codeEntry.BorderThickness = 2;
                    vm.CodeEntryBorderColor = (Color)Application.Current.Resources["RollingStone"];
                }
            }
        }

        /// <summary>
        /// A checked box is filled and outlined with the Apple resource color. An unchecked box is
        /// transparent with the SecondaryColor border.
        /// </summary>
        void CheckBox_CheckChanged(object sender, EventArgs e)
        {
            var checkbox = sender as Plugin.InputKit.Shared.Controls.CheckBox;
            (sender as Plugin.InputKit.Shared.Controls.CheckBox).BoxBackgroundColor = (sender as Plugin.InputKit.Shared.Controls.CheckBox).IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
            checkbox.BorderColor = checkbox.IsChecked ? (Color)Application.Current.Resources["Apple"] : (Color)Application.Current.Resources["SecondaryColor"];
        }

        /// <summary>
        /// Each call returns a new dictionary with both defaultGoBack and exceptionGoBack set to
        /// false.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            return new Dictionary<string, bool>() { { "defaultGoBack", false }, { "exceptionGoBack", false } };
        }
        /// <summary>
        /// Passes a null parameter to the view model's BackCommand. It throws if BindingContext is
        /// not the expected view model.
        /// </summary>
        public void executeGoBack()
        {
            ((EditSenderPhoneFirstStepViewModel)BindingContext).BackCommand.Execute(null);
        }
    }
}
