/*
 * Code-behind for a Xamarin.Forms page where the user edits a recipient's first name and last
 * names, either as a step of a transfer flow or on its own. The constructor hands the flow flags,
 * navigation and recipient to the view model before the page shows. OnAppearing sets the localized
 * texts and header state, and subscribes to a language-change message that reruns UpdateControls;
 * OnDisappearing removes that subscription. Typing in the entries gates the next button, and back
 * navigation goes through IBackPage to the view model's BackCommand.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using BeldaRo.Data.Recipients.RecipientUpdateInput;
using BeldaRo.CustomForms;
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using FFImageLoading.Forms;
using BeldaRo.Views.Interface;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditRecipientNamePage : IBackPage
    {
        /// <summary>
        /// Kept so UpdateControls can decide how L0 looks without reading the view model.
        /// </summary>
        private bool _fromTransferProcess = false;

        public EditRecipientNamePage(RecipientUpdateInput Recipient = null, bool fromTransferProcess = false,
            bool fromValidateInfo = false)
        {
            // The casts below assume InitializeComponent has set BindingContext to an
            // EditRecipientNameViewModel; with any other context, `as` yields null and the casts
            // throw.
            InitializeComponent();

            _fromTransferProcess = fromTransferProcess;

            if (_fromTransferProcess)
            {
                L0.Text = AppResources.TransferRecipientInfo_TitleLabel;
            }
            else
            {
                L0.IsVisible = false;
            }

            (BindingContext as EditRecipientNameViewModel).FromTransferProcess = fromTransferProcess;
            (BindingContext as EditRecipientNameViewModel).FromValidateInfo = fromValidateInfo;

            (BindingContext as EditRecipientNameViewModel).Navigation = this.Navigation;

            // Arrow icon when the page is used on its own, close icon inside the transfer flow.
            Header.Image = !fromTransferProcess ? "ic_arrow_left.png" : "ic_close.png";
            (BindingContext as EditRecipientNameViewModel).LoadReceiverDetails(Recipient);
        }

        /// <summary>
        /// Reapplies every text from AppResources so the page follows the current language; runs on
        /// each appearance and on each ChangeLanguage message.
        /// </summary>
        void UpdateControls(object s = null)
        {
            Header.Title = (BindingContext as EditRecipientNameViewModel).FromTransferProcess ?
                AppResources.Recipient_Title : AppResources.Accessibility_TransferSummary_EditRecipientName;

            if (_fromTransferProcess)
                L0.Text = AppResources.TransferRecipientInfo_TitleLabel;
            else
                L0.IsVisible = false;

            L1.Text = AppResources.TransferRecipientInfo_FirstDescriptionPhraseLabel;
            L2.Text = AppResources.TransferRecipientInfo_SecondDescriptionPhraseLabel;
            L3.Text = AppResources.TransferRecipientInfo_FirstMiddleNameEntry_Title;
            L4.Text = AppResources.Accessibility_Transfer_RecipientInfo_FirstLastNameEntry_Title;
            L5.Text = AppResources.TransferRecipientInfo_SecondLastNameEntry;
            NameEntry.Placeholder = AppResources.SearchTransfer_Recipient_Name;
            Last1Entry.Placeholder = AppResources.TransferRecipientInfo_FirstLastNameEntry_Placeholder;
            Last2Entry.Placeholder = AppResources.TransferRecipientInfo_SecondLastNameEntry_Placeholder;
            ErrorLabel3.Text = AppResources.LastNameBottomLegend;
            SaveBtn.Text = AppResources.Save_Changes;
            SkipButton.Text = AppResources.Common_BackButton;
            NextBtn.Text = AppResources.Common_NextButton;
            InformationRequiredLabel.Text = AppResources.Required_Information;
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // OnDisappearing removes this subscription, so repeated appearances do not stack
                // handlers.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });

                UpdateControls();

                Header.Title = (BindingContext as EditRecipientNameViewModel).FromTransferProcess ?
                AppResources.Recipient_Title : AppResources.Accessibility_TransferSummary_EditRecipientName;

            // The progress bar shows only in the transfer flow, and L0 follows it, overriding the
            // choice made in UpdateControls.
            Header.ShowsProgress = (BindingContext as EditRecipientNameViewModel).FromTransferProcess;
                L0.IsVisible = Header.ShowsProgress;

                // This page is step 3 of the transfer progress header.
                Header.CurrentStep = 3;
                Header.UseSafeArea = On<iOS>().UsingSafeArea();

                // Bottom footer padding is set only on iOS and only while it is still zero, so
                // later appearances keep the existing value.
                if (Padding.Bottom == 0 && Device.RuntimePlatform == "iOS")
                {
                    Padding = new Thickness(0, 0, 0, (On<iOS>().UsingSafeArea()) ? AppShell.PaddingBottomFooter : 0);
                }

                // The safe-area setting is read above before being switched off here, so the
                // header and footer handle the insets instead of the page.
                On<iOS>().SetUseSafeArea(false);
                UserDialogs.Instance.HideLoading();

            }
            catch (Exception ex)
            {
                // Errors are reported to App Center, not rethrown, so the page still appears.
                Crashes.TrackError(ex);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (BindingContext is EditRecipientNameViewModel viewModel)
            {
                // Next is enabled only when FirstName and Last1 are both non-empty. For example,
                // FirstName "Ana" with Last1 "" gives false, and the second last name is never
                // checked.
                viewModel.IsEnabledNxtBtn = !string.IsNullOrEmpty(viewModel.CurrentRecipient.FirstName) &&
                    !string.IsNullOrEmpty(viewModel.CurrentRecipient.Last1);
            }
        }

        /// <summary>
        /// Returns both flags false. Callers look them up by key, so the key strings must stay as
        /// written.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            var values = new Dictionary<string, bool>();
            values.Add("defaultGoBack", false);
            values.Add("exceptionGoBack", false);

            return values;
        }

        /// <summary>
        /// Back navigation is handed to the view model's BackCommand with a null parameter.
        /// </summary>
        public void executeGoBack()
        {
            (BindingContext as EditRecipientNameViewModel).BackCommand.Execute(null);
        }
    }
}
