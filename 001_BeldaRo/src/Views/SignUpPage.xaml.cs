/*
 * Drives the password step of account sign-up: two password entries, a show-passwords checkbox and
 * a terms checkbox, with the Next button enabled only while the input is acceptable. Text-change
 * handlers check the first password against AppShell.RegExForPassword and compare it with the
 * confirmation. They write PasswordHasError and PasswordconfirmHasError into the SignUpViewModel
 * and recolor borders, icons and error labels, then end in ValidateFields, which reads those flags
 * to set NextBtn. Appearing and Disappearing handlers localize the texts, subscribe to and drop
 * language-change messages, adjust iOS safe-area padding and forward to the view model's
 * OnAppearing and OnDisappearing. Back navigation through IBackPage runs the view model's
 * BackCommand.
 */
using System;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using BeldaRo.CustomForms;
using BeldaRo.Extensions;
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;

namespace BeldaRo.Views
{
    using System.Collections.Generic;
    using BeldaRo.Views.Interface;
    using Xamarin.Essentials;
    using Xamarin.Forms.PlatformConfiguration;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpPage : ContentPage, IBackPage
    {
        #region Constructors

        /// <summary>
        /// Every member casts BindingContext to SignUpViewModel, so InitializeComponent must leave
        /// one set as the binding context or the casts below throw. A plain new SignUpPage() binds
        /// to this constructor rather than the optional-parameter one, because C# prefers the
        /// overload that needs no defaulted arguments.
        /// </summary>
        public SignUpPage()
        {
            Analytics.TrackEvent($"{TAG}-Constructor");
            InitializeComponent();
            // Handlers are only registered here; their bodies run later, when the page appears or
            // disappears.
            AttachEventhandlers();
            ((SignUpViewModel)BindingContext).FromTransferProcess = false;
            ((SignUpViewModel)BindingContext).PasswordconfirmHasError = true;
            ((SignUpViewModel)BindingContext).PasswordHasError = true;
            // Both error flags above start true, so ValidateFields keeps Next off until the text
            // handlers clear them. The terms stack shows only when the "tempTC" preference is
            // true, and it defaults to false when unset.
            TermnsStack.IsVisible = Preferences.Get("tempTC", false);
            ((SignUpViewModel)BindingContext).Navigation = Navigation;
            NextBtn.IsEnabled = false;
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but the transfer flag comes from the
        /// caller. fromTransferProcess.Value throws InvalidOperationException if null is passed
        /// explicitly, so callers must pass true or false.
        /// </summary>
        public SignUpPage(bool? fromTransferProcess = false)
        {
            Analytics.TrackEvent($"{TAG}-Constructor");
            InitializeComponent();
            AttachEventhandlers();

            ((SignUpViewModel)BindingContext).FromTransferProcess = fromTransferProcess.Value;
            ((SignUpViewModel)BindingContext).PasswordconfirmHasError = true;
            ((SignUpViewModel)BindingContext).PasswordHasError = true;
            TermnsStack.IsVisible = Preferences.Get("tempTC", false);
            ((SignUpViewModel)BindingContext).Navigation = Navigation;
            NextBtn.IsEnabled = false;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Reapplies every localized string from AppResources; it runs on each appearance and
        /// whenever a ChangeLanguage message arrives while the page is shown. The title embeds the
        /// email stored under "tempEmail", or an empty string when none is stored.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            header.Title = AppResources.SignIn_NewAccountTitle;
            passwordentrytitle.Text = AppResources.SignIn_PasswordEntry_Title;
            passwordEntry.Placeholder = AppResources.SignIn_PasswordEntry_Placeholder;
            confirmPasswordEntry.Placeholder = AppResources.ResetPassword_RepeatedPasswordEntry_Placeholder;
            repeatpasslbl.Text = AppResources.SignUp_RepeatPassword;
            showpasswordscheck.Text = AppResources.SignUp_ShowPasswords;
            agreementlabel.Text = AppResources.TransferSummary_AgreementLabel;
            acceptspan.Text = AppResources.SignIn_PasswordEntry_IAccept;
            alltermnsspan.Text = AppResources.SignIn_AllTermns;
            acceptonly.Text = AppResources.SignIn_AcceptOnly;

            SkipButton.Text = AppResources.Common_BackButton;
            NextBtn.Text = AppResources.Common_NextButton;

            ((SignUpViewModel)BindingContext).TitleMessage = string.Format(AppResources.SignUp_ChoosePassword, Preferences.Get("tempEmail", ""));
            ((SignUpViewModel)BindingContext).PasswordRequirements();

            ErrorLabel.Text = AppResources.SignIn_PasswordEntry_ErrorState;
            ErrorLabel2.Text = AppResources.SignUp_PasswordDontMatch;

            var currentCulture = Preferences.Get("Language", "en-MX");

            // The language defaults to "en-MX" when unset. Only "en-US" maps to 1; anything else,
            // the default included, maps to 2. IsVisibleENGAgreements is true exactly for 2, so it
            // is false only for "en-US".
            var idLenguaje = currentCulture == "en-US" ? 1 : 2;

            ((SignUpViewModel)BindingContext).IsVisibleENGAgreements = idLenguaje == 2;
        }

        private void AttachEventhandlers()
        {
            Analytics.TrackEvent($"{TAG}-AttachEventHandlers");

            Appearing += (sender, e) =>
            {
                // The subscriber key "FromAllPages" and the message name match the Unsubscribe in
                // Disappearing, so the callback is removed when the page leaves the screen.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });

                ResetAllErrors();
                // Masking is restored here because the Disappearing handler turns it off.
                passwordEntry.IsPassword = true;
                confirmPasswordEntry.IsPassword = true;

                if (BindingContext is SignUpViewModel viewModel)
                {
                    UpdateControls();

                    // The header copies the page's safe-area flag before SetUseSafeArea below
                    // switches it off, so after the first appearance this read returns false.
                    header.UseSafeArea = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(
                        On<iOS>());
                    // Footer padding is added only while the bottom padding is still zero, so
                    // repeated appearances don't stack it. PaddingBottomFooter is used only when
                    // safe area was on at that moment; otherwise the bottom stays 0.
                    if (Padding.Bottom == 0 && Device.RuntimePlatform == "iOS")
                    {
                        Padding = new Thickness(0, 0, 0,
                                                             Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(
                                                                 On<iOS>())
                                                                 ? AppShell.PaddingBottomFooter
                                                                 : 0);
                    }

                    Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(
                        On<iOS>(), false);

                    viewModel.OnAppearing();
                }
            };

            Disappearing += (sender, e) =>
            {
                MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");

                if (BindingContext is SignUpViewModel viewModel)
                {
                    // Unchecking show-passwords, unmasking both entries and clearing both checkbox
                    // backgrounds resets the visuals; the Appearing handler masks the entries
                    // again on return.
                    showpasswordscheck.IsChecked = false;
                    passwordEntry.IsPassword = false;
                    confirmPasswordEntry.IsPassword = false;
                    showpasswordscheck.BoxBackgroundColor = Color.Transparent;
                    acceptonly.BoxBackgroundColor = Color.Transparent;

                    viewModel.OnDisappearing();
                }
            };
        }

        private void passwordEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {

                Analytics.TrackEvent($"{TAG}-PasswordEntryTextChanged");

                // A null previous text marks the first change the entry reports. That case is
                // treated as error-free with a green border.
                if (e.OldTextValue != null)
                {
                    if (passwordEntry != null && confirmPasswordEntry != null && !string.IsNullOrWhiteSpace(((SignUpViewModel)BindingContext).PasswordEntry))
                    {
                        // The trim makes the pattern check ignore leading and trailing spaces,
                        // e.g. " Abc1 " is tested as "Abc1". A miss sets PasswordHasError with a
                        // red Monza border.
                        if (((SignUpViewModel)BindingContext).PasswordEntry.ToString().Trim().IsValid(AppShell.RegExForPassword))
                        {
                            ((SignUpViewModel)BindingContext).PasswordHasError = false;
                            IconError.IsVisible = false;
                            passwordEntry.BorderThickness = 2;
                            passwordEntry.BorderColor = (Color)Application.Current.Resources["FunGreen"];
                            ErrorLabel.IsVisible = false;

                            if (!string.IsNullOrWhiteSpace(confirmPasswordEntry.Text))
                            {
                                Confirmation_Password();
                            }
                        }
                        else
                        {
                            //MATCH nueva pass vs Confirm pass
                            if (!string.IsNullOrWhiteSpace(confirmPasswordEntry.Text))
                            {
                                Confirmation_Password();
                            }
                            else
                            {
                                // With an empty confirmation its error state is cleared rather
                                // than flagged, since there is nothing to compare yet.
                                ResetErrors_ConfirmationPassword();
                            }


                            ((SignUpViewModel)BindingContext).PasswordHasError = true;
                            ErrorLabel.IsVisible = true;
                            IconError.IsVisible = true;
                            passwordEntry.BorderThickness = 2;
                            passwordEntry.BorderColor = (Color)Application.Current.Resources["Monza"];
                        }
                    }
                    else
                    {
                        //MATCH nueva pass vs Confirm pass
                        if (!string.IsNullOrWhiteSpace(confirmPasswordEntry.Text))
                        {
                            Confirmation_Password();
                        }
                        else
                        {
                            ResetErrors_ConfirmationPassword();
                        }

                        ((SignUpViewModel)BindingContext).PasswordHasError = false;
                        IconError.IsVisible = false;
                        ErrorLabel.IsVisible = false;

                        passwordEntry.BorderThickness = 2;
                        // A blank password is not an error: the border is grey RollingStone unless
                        // the entry has focus, where it is green.
                        if (!passwordEntry.IsFocused)
                        {
                            passwordEntry.BorderColor = (Color)Application.Current.Resources["RollingStone"];
                        }
                        else
                        {
                            passwordEntry.BorderColor = (Color)Application.Current.Resources["FunGreen"];
                        }
                    }
                }
                else
                {
                    //MATCH nueva pass vs Confirm pass
                    if (!string.IsNullOrWhiteSpace(confirmPasswordEntry.Text))
                    {
                        Confirmation_Password();
                    }
                    else
                    {
                        ResetErrors_ConfirmationPassword();
                    }

                    ((SignUpViewModel)BindingContext).PasswordHasError = false;
                    IconError.IsVisible = false;
                    passwordEntry.BorderThickness = 2;
                    passwordEntry.BorderColor = (Color)Application.Current.Resources["FunGreen"];
                    ErrorLabel.IsVisible = false;
                }

                // The pair is rechecked after whichever branch ran, then ValidateFields sets Next
                // from the updated flags.
                PasswordDoesNotMatch();
                ValidateFields();
            }
            catch (Exception ex)
            {
                // Exceptions are reported to App Center Crashes and swallowed, leaving the UI as
                // the handler last set it.
                Crashes.TrackError(ex);
            }
        }

        private void confirmPasswordEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Confirmation_Password();
        }

