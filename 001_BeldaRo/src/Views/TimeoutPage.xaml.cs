/*
 * Code-behind for a sign-in page that asks for the password again and can show a session-expired
 * alert, an agreement checkbox and a Next button. Both constructors create a TimeoutViewModel as
 * the binding context and then call LoadControls, which sets what is visible. Localized texts are
 * applied on each Appearing event and whenever a "ChangeLanguage" message arrives. ValidateFields
 * enables Next only for a non-blank password and, when the agreement section is visible, a checked
 * accept box. Back navigation through the IBackPage members is handed to the view model's
 * BackCommand.
 */
using BeldaRo.ViewModels;
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using BeldaRo.Services;
using BeldaRo.Views.Interface;
using BeldaRo.Localization;
using Plugin.Multilingual;
using BeldaRo.CustomForms;
using BeldaRo.Controls;

namespace BeldaRo.Views
{
    public partial class TimeoutPage : ContentPage, IBackPage
    {
        /// <summary>
        /// Write-only property: the value is URI-unescaped, then parsed as a bool, so "True" gives
        /// true. A null or unparsable value is reported to Crashes and treated as false, and
        /// LoadControls runs in every case.
        /// </summary>
        public string IsTimeout
        {
            set
            {
                bool _isTimeout = false;
                try
                {
                    _isTimeout = bool.Parse(Uri.UnescapeDataString(value));
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
                LoadControls(_isTimeout);
            }
        }

        /// <summary>
        /// The BindingContext must already be a TimeoutViewModel because of the cast. Only the
        /// alert, the separator and the view model flag depend on isTimeout; both branches read
        /// AgreementStack visibility from the "tempTC" preference, which defaults to false.
        /// </summary>
        private void LoadControls(bool isTimeout)
        {
            Analytics.TrackEvent(TAG + "-LoadControls");
            if (!isTimeout)
            {
                ((TimeoutViewModel)BindingContext).IsTimeoutVM = false;
                TimeOutAlert.IsVisible = false;
                separatorBox.IsVisible = false;
                AgreementStack.IsVisible = Preferences.Get("tempTC", false);
            }
            else
            {
                ((TimeoutViewModel)BindingContext).IsTimeoutVM = true;
                TimeOutAlert.IsVisible = true;
                separatorBox.IsVisible = true;
                AgreementStack.IsVisible = Preferences.Get("tempTC", false);
            }
        }

        /// <summary>
        /// The order matters: InitializeComponent must create the named controls before they are
        /// touched, and BindingContext must be set before LoadControls casts it. This constructor
        /// subscribes to ChangeLanguage only through the Appearing handler.
        /// </summary>
        public TimeoutPage()
        {   
            Analytics.TrackEvent(TAG + "-Constructor");
            InitializeComponent();
            BindingContext = new TimeoutViewModel();
            LoadControls(false);
            AttachEventhandlers();
            AgreementStack.IsVisible = Preferences.Get("tempTC", false);
            ((TimeoutViewModel)BindingContext).FromTransferProcess = false;
            ((TimeoutViewModel)BindingContext).Navigation = Navigation;
            GetPasswordValidation();
            // Next stays disabled until ValidateFields runs, which happens when the password entry
            // loses focus or the agreement box changes.
            NextBtn.IsEnabled = false;
        }

        /// <summary>
        /// Here the separator visibility that LoadControls set is overridden. With isTimeOut true
        /// and fromTransferProcess true, the alert is shown but the separator is hidden.
        /// </summary>
        public TimeoutPage(bool? fromTransferProcess = false, bool isTimeOut = false)
        {   
            Analytics.TrackEvent(TAG + "-Constructor");
            InitializeComponent();
            BindingContext = new TimeoutViewModel();
            LoadControls(isTimeOut);
            AttachEventhandlers();
            AgreementStack.IsVisible = Preferences.Get("tempTC", false);
            ((TimeoutViewModel)BindingContext).FromTransferProcess = (bool)fromTransferProcess;
            separatorBox.IsVisible = !((TimeoutViewModel)BindingContext).FromTransferProcess;
            ((TimeoutViewModel)BindingContext).Navigation = Navigation;
            // This subscription shares its sender type and message key with the one made in
            // Appearing, and Disappearing removes subscriptions by that same pair.
            MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", s =>
            {
                UpdateControls();
            });
            GetPasswordValidation();
            NextBtn.IsEnabled = false;
        }

        private void AttachEventhandlers()
        {
            Analytics.TrackEvent(TAG + "-AttachEventHandlers");
            // Texts are refreshed on every appearance, and the password is masked again because
            // Disappearing sets IsPassword to false.
            Appearing += (sender, e) =>
            {
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", s =>
                {
                    UpdateControls();
                });
                UpdateControls();
                passwordEntry.IsPassword = true;

                if (BindingContext is TimeoutViewModel vm)
                {
                    header.UseSafeArea = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>());

                    var currentPadding = this.Padding;
                    // The footer padding is added only on iOS, only when the bottom padding is
                    // still zero, and only if the safe area was on when this line runs.
                    if (currentPadding.Bottom == 0 && (Device.RuntimePlatform == Device.iOS))
                    {
                        Padding = new Thickness(0, 0, 0, Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>()) ? AppShell.PaddingBottomFooter : 0);
                    }

                    Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);

