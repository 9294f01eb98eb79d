/*
 * Code-behind for a password-reset page where the user enters a verification code sent by email or
 * SMS. The constructor copies its FromMore flag and the page's Navigation into the
 * ResetPasswordViewModel, which drives the page. Each time the page appears, it subscribes to
 * language-change messages, refreshes localized texts, sets up iOS safe-area padding and calls the
 * view model's OnAppearing. When the page disappears, it unsubscribes and calls OnDisappearing.
 * Text and focus handlers keep the code entry's border colour and error visuals in step with the
 * view model.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BeldaRo.CustomForms;
using BeldaRo.Extensions;
using BeldaRo.Services;
using BeldaRo.ViewModels;

using Microsoft.AppCenter.Analytics;
using BeldaRo.Enums;
using BeldaRo.Views.Interface;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPasswordPage:ContentPage,IBackPage
    {
        public static string TAG = "ResetPasswordPage";
        /// <summary>
        /// FromMore shows the SMS resend button and is also stored on the view model. Every cast
        /// here needs BindingContext to already be a ResetPasswordViewModel once
        /// InitializeComponent returns. Otherwise `as` yields null and the assignment throws.
        /// </summary>
        public ResetPasswordPage(bool FromMore = false)
        {
            Analytics.TrackEvent(TAG + "-Constructor");
            InitializeComponent();
            (BindingContext as ResetPasswordViewModel).ShowSmsButton = FromMore ? true : false ;
            AttachEventhandlers();
            (BindingContext as ResetPasswordViewModel).FromMore = FromMore;

            (BindingContext as ResetPasswordViewModel).Navigation = this.Navigation;

        }


        /// <summary>
        /// Reapplies every localized string, so it works both on first appearance and after a
        /// language change. The second block overwrites contactlabel with the same choice as the
        /// if/else above. It also picks texts that the view model exposes through bindings.
        /// </summary>
        void UpdateControls(object s = null)
        {
            header.Title = Localization.AppResources.Reset_Password_Title;

            codeEntry.Placeholder = Localization.AppResources.SignIn_TwoFactorAuth_CodeEntry_Placeholder;
            ResendLabel.Text = Localization.AppResources.SignIn_TwoFactorAuth_ResendLabel;
            SignInOrSignUpButton.Text = Localization.AppResources.SignIn_TwoFactorAuth_ResendEmailButton;
            SmsButton.Text = Localization.AppResources.SignIn_TwoFactorAuth_ResendSmsButton;
            SkipButton.Text = Localization.AppResources.Common_BackButton;
            NextBtn.Text = Localization.AppResources.Common_NextButton;
            ErrorLabel.Text = Localization.AppResources.TwoFactor_WrongFormat_NumberCode;
            if ((BindingContext as ResetPasswordViewModel).IsResendBySMS)
            {
                contactlabel.Text = Localization.AppResources.SignIn_TwoFactorAuth_ContactServiceCenterSMSLabel;
            }
            else
            {
                contactlabel.Text = Localization.AppResources.ContactServiceCenterMessage;
            }

            if (this.BindingContext is ResetPasswordViewModel resetPasswordViewModel)
            {
                contactlabel.Text = resetPasswordViewModel.IsResendBySMS
                    ? Localization.AppResources.SignIn_TwoFactorAuth_ContactServiceCenterSMSLabel
                    : Localization.AppResources.ContactServiceCenterMessage;
                // Once a code has been sent, a rejected entry is reported as a wrong code; before
                // that, as a format error.
                resetPasswordViewModel.ErrorMessage = resetPasswordViewModel.CodeSended ? Localization.AppResources.TwoFactor_Wrong_NumberCode : Localization.AppResources.TwoFactor_WrongFormat_NumberCode;

                resetPasswordViewModel.RecipientString = resetPasswordViewModel.IsResendBySMS ? Localization.AppResources.TwoFactor_Recipient_Phone_Title : Localization.AppResources.TwoFactor_Recipient_Email_Title;
            }

        }

       

        private void AttachEventhandlers ()
        {
            Analytics.TrackEvent(TAG + "-AttachEventHandlers");
            // Subscribing here and unsubscribing in Disappearing limits language updates to the
            // time the page is on screen.
            this.Appearing += (sender, e) => {

                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", ((s) =>
                {
                    UpdateControls();
                }));

                if (this.BindingContext is ResetPasswordViewModel resetPasswordViewModel)
                {
                    this.UpdateControls();
                    header.UseSafeArea = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>());


                    // The zero check stops the bottom footer padding from being reset on later
                    // appearances or on other platforms. When safe area is on, the inset comes
                    // from AppShell.PaddingBottomFooter.
                    if (this.Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
                    {
                        this.Padding = new Thickness(0, 0, 0, Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>()) ? AppShell.PaddingBottomFooter : 0);

                    }


                    Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
                    resetPasswordViewModel.OnAppearing();
                }

            };

            this.Disappearing += (sender, e) => {

                MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");

                if (this.BindingContext is ResetPasswordViewModel resetPasswordViewModel)
                {
                    resetPasswordViewModel.OnDisappearing();
                }

            };


        }




        /// <summary>
        /// Any edit clears CodeSended, so a wrong-code state from an earlier attempt no longer
        /// applies. There are three outcomes: non-empty text matching AppShell.RegExFor2FACode
        /// gives a green border with no error; non-empty text that fails gives a red border, the
        /// error icon and label, and the format message; empty text hides all errors and shows a
        /// neutral border, or green while focused.
        /// </summary>
        private void codeEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Analytics.TrackEvent(TAG + "-EntryCodeChangedText");
            if (BindingContext is ResetPasswordViewModel resetPasswordViewModel)
            {
                resetPasswordViewModel.CodeSended = false;
                if (!string.IsNullOrEmpty(codeEntry.Text.ToString()))
                {
                    if (codeEntry.Text.IsValid(AppShell.RegExFor2FACode))
                    {
                        IconError.IsVisible = false;
                        resetPasswordViewModel.CodeEntryHasError = false;
                        codeEntry.BorderThickness = 2;
                        resetPasswordViewModel.CodeEntryBorderColor = (Color)Application.Current.Resources["FunGreen"];
                        ErrorLabel.IsVisible = false;
                    }
                    else
                    {
                        ErrorLabel.IsVisible = true;
                        resetPasswordViewModel.CodeEntryHasError = true;
                        resetPasswordViewModel.ErrorMessage = Localization.AppResources.TwoFactor_WrongFormat_NumberCode;
                        IconError.IsVisible = true;
                        codeEntry.BorderThickness = 2;
                        resetPasswordViewModel.CodeEntryBorderColor = (Color)Application.Current.Resources["Monza"];
                    }
                }
                else
                {
                    IconError.IsVisible = false;
                    ErrorLabel.IsVisible = false;
                    resetPasswordViewModel.CodeEntryHasError = false;
                    codeEntry.BorderThickness = 2;
                    if (!codeEntry.IsFocused)
                    {
                        resetPasswordViewModel.CodeEntryBorderColor = (Color)Application.Current.Resources["RollingStone"];
                    }
                    else {
                        resetPasswordViewModel.CodeEntryBorderColor = (Color)Application.Current.Resources["FunGreen"];
                    }
                }
            }
        }

        /// <summary>
        /// The error icon acts as a guard so that focusing never replaces a red error border with
        /// green.
        /// </summary>
        private void codeEntry_Focused(object sender, FocusEventArgs e)
        {
            Analytics.TrackEvent(TAG + "-EntryCodeFocused");
            if (BindingContext is ResetPasswordViewModel resetPasswordViewModel && !IconError.IsVisible)
            {
                codeEntry.BorderThickness = 2;
                resetPasswordViewModel.CodeEntryBorderColor = (Color)Application.Current.Resources["FunGreen"];
            }
        }

        /// <summary>
        /// With no error showing, leaving the field restores the neutral border. An error stays
        /// visible after focus is lost.
        /// </summary>
        private void codeEntry_Unfocused(object sender, FocusEventArgs e)
        {
            Analytics.TrackEvent(TAG + "-EntryCodeUnFocused");
            if (BindingContext is ResetPasswordViewModel resetPasswordViewModel && !IconError.IsVisible)
            {
                IconError.IsVisible = false;
                ErrorLabel.IsVisible = false;
                codeEntry.BorderThickness = 2;
                resetPasswordViewModel.CodeEntryBorderColor = (Color)Application.Current.Resources["RollingStone"];
            }
        }


        /// <summary>
        /// A checked box fills with the Apple resource colour; an unchecked one becomes
        /// transparent.
        /// </summary>
        void CheckBox_CheckChanged(object sender, EventArgs e)
        {
            (sender as Plugin.InputKit.Shared.Controls.CheckBox).BoxBackgroundColor = (sender as Plugin.InputKit.Shared.Controls.CheckBox).IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
        }

        /// <summary>
        /// Both flags are reported as false to the IBackPage caller.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            return new Dictionary<string, bool>()
            {
                {"defaultGoBack", false }, { "exceptionGoBack", false }
            };
        }

        /// <summary>
        /// Back navigation goes through the view model's BackCommand instead of popping the page
        /// directly.
        /// </summary>
        public void executeGoBack()
        {
            (this.BindingContext as ResetPasswordViewModel).BackCommand.Execute(null);
        }
    }

}
