/*
 * Localized Xamarin.Forms page where the user picks a relationship. The constructor creates the
 * view model, hands it the page's Navigation and makes it the BindingContext. On appearing, the
 * page subscribes to language changes, sets up the header progress and the iOS bottom padding,
 * calls the view model's OnAppearing, then fills in the texts. Picker selections are copied into
 * the view model, and back navigation runs its BackCommand.
 */
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Picker = Xamarin.Forms.Picker;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SenderAdditionalInfoFourPage : ContentPage, IBackPage
    {
        SenderAdditionalInfoFourViewModel vm;
        public SenderAdditionalInfoFourPage()
        {
            InitializeComponent();
            vm = new SenderAdditionalInfoFourViewModel();
            vm.Navigation = Navigation;
            BindingContext = vm;
        }
        /// <summary>
        /// Reads every text from AppResources again so the current culture shows, then runs
        /// LoadCommand; this happens on each appearance and on each ChangeLanguage message.
        /// </summary>
        void UpdateControls(object s = null)
        {
            header.Title = AppResources.Transfer_AdditionalInfoStepTitle;
            L0.Text = AppResources.AdditionalInfo_ProvideInfo;
            L1.Text = AppResources.Add_ReceiverRelationship;
            RelationPicker.Title = AppResources.Add_SelectRelationship;
            RelationPickerEntry.Placeholder = AppResources.Add_SelectRelationship;
            SkipButton.Text = AppResources.Common_BackButton;
            NextBtn.Text = AppResources.Common_NextButton;
            InformationRequiredLabel.Text = AppResources.Required_Information;

            if (BindingContext is SenderAdditionalInfoFourViewModel viewModel)
            {
                viewModel.LoadCommand.Execute(null);
            }
        }
        protected override void OnAppearing()
        {
            try
            {
                // Paired with the Unsubscribe in OnDisappearing, so only the visible page reacts
                // to language changes.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls(null);
                });
                header.ShowsProgress = true;
                header.CurrentStep = 5;
                header.UseSafeArea = this.On<iOS>().UsingSafeArea();

                // Padding is added only while the bottom is still zero, so later appearances don't
                // add it again; the footer padding then replaces the safe area, which is turned
                // off on the next line.
                if (Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
                {
                    Padding = new Thickness(0, 0, 0, this.On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                }
                this.On<iOS>().SetUseSafeArea(false);

                vm.OnAppearing();
                UpdateControls();
            }
            catch (Exception exc)
            {
                // Errors are sent to App Center instead of being rethrown, so the page can still
                // open.
                Crashes.TrackError(exc);
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }
        void Relation_Tapped(object sender, EventArgs e)
        {
            RelationPicker.Focus();
        }
        /// <summary>
        /// The entry only shows the choice: focus moves straight to the picker, and on Android the
        /// cursor first goes back to 0.
        /// </summary>
        private void RelationPickerEntry_Focused(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                RelationPickerEntry.CursorPosition = 0;
            }
            RelationPickerEntry.Unfocus();
            RelationPicker.Focus();
        }
        /// <summary>
        /// Both back flags are false.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            var GoBackValues = new Dictionary<string, bool>();
            GoBackValues.Add("defaultGoBack", false);
            GoBackValues.Add("exceptionGoBack", false);
            return GoBackValues;
        }

        public void executeGoBack()
        {
            ((SenderAdditionalInfoFourViewModel)BindingContext).BackCommand.Execute(null);
        }

        private void RelationPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender != null)
            {
                var picker = sender as Picker;
                // SelectedIndex -1 means nothing is chosen, so it is skipped; otherwise index 2
                // maps to Relations[2], so the picker items must be in the same order as
                // Relations.
                if (BindingContext is SenderAdditionalInfoFourViewModel viewModel && picker.SelectedIndex > -1)
                {
                    viewModel.SelectRelation = viewModel.Relations[picker.SelectedIndex];
                }
            }
        }
    }
}