                    vm.OnAppearing();
                }
            };

            // The show-password box and the accept-box fill are reset so the page looks unchecked
            // the next time it opens.
            Disappearing += (sender, e) =>
            {
                MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
                if (BindingContext is TimeoutViewModel vm)
                {
                    showpasslabel.IsChecked = false;
                    showpasslabel.BoxBackgroundColor = Color.Transparent;
                    passwordEntry.IsPassword = false;
                    acceptonly.BoxBackgroundColor = Color.Transparent;
                    vm.OnDisappearing();
                }
            };
        }

        /// <summary>
        /// TitleMessage is filled with the "tempEmail" preference, or with an empty string when
        /// that preference is not set.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            header.Title = AppResources.SignIn_SignInTitle;
            expiredLabel.Text = AppResources.SignIn_SessionExpiredLabel;
            passwordTitle.Text = AppResources.SignIn_PasswordEntry_Title;
            showpasslabel.Text = AppResources.SignIn_ShowPassword_Label;
            forgotpassButton.Text = AppResources.SignIn_PasswordEntry_ForgotPassword;
            passwordEntry.Placeholder = AppResources.SignIn_PasswordEntry_Placeholder;
            ((TimeoutViewModel)BindingContext).TitleMessage = string.Format(AppResources.SignUp_SetPassword, Preferences.Get("tempEmail", ""));                                
            ErrorLabel.Text = AppResources.SignIn_PasswordEntry_ErrorState;
            passwordentryaccept.Text = AppResources.SignIn_PasswordEntry_IAccept;
            alltermns.Text = AppResources.SignIn_AllTermns;
            acceptonly.Text = AppResources.SignIn_AcceptOnly;
            LblAgreement.Text = AppResources.TransferSummary_AgreementLabel;
            SkipButton.Text = AppResources.Common_BackButton;
            NextBtn.Text = AppResources.Common_NextButton;
        }

        /// <summary>
        /// Its body only logs an analytics event.
        /// </summary>
        async void GetPasswordValidation()
        {
            Analytics.TrackEvent(TAG + "-GetPasswordValidation");
        }

        /// <summary>
        /// Focusing the entry clears the error icon, the error label and the view model's error
        /// flag, and draws a 2-unit border in the "FunGreen" resource color.
        /// </summary>
        private void passwordEntry_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            Analytics.TrackEvent(TAG + "-PasswordEntryFocused");
            IconError.IsVisible = false;
            ((TimeoutViewModel)BindingContext).PasswordHasError = false;
            passwordEntry.BorderThickness = 2;
            ((TimeoutViewModel)BindingContext).PasswordEntryBorderColor = (Color)Application.Current.Resources["FunGreen"];
            ErrorLabel.IsVisible = false;
        }

        private void passwordEntry_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            Analytics.TrackEvent(TAG + "-PasswordEntryUnFocused");
            ValidateFields();
        }

        /// <summary>
        /// When checked, the box gets the "Apple" fill and border and the password is shown in
        /// plain text. When unchecked, it gets a transparent fill, the "SecondaryColor" border, and
        /// the password is masked again.
        /// </summary>
        private void CheckBox_CheckChanged(System.Object sender, System.EventArgs e)
        {
            Analytics.TrackEvent(TAG + "-ShowPasswordCheckBoxChanged");
            var bd = (sender as Plugin.InputKit.Shared.Controls.CheckBox);
            bd.BoxBackgroundColor = bd.IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
            bd.BorderColor = bd.IsChecked ? (Color)Application.Current.Resources["Apple"] : (Color)Application.Current.Resources["SecondaryColor"];
            passwordEntry.IsPassword = !bd.IsChecked;
        }
        /// <summary>
        /// The agreement box uses the same colors as the show-password box, then runs the
        /// Next-button check again.
        /// </summary>
        private void CheckBox_CheckChanged_1(System.Object sender, System.EventArgs e)
        {
            var bd = (sender as Plugin.InputKit.Shared.Controls.CheckBox);
            (sender as Plugin.InputKit.Shared.Controls.CheckBox).BoxBackgroundColor = (sender as Plugin.InputKit.Shared.Controls.CheckBox).IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
            bd.BorderColor = bd.IsChecked ? (Color)Application.Current.Resources["Apple"] : (Color)Application.Current.Resources["SecondaryColor"];
            ValidateFields();
        }

        private void ValidateFields()
        {
            // For example, the text "abc" with the agreement section visible and the box unchecked
            // gives false. The same text with the section hidden gives true.
            NextBtn.IsEnabled = !string.IsNullOrWhiteSpace(passwordEntry.Text) && (((AgreementStack.IsVisible && acceptonly.IsChecked) || !AgreementStack.IsVisible));
        }

        /// <summary>
        /// The result always holds the keys "defaultGoBack" and "exceptionGoBack", both set to
        /// false.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            var respond = new Dictionary<string, bool>();
            respond.Add("defaultGoBack", false);
            respond.Add("exceptionGoBack", false);
            return respond;
        }
        /// <summary>
        /// The binding context is cast with as, then BackCommand runs with a null parameter.
        /// </summary>
        public void executeGoBack()
        {
            var vm = this.BindingContext as TimeoutViewModel;
            vm.BackCommand.Execute(null);
        }
    }
}