        /// <summary>
        /// Acts only when the binding context is a NewPasswordViewModel; for any other type it
        /// changes nothing, focus included.
        /// </summary>
        private void ResetAllErrors()
        {
            if (BindingContext != null)
            {
                if (BindingContext is NewPasswordViewModel viewModel)
                {
                    viewModel.PasswordHasError = false;
                    IconError.IsVisible = false;
                    ErrorLabel.IsVisible = false;
                    passwordEntry.BorderThickness = 2;
                    passwordEntry.BorderColor = (Color)Application.Current.Resources["RollingStone"];
                    ResetErrors_ConfirmationPassword();
                    passwordEntry.Focus();
                }
            }
        }

        /// <summary>
        /// Same type guard as ResetAllErrors: clears the confirmation flag, icon and label and
        /// gives the confirmation entry a green border.
        /// </summary>
        private void ResetErrors_ConfirmationPassword()
        {
            if (BindingContext != null)
            {
                if (BindingContext is NewPasswordViewModel viewModel)
                {
                    viewModel.PasswordconfirmHasError = false;
                    IconError2.IsVisible = false;
                    confirmPasswordEntry.BorderThickness = 2;
                    confirmPasswordEntry.BorderColor = (Color)Application.Current.Resources["FunGreen"];
                    ErrorLabel2.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Compares trimmed view-model values. Both non-blank and equal clears the error. Both
        /// non-blank and different, or a blank password with a filled confirmation, sets
        /// PasswordconfirmHasError with a red border. A blank confirmation clears the error, with a
        /// grey border unless focused. Example: "Pass1 " and "Pass1" match here, but ValidateFields
        /// compares the untrimmed entry texts, so Next stays off for that pair.
        /// </summary>
        private void Confirmation_Password()
        {
            try
            {
                Analytics.TrackEvent($"{TAG}-ConfirmPasswordEntryTextChanged");


                if (BindingContext != null)
                {
                    if (BindingContext is SignUpViewModel viewModel)
                    {
                        if (passwordEntry != null && confirmPasswordEntry != null && !string.IsNullOrWhiteSpace(viewModel.PasswordEntry) && !string.IsNullOrWhiteSpace(viewModel.PasswordConfirmEntry))
                        {
                            if (viewModel.PasswordConfirmEntry.Trim().Equals(viewModel.PasswordEntry.Trim()))
                            {
                                viewModel.PasswordconfirmHasError = false;
                                IconError2.IsVisible = false;
                                confirmPasswordEntry.BorderThickness = 2;
                                confirmPasswordEntry.BorderColor = (Color)Application.Current.Resources["FunGreen"];
                                ErrorLabel2.IsVisible = false;
                            }
                            else
                            {
                                viewModel.PasswordconfirmHasError = true;
                                ErrorLabel2.IsVisible = true;
                                IconError2.IsVisible = true;
                                confirmPasswordEntry.BorderThickness = 2;
                                confirmPasswordEntry.BorderColor = (Color)Application.Current.Resources["Monza"];
                            }
                        }
                        else if (passwordEntry != null && confirmPasswordEntry != null && string.IsNullOrWhiteSpace(viewModel.PasswordEntry) && !string.IsNullOrWhiteSpace(viewModel.PasswordConfirmEntry))
                        {
                            viewModel.PasswordconfirmHasError = true;
                            ErrorLabel2.IsVisible = true;
                            IconError2.IsVisible = true;
                            confirmPasswordEntry.BorderThickness = 2;
                            confirmPasswordEntry.BorderColor = (Color)Application.Current.Resources["Monza"];
                        }
                        else
                        {
                            viewModel.PasswordconfirmHasError = false;
                            IconError2.IsVisible = false;
                            ErrorLabel2.IsVisible = false;
                            passwordEntry.BorderThickness = 2;
                            if (!confirmPasswordEntry.IsFocused)
                            {
                                confirmPasswordEntry.BorderColor = (Color)Application.Current.Resources["RollingStone"];
                            }
                            else
                            {
                                confirmPasswordEntry.BorderColor = (Color)Application.Current.Resources["FunGreen"];
                            }
                        }

                        // Called only inside the SignUpViewModel branch, so with another binding
                        // context Next keeps its state.
                        ValidateFields();

                    }
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Only records an analytics event; no acceptance state changes here.
        /// </summary>
        private void checkAccept_SelectedChanged(object sender, XF.Material.Forms.UI.SelectedChangedEventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-TermnsCheckBoxChanged");
        }

        /// <summary>
        /// The green focus border applies only when no error icon is shown, so a red error border
        /// survives focusing.
        /// </summary>
        private void passwordEntry_Focused(object sender, FocusEventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-PasswordEntryFocused");
            if (!IconError.IsVisible)
            {
                passwordEntry.BorderThickness = 2;
                passwordEntry.BorderColor = (Color)Application.Current.Resources["FunGreen"];
            }
        }

        /// <summary>
        /// On leaving with no error icon, the flag is cleared and the border turns grey; a shown
        /// error keeps its red border.
        /// </summary>
        private void passwordEntry_Unfocused(object sender, FocusEventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-PasswordEntryUnFocused");
            if (!IconError.IsVisible)
            {
                ((SignUpViewModel)BindingContext).PasswordHasError = false;
                IconError.IsVisible = false;
                passwordEntry.BorderThickness = 2;
                passwordEntry.BorderColor = (Color)Application.Current.Resources["RollingStone"];
            }
        }

        private void confirmPasswordEntry_Focused(object sender, FocusEventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-ConfirmPasswordEntryFocused");
            // Same rule as for the first entry: an error icon keeps the red border while focused.
            if (!IconError2.IsVisible)
            {
                confirmPasswordEntry.BorderThickness = 2;
                confirmPasswordEntry.BorderColor = (Color)Application.Current.Resources["FunGreen"];
            }
        }

        private void confirmPasswordEntry_Unfocused(object sender, FocusEventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-ConfirmPasswordEntryUnFocused");
            if (!IconError2.IsVisible)
            {
                ((SignUpViewModel)BindingContext).PasswordconfirmHasError = false;
                IconError2.IsVisible = false;
                confirmPasswordEntry.BorderThickness = 2;
                confirmPasswordEntry.BorderColor = (Color)Application.Current.Resources["RollingStone"];
            }
        }

        /// <summary>
        /// Show-passwords toggle. Checked paints the box Apple and unmasks both entries; unchecked
        /// gives a transparent box with a SecondaryColor border and masks them. The sender must be
        /// the InputKit CheckBox, or the null cast result throws.
        /// </summary>
        private void CheckBox_CheckChanged(object sender, EventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-TermnsCheckBoxChanged");
            var checkboxView = sender as CheckBox;
            (sender as CheckBox).BoxBackgroundColor = (sender as CheckBox).IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
            checkboxView.BorderColor = checkboxView.IsChecked ? (Color)Application.Current.Resources["Apple"] : (Color)Application.Current.Resources["SecondaryColor"];
            if (checkboxView.IsChecked)
            {
                passwordEntry.IsPassword = false;
                confirmPasswordEntry.IsPassword = false;
            }
            else
            {
                passwordEntry.IsPassword = true;
                confirmPasswordEntry.IsPassword = true;
            }
        }

        /// <summary>
        /// Recolors the same way but masks nothing. It doesn't set HasAcceptedTermns, so
        /// ValidateFields sees the new check only if the view model already holds it when this
        /// handler runs.
        /// </summary>
        private void CheckBox_CheckChanged_1(object sender, EventArgs e)
        {
            var checkboxView = sender as CheckBox;
            (sender as CheckBox).BoxBackgroundColor = (sender as CheckBox).IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
            checkboxView.BorderColor = checkboxView.IsChecked ? (Color)Application.Current.Resources["Apple"] : (Color)Application.Current.Resources["SecondaryColor"];
            ValidateFields();
        }

        /// <summary>
        /// Next is enabled only when all of these hold: terms accepted, both entries non-blank, the
        /// texts identical under ordinal, case-sensitive comparison, and both error flags false.
        /// Example: "Abc123" and "abc123" fail the equality, so Next stays off.
        /// </summary>
        private void ValidateFields()
        {
            if (BindingContext is SignUpViewModel viewModel)
            {
                if (passwordEntry != null && confirmPasswordEntry != null)
                {
                    NextBtn.IsEnabled = viewModel.HasAcceptedTermns && !string.IsNullOrWhiteSpace(passwordEntry.Text) &&
                        !string.IsNullOrWhiteSpace(confirmPasswordEntry.Text) && passwordEntry.Text.Equals(confirmPasswordEntry.Text) && !viewModel.PasswordHasError && !viewModel.PasswordconfirmHasError;
                }
                else
                {
                    NextBtn.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Acts only when the confirmation holds text; a blank one leaves the earlier state. It
        /// compares trimmed values, and a null password counts as a mismatch because the ?. yields
        /// null. Border color is left to Confirmation_Password; only the flag, icon, label and
        /// thickness change here.
        /// </summary>
        private void PasswordDoesNotMatch()
        {
            if (!string.IsNullOrWhiteSpace(((SignUpViewModel)BindingContext).PasswordConfirmEntry))
            {
                if (((SignUpViewModel)BindingContext).PasswordConfirmEntry.ToString().Trim().Equals(((SignUpViewModel)BindingContext).PasswordEntry?.ToString().Trim()))
                {
                    ((SignUpViewModel)BindingContext).PasswordconfirmHasError = false;
                    IconError2.IsVisible = false;
                    confirmPasswordEntry.BorderThickness = 2;
                    ErrorLabel2.IsVisible = false;
                }
                else
                {
                    ((SignUpViewModel)BindingContext).PasswordconfirmHasError = true;
                    ErrorLabel2.IsVisible = true;
                    IconError2.IsVisible = true;
                    confirmPasswordEntry.BorderThickness = 2;
                }
            }
        }
        #endregion

        #region Go to a page
        #region Go back to a page **DO NOT remove this**

        /// <summary>
        /// Returns a new dictionary on each call, with "defaultGoBack" and "exceptionGoBack" both
        /// false, as required by IBackPage.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            var goBackDictionary = new Dictionary<string, bool>()
                {
                  {"defaultGoBack", false},
                  {"exceptionGoBack", false}
                };

            return goBackDictionary;
        }

        /// <summary>
        /// Back navigation runs the view model's BackCommand with a null parameter. The cast needs
        /// a SignUpViewModel as the binding context.
        /// </summary>
        public void executeGoBack()
        {
            ((SignUpViewModel)BindingContext).BackCommand.Execute(null);
        }
        #endregion
        #endregion
    }
}
