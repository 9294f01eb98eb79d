/*
 * Lets the user edit a sender's first name and two last names in one of two modes: inside the
 * transfer flow (progress header and Next button) or reached from "more" (Save button). The
 * constructor passes the mode and the page's navigation to the view model. OnAppearing localizes
 * the labels, listens for language changes and sets up iOS safe-area padding. It then loads the
 * given profile into the view model and, in "more" mode, replaces it with sender info stored in
 * the transaction-flow record matched by the "PreparationId" preference. Text changes re-run
 * validation, and back navigation goes to the view model's BackCommand.
 */
using System;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Extensions;
using BeldaRo.Data.Senders.ProfileOutput;
using Branch;
using BeldaRo.Localization;
using BeldaRo.Views.Interface;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.Data.SQLite;
using Newtonsoft.Json;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms.PlatformConfiguration;
using BeldaRo.Data;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditSenderNamePage : ContentPage, IBackPage
    {
        /// <summary>
        /// Profile passed by the caller; it is loaded into the view model on each appearance,
        /// before any stored sender info replaces it.
        /// </summary>
        ProfileOutput recipient;
        /// <summary>
        /// Mode flag that picks which button validation enables and whether stored sender info is
        /// reloaded.
        /// </summary>
        bool isFromMore;

        public EditSenderNamePage(ProfileOutput currentSender = null, bool FromMore = false)
        {
            recipient = currentSender;
            InitializeComponent();
            isFromMore = FromMore;
            (BindingContext as ViewModels.EditSenderNameViewModel).FromMore = FromMore;
            (BindingContext as ViewModels.EditSenderNameViewModel).Navigation = Navigation;
            // Back arrow when reached from "more", close icon inside the transfer flow.
            Header.Image = FromMore ? "ic_arrow_left.png" : "ic_close.png";
            // Makes the Android window resize when the keyboard opens, so the entries and buttons
            // stay reachable; this setting applies to the whole application.
            Xamarin.Forms.Application.Current.
                         On<Android>().
                         UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }

        private void UpdateControls(object s = null)
        {
            Header.Title = (BindingContext as ViewModels.EditSenderNameViewModel).FromMore ? AppResources.Accessibility_TransferSummary_EditRecipientName : AppResources.SignIn_Sender_Title;
            L0.Text = AppResources.EditSenderNameSubTitle;
            L1.Text = AppResources.TransferRecipientInfo_FirstDescriptionPhraseLabel;
            L2.Text = AppResources.TransferRecipientInfo_SecondDescriptionPhraseLabel;
            L3.Text = AppResources.TransferRecipientInfo_FirstMiddleNameEntry_Title;
            L4.Text = AppResources.Accessibility_Transfer_RecipientInfo_FirstLastNameEntry_Title;
            L5.Text = AppResources.TransferRecipientInfo_SecondLastNameEntry;

            NameEntry.Placeholder = AppResources.Accessibility_TransferSummary_Name_PlaceHolder;
            Last1Entry.Placeholder = AppResources.Accessibility_TransferSummary_FirstLastName_PlaceHolder;
            Last2Entry.Placeholder = AppResources.Accessibility_TransferSummary_SecondLastName_PlaceHolder;

            ErrorLabel3.Text = AppResources.LastNameSenderBottomLegend;
            SaveBtn.Text = AppResources.Save_Changes;
            NextBtn.Text = AppResources.Common_NextButton;
            SkipButton.Text = AppResources.Common_BackButton;
            InformationRequiredLabel.Text = AppResources.Required_Information;
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Re-applies localized texts when the language changes; OnDisappearing removes
                // this subscription, so each appearance adds exactly one.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });

                UpdateControls();
                Header.Title = (BindingContext as ViewModels.EditSenderNameViewModel).FromMore ? AppResources.Accessibility_TransferSummary_EditRecipientName : AppResources.SignIn_Sender_Title;
                // The step progress is shown only in the transfer flow, where this page is step 2.
                Header.ShowsProgress = !(BindingContext as ViewModels.EditSenderNameViewModel).FromMore;
                Header.CurrentStep = 2;

                Header.UseSafeArea = On<iOS>().UsingSafeArea();

                // The zero check keeps the footer padding from being added again on later
                // appearances: the first appearance sets it to PaddingBottomFooter, and after that
                // Bottom is no longer 0.
                if (Padding.Bottom == 0 && Device.RuntimePlatform == "iOS")
                {
                    Padding = new Thickness(0, 0, 0, On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                }

                On<iOS>().SetUseSafeArea(false);

                (BindingContext as ViewModels.EditSenderNameViewModel).LoadReceiverDetails(this.recipient);

                if (isFromMore)
                {
                    // A missing or empty preference makes Guid.Parse throw, which ends the method
                    // in the catch block below.
                    var prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
                    var tflowDB = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);

                    if (tflowDB != null)
                    {
                        if (!string.IsNullOrEmpty(tflowDB.PreparationId.ToString()))
                        {
                            ProfileOutput currentReceiver = null;

                            if (!string.IsNullOrEmpty(tflowDB.SenderInfo))
                            {
                                // Stored sender JSON takes precedence over the constructor's
                                // profile, and the entries are filled directly as well as through
                                // the view model.
                                currentReceiver = JsonConvert.DeserializeObject<ProfileOutput>(tflowDB.SenderInfo);
                                (BindingContext as ViewModels.EditSenderNameViewModel).LoadReceiverDetails(currentReceiver);

                                NameEntry.Text = currentReceiver.FirstName;
                                Last1Entry.Text = currentReceiver.Last1;
                                Last2Entry.Text = currentReceiver.Last2;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Because the method is async void, exceptions are reported here rather than
                // reaching a caller.
                Crashes.TrackError(ex);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        /// <summary>
        /// Only the first name and first last name trigger validation, because the second last name
        /// is not required.
        /// </summary>
        private void NameEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
        }

        private void Last1Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
        }

        /// <summary>
        /// Reads the view model's CurrentSender: for example, FirstName "Ana" with an empty Last1
        /// leaves Save or Next disabled until Last1 has text.
        /// </summary>
        private void ValidateFields()
        {
            if (isFromMore)
            {
                if (BindingContext as ViewModels.EditSenderNameViewModel is ViewModels.EditSenderNameViewModel vm)
                {
                    SaveBtn.IsEnabled = !string.IsNullOrEmpty(vm.CurrentSender.FirstName) && !string.IsNullOrEmpty(vm.CurrentSender.Last1);
                }
            }
            else
            {
                if (BindingContext as ViewModels.EditSenderNameViewModel is ViewModels.EditSenderNameViewModel vm)
                {
                    vm.IsEnabledNxtBtn = !string.IsNullOrEmpty(vm.CurrentSender.FirstName) && !string.IsNullOrEmpty(vm.CurrentSender.Last1);
                }
            }
        }

        public Dictionary<string, bool> isDefaultGoBack()
        {
            // Both back-handling flags are false, so the caller is expected to use executeGoBack.
            return new Dictionary<string, bool>() { { "defaultGoBack", false }, { "exceptionGoBack", false } };
        }

        /// <summary>
        /// Sends back navigation to the view model's BackCommand with no parameter.
        /// </summary>
        public void executeGoBack()
        {
            (BindingContext as ViewModels.EditSenderNameViewModel).BackCommand.Execute(null);
        }
    }
}
