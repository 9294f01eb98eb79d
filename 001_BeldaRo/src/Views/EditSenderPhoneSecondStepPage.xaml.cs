/*
 * Runs the second step of editing a sender's phone number, either from the "more" path, which ends
 * in Save, or from the sign-in flow, which ends in Next. The constructor hands the flag,
 * Navigation and the starting sender to the view model, wires Appearing and Disappearing, and
 * disables both buttons. Each time the page appears it refreshes localized texts, fits the header
 * and padding to the iOS safe area, then reloads the sender from the transaction flow database by
 * the PreparationId kept in Preferences and prefills the entry. Text changes style the entry
 * against AppShell.RegExForPhone and enable the button for the current mode, while back navigation
 * is passed to the view model's BackCommand.
 */
using Microsoft.AppCenter.Analytics;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Crashes;
using BeldaRo.ViewModels;
using BeldaRo.Data.Senders.ProfileOutput;
using Newtonsoft.Json;
using Xamarin.Essentials;
using BeldaRo.Data.SQLite;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.UI.Views;
using BeldaRo.Views.Interface;
using BeldaRo.Extensions;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditSenderPhoneSecondStepPage : ContentPage, IBackPage
    {
        /// <summary>
        /// Prefix for every analytics event name sent from this page.
        /// </summary>
        public static string TAG = "EditSenderPhoneSecondStepPage";
        /// <summary>
        /// Kept from the constructor so ValidateFields knows whether to enable SaveBtn or NextBtn.
        /// </summary>
        private bool _isFromMore;
        public EditSenderPhoneSecondStepPage(ProfileOutput currentSender = null, bool FromMore = false)
        {

            Analytics.TrackEvent(TAG + "-Constructor");
            // InitializeComponent must come first: the casts below use `as`, so if BindingContext
            // is not an EditSenderPhoneSecondStepViewModel they throw NullReferenceException.
            InitializeComponent();
            AttachEventhandlers();
            (BindingContext as EditSenderPhoneSecondStepViewModel).FromMore = FromMore;
            (BindingContext as EditSenderPhoneSecondStepViewModel).Navigation = Navigation;
            (BindingContext as EditSenderPhoneSecondStepViewModel).LoadReceiverDetails(currentSender);
            _isFromMore = FromMore;
            // Both buttons start disabled; only ValidateFields turns one of them on, after the
            // entry text changes.
            SaveBtn.IsEnabled = false;
            NextBtn.IsEnabled = false;
        }
        /// <summary>
        /// Runs on every appearing and on each ChangeLanguage message; the parameter s is not read.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            header.Title = (BindingContext as EditSenderPhoneSecondStepViewModel).FromMore ? Localization.AppResources.Edit_SenderPhone_FS_Title : Localization.AppResources.SignIn_Sender_Title;
            L1.Text = Localization.AppResources.Edit_SenderPhone_SS_Title;
            // The null-conditional inserts nothing into the warning when CurrentSender is null
            // instead of throwing.
            L2.Text = string.Format(Localization.AppResources.Edit_SenderPhone_SS_warning, (BindingContext as EditSenderPhoneSecondStepViewModel).CurrentSender?.Phone);
            L3.Text = Localization.AppResources.Transfer_Recipient_Phone;
            phoneEntry.Placeholder = Localization.AppResources.Edit_SenderPhone_SS_Phone_PlaceHolder;
            SkipButton.Text = Localization.AppResources.Common_BackButton;
            NextBtn.Text = Localization.AppResources.Common_NextButton;
            SaveBtn.Text = Localization.AppResources.Save_Changes;
            (BindingContext as EditSenderPhoneSecondStepViewModel).ErrorMessage = Localization.AppResources.EditSenderPhoneLegend;
            InformationRequiredLabel.Text = Localization.AppResources.Required_Information;
            (BindingContext as EditSenderPhoneSecondStepViewModel).GetPhoneRegex();
        }

        /// <summary>
        /// Called once from the constructor, so each handler is attached once per page instance
        /// even though Appearing may fire many times.
        /// </summary>
        private void AttachEventhandlers()
        {
            Analytics.TrackEvent(TAG + "-AttachEventHandlers");
            Appearing += async (object sender, EventArgs e) =>
            {
                try
                {                    
                    // Pairs with the Unsubscribe in Disappearing, so language changes update the
                    // texts only while the page is shown.
                    MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                    {
                        UpdateControls();
                    });
                    
                        var viewModel = BindingContext as EditSenderPhoneSecondStepViewModel;

                        if (viewModel != null)
                    {
                        UpdateControls();

                            // UsingSafeArea must be read before SetUseSafeArea(false) below; the
                            // header keeps the original setting while the page itself stops
                            // applying insets.
                            header.UseSafeArea = iOSPage.UsingSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>());

                            // The Padding.Bottom == 0 check applies the footer padding only on the
                            // first appearing, so repeated appearings do not change it again.
                            if (Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
                            {
                                Padding = new Thickness(0, 0, 0, iOSPage.UsingSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>()) ? AppShell.PaddingBottomFooter : 0);
                            }
                        iOSPage.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);

                        header.Title = viewModel.FromMore ? Localization.AppResources.Edit_SenderPhone_FS_Title : Localization.AppResources.SignIn_Sender_Title;
                        // The progress indicator appears only in the sign-in flow, where this page
                        // is step 2.
                        header.ShowsProgress = !viewModel.FromMore;
                        header.CurrentStep = 2;

                            viewModel.OnAppearing();
                    }

                    // With no stored PreparationId the default is empty and Guid.Parse throws
                    // FormatException; the catch below reports it and the database reload is
                    // skipped.
                    Guid prepId = Guid.Parse(Preferences.Get("PreparationId", string.Empty));
                    var result = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);

                    if (result != null)
                    {
                        if (!string.IsNullOrEmpty(result.PreparationId.ToString()))
                        {
                            ProfileOutput Sender = null;

                            if (!string.IsNullOrEmpty(result.SenderInfo))
                            {
                                // The sender parsed from SenderInfo replaces the one given to the
                                // constructor, and its phone is copied into the entry.
                                Sender = JsonConvert.DeserializeObject<ProfileOutput>(result.SenderInfo);
                                (BindingContext as EditSenderPhoneSecondStepViewModel).LoadReceiverDetails(Sender);
                                phoneEntry.Text = Sender.Phone;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in this handler, whether parsing, the database call or JSON, is
                    // only reported; the page keeps the data it already had.
                    Crashes.TrackError(ex);
                }
            };

            Disappearing += (object sender, EventArgs e) =>
            {
                MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");

                var viewModel = BindingContext as EditSenderPhoneSecondStepViewModel;

                if (viewModel != null)
                    viewModel.OnDisappearing();
            };
        }

        /// <summary>
        /// Styling reads viewModel.CurrentSender.Phone rather than the event's new text; when
        /// OldTextValue is null the styling is skipped but ValidateFields still runs.
        /// </summary>
        private void phoneEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                Analytics.TrackEvent(TAG + "-EntryCodeChangedText");

                if (e.OldTextValue != null)
                {
                    var viewModel = BindingContext as EditSenderPhoneSecondStepViewModel;

                    if (viewModel != null)
                    {
                        // IsEnabledNxtBtn follows only whether the phone is non-empty, apart from
                        // the regex check and from ValidateFields.
                        viewModel.IsEnabledNxtBtn = !string.IsNullOrEmpty(viewModel.CurrentSender.Phone);
                    if (!string.IsNullOrEmpty((BindingContext as EditSenderPhoneSecondStepViewModel).CurrentSender.Phone.ToString()))
                    {
                       
                        // Counts as valid only when a regex is loaded and matches; if
                        // RegExForPhone is empty, any non-empty phone takes the error branch.
                        if (!string.IsNullOrEmpty(AppShell.RegExForPhone) && (BindingContext as EditSenderPhoneSecondStepViewModel).CurrentSender.Phone.IsValid(AppShell.RegExForPhone))
                        {
                            IconError.IsVisible = false;
                            viewModel.PhoneEntryHasError = false;
                            phoneEntry.BorderThickness = 2;
                            viewModel.ErrorMessage = Localization.AppResources.EditSenderPhoneLegend;
                            viewModel.PhoneLabelTextColor = (Color)Application.Current.Resources["CharcoalGray"]; ;
                            viewModel.PhoneEntryBorderColor = (Color)Application.Current.Resources["FunGreen"];
                        }
                        else
                        {
                            // Error state: red label and border, the error icon shown, and the
                            // view model's PhoneErrorMsg shown in place of the legend.
                            viewModel.PhoneEntryHasError = true;
                            viewModel.ErrorMessage = viewModel.PhoneErrorMsg;
                            viewModel.PhoneLabelTextColor = (Color)Application.Current.Resources["Monza"];
                            IconError.IsVisible = true;
                            phoneEntry.BorderThickness = 2;
                            viewModel.PhoneEntryBorderColor = (Color)Application.Current.Resources["Monza"];
                        }
                    }
                    else
                    {
                        // An empty phone clears the error; the border is neutral gray, or green if
                        // the entry still has focus.
                        IconError.IsVisible = false;
                        viewModel.ErrorMessage = Localization.AppResources.EditSenderPhoneLegend;
                        viewModel.PhoneLabelTextColor = (Color)Application.Current.Resources["CharcoalGray"]; ;
                        viewModel.PhoneEntryHasError = false;
                        phoneEntry.BorderThickness = 2;
                        if (!phoneEntry.IsFocused)
                            viewModel.PhoneEntryBorderColor = (Color)Application.Current.Resources["CharcoalGray80"];
                        else
                            viewModel.PhoneEntryBorderColor = (Color)Application.Current.Resources["FunGreen"];
                    }
                }
                }
                ValidateFields();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void phoneEntry_Focused(object sender, FocusEventArgs e)
        {
            Analytics.TrackEvent(TAG + "-EntryCodeFocused");

            var viewModel = BindingContext as EditSenderPhoneSecondStepViewModel;

            if (viewModel != null)
            {
                // The green focus border is applied only when no error is shown, so a red error
                // border stays in place while focused.
                if (!viewModel.PhoneEntryHasError && !IconError.IsVisible)
                {
                    phoneEntry.BorderThickness = 2;
                    viewModel.PhoneEntryBorderColor = (Color)Application.Current.Resources["FunGreen"];
                }
            }
        }

        private void phoneEntry_Unfocused(object sender, FocusEventArgs e)
        {
            Analytics.TrackEvent(TAG + "-EntryCodeUnFocused");

            var viewModel = BindingContext as EditSenderPhoneSecondStepViewModel;

            if (viewModel != null)
            {
                // Falls back to the neutral border only without a visible error icon; an error
                // keeps its red styling after focus leaves.
                if (!IconError.IsVisible)
                {
                    IconError.IsVisible = false;
                    phoneEntry.BorderThickness = 2;
                    viewModel.PhoneEntryBorderColor = (Color)Application.Current.Resources["CharcoalGray80"];
                }
            }
        }

        /// <summary>
        /// The box is filled with the "Apple" color while checked and is transparent otherwise.
        /// </summary>
        private void CheckBox_CheckChanged(object sender, EventArgs e)
        { 
            (sender as Plugin.InputKit.Shared.Controls.CheckBox).BoxBackgroundColor = ((sender as Plugin.InputKit.Shared.Controls.CheckBox).IsChecked) ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
        }

        /// <summary>
        /// Enables only the button of the current mode; text made only of whitespace keeps it
        /// disabled.
        /// </summary>
        private void ValidateFields()
        {

            if (_isFromMore)
            {             
                SaveBtn.IsEnabled = !string.IsNullOrWhiteSpace(phoneEntry.Text) ;
            }
            else
            {
                NextBtn.IsEnabled = !string.IsNullOrWhiteSpace(phoneEntry.Text);

            }
        }
        /// <summary>
        /// Builds a new dictionary on each call, with both back-navigation flags set to false.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            return new Dictionary<string, bool>
            {
                ["defaultGoBack"] = false,
                ["exceptionGoBack"] = false
            };
        }
        /// <summary>
        /// Sends back navigation to the view model's BackCommand with a null parameter.
        /// </summary>
        public void executeGoBack()
        {
            (BindingContext as EditSenderPhoneSecondStepViewModel).BackCommand.Execute(null);
        }

    }
}
