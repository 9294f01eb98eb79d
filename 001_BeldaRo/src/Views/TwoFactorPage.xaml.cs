/*
 * Code-behind for the two-factor sign-in page, which checks the code the user types and styles the
 * entry to match. The constructors give the bound TwoFactorViewModel the page's Navigation, and
 * either can set FromNewVM. An Appearing handler refreshes the localized texts, subscribes to
 * language-change messages, applies iOS safe-area padding and calls the view model's OnAppearing;
 * a Disappearing handler undoes the subscription and calls OnDisappearing. The entry's text and
 * focus handlers share the visibility of IconError as the marker of the error state. The view
 * model's BackCommand carries out back navigation.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using BeldaRo.Controls;
using BeldaRo.Enums;
using BeldaRo.Extensions;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;

namespace BeldaRo.Views
{
    public partial class TwoFactorPage : ContentPage, Interface.IBackPage
    {
        public static string TAG = "TwoFactorPage";
        public TwoFactorPage()
        {
            // The cast on the next lines needs InitializeComponent to leave a TwoFactorViewModel
            // as BindingContext; otherwise `as` yields null and the assignment throws a
            // NullReferenceException.
            Analytics.TrackEvent($"{TAG}-Constructor");
            InitializeComponent();

            AttachEventhandlers();

            (BindingContext as TwoFactorViewModel).Navigation = Navigation;

            // Closes any UserDialogs loading indicator that is still open once the page is built.
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Same as the parameterless constructor, but it also passes fromNewVM to the view model
        /// before the handlers are attached.
        /// </summary>
        public TwoFactorPage(bool fromNewVM = false)
        {
            Analytics.TrackEvent($"{TAG}-Constructor");
            InitializeComponent();
            (BindingContext as TwoFactorViewModel).FromNewVM = fromNewVM;

            AttachEventhandlers();

            (BindingContext as TwoFactorViewModel).Navigation = Navigation;

            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Updates the controls.
        /// </summary>
        /// <param name="s">S.</param>
        private void UpdateControls(object s = null)
        {
            // Runs on every Appearing and on each ChangeLanguage message, so all visible texts
            // follow the current culture of AppResources.
            header.Title = Localization.AppResources.SignIn_TwoFactorAuthTitle;
            codeEntry.Placeholder = Localization.AppResources.SignIn_TwoFactorAuth_CodeEntry_Placeholder;
            ResendLabel.Text = Localization.AppResources.SignIn_TwoFactorAuth_ResendLabel;
            SignInOrSignUpButton.Text = Localization.AppResources.SignIn_TwoFactorAuth_ResendEmailButton;
            // With IsResendBySMS true the label shows the SMS-specific contact text; otherwise it
            // shows the general service-center message.
            ContactServiceLabel.Text = (BindingContext as TwoFactorViewModel).IsResendBySMS ? Localization.AppResources.SignIn_TwoFactorAuth_ContactServiceCenterSMSLabel : Localization.AppResources.ContactServiceCenterMessage;
            DontAskCheck.Text = Localization.AppResources.SignIn_TwoFactorAuth_DontAskAgainCheckBox;
            SkipButton.Text = Localization.AppResources.Common_BackButton;
            NextBtn.Text = Localization.AppResources.Common_NextButton;
            (BindingContext as TwoFactorViewModel).RecipientString = string.Format(Localization.AppResources.TwoFactor_Recipient_Email_Title, Xamarin.Essentials.Preferences.Get("tempEmail", ""));
        }

        /// <summary>
        /// Attaches the eventhandlers.
        /// </summary>
        private void AttachEventhandlers()
        {
          
            Analytics.TrackEvent($"{TAG}-AttachEventHandlers");
           
            // Subscribing here and unsubscribing in Disappearing with the same subscriber key and
            // message keeps language updates limited to the time the page is shown.
            Appearing += (sender, e) =>
            {
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", s =>
                {
                    UpdateControls();
                });
                if (BindingContext is TwoFactorViewModel vm)
                {
                    UpdateControls();
                    // The safe-area flag is read here and on the padding line before
                    // SetUseSafeArea(false) turns it off, so both reads see the value as it was
                    // before.
                    header.UseSafeArea = On<iOS>().UsingSafeArea();
                    // Bottom padding is set only while it is still zero, so later appearances keep
                    // the padding set the first time.
                    if (Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
                    {
                        Padding = new Thickness(0, 0, 0, On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                    }
                    On<iOS>().SetUseSafeArea(false);
                    vm.OnAppearing();
                }
            };
            Disappearing += (sender, e) =>
            {
                MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
                if (BindingContext is TwoFactorViewModel vm)
                {
                    vm.OnDisappearing();
                }
            };
        }

        /// <summary>
        /// Decides among three states. A non-empty code that matches AppShell.RegExFor2FACode gets
        /// a FunGreen border and no error. A non-empty code that does not match shows the error
        /// icon, the error label, the wrong-format message and a Monza border. An empty entry
        /// clears the error and uses RollingStone when unfocused or FunGreen when focused.
        /// </summary>
        private void codeEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-EntryCodeChangedText");
            if (BindingContext is TwoFactorViewModel vm)
            {
                if (!string.IsNullOrEmpty(codeEntry.Text.ToString()))
                {
                    var isNumberCode = codeEntry.Text.IsValid(AppShell.RegExFor2FACode);
                    if (isNumberCode)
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
                        vm.ErrorMessage = Localization.AppResources.TwoFactor_WrongFormat_NumberCode;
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
        /// Colors the border FunGreen only when no error is shown, so a Monza error border stays
        /// while the field has focus.
        /// </summary>
        private void codeEntry_Focused(object sender, FocusEventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-EntryCodeFocused");
            if (BindingContext is TwoFactorViewModel vm)
            {
                if (!IconError.IsVisible)
                {
                    codeEntry.BorderThickness = 2;
                    vm.CodeEntryBorderColor = (Color)Application.Current.Resources["FunGreen"];
                }
            }
        }

        /// <summary>
        /// Resets the border to RollingStone only when no error is shown; an invalid code keeps its
        /// error styling after the field loses focus.
        /// </summary>
        private void codeEntry_Unfocused(object sender, FocusEventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-EntryCodeUnFocused");

            if (BindingContext is TwoFactorViewModel vm)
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
        /// A checked box gets an Apple fill and border; an unchecked one gets a transparent fill
        /// and a SecondaryColor border.
        /// </summary>
        private void CheckBox_CheckChanged(object sender, EventArgs e)
        {
            var checkbox = sender as Plugin.InputKit.Shared.Controls.CheckBox;
            (sender as Plugin.InputKit.Shared.Controls.CheckBox).BoxBackgroundColor = (sender as Plugin.InputKit.Shared.Controls.CheckBox).IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
            checkbox.BorderColor = checkbox.IsChecked ? (Color)Application.Current.Resources["Apple"] : (Color)Application.Current.Resources["SecondaryColor"];
        }

        /// <summary>
        /// Both entries are false for this page.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            return new Dictionary<string, bool>()
            {
                { "defaultGoBack", false },
                { "exceptionGoBack", false }
            };
        }

        /// <summary>
        /// Runs the view model's BackCommand with a null parameter.
        /// </summary>
        public void executeGoBack()
        {
            ((TwoFactorViewModel)BindingContext).BackCommand.Execute(null);
        }
    }
}
