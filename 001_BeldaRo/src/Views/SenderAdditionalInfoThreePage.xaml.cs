/*
 * Runs a transfer step page where the sender picks a source of funds from a picker. The
 * constructor creates the view model, gives it the page's navigation and binds it. Each time the
 * page appears, it listens for language changes, sets up the header and iOS padding, and runs the
 * view model's appearing hook. It then refreshes the localized texts, which also reloads data
 * through LoadCommand. A read-only entry passes taps and focus on to the picker, and the picked
 * index is mapped into the view model's Sources list.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Picker = Xamarin.Forms.Picker;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SenderAdditionalInfoThreePage : ContentPage, Interface.IBackPage
    {
        private SenderAdditionalInfoThreeViewModel vm;

        public SenderAdditionalInfoThreePage()
        {
            InitializeComponent();

            vm = new SenderAdditionalInfoThreeViewModel();
            vm.Navigation = Navigation;
            this.BindingContext = vm;
        }

        /// <summary>
        /// Sets the labels, titles and placeholders from the current resources, so a ChangeLanguage
        /// message updates the page in place, then reloads data through the view model's
        /// LoadCommand.
        /// </summary>
        void UpdateControls(object s = null)
        {
            header.Title = AppResources.Transfer_AdditionalInfoStepTitle;
            L0.Text = AppResources.AdditionalInfo_ProvideInfo;
            L1.Text = AppResources.AdditionalInfo_SourceFounds;
            SourcePicker.Title = AppResources.AdditionalInfo_SelectSourceFounds;
            SourcePickerEntry.Placeholder = AppResources.AdditionalInfo_SelectSourceFounds;
            SkipButton.Text = AppResources.Common_BackButton;
            NextBtn.Text = AppResources.Common_NextButton;
            InformationRequiredLabel.Text = AppResources.Required_Information;

            var vm = BindingContext as SenderAdditionalInfoThreeViewModel;
            if (vm != null)
                vm.LoadCommand.Execute(null);
        }

        #region Overrides

        protected override void OnAppearing()
        {
            try
            {
                // Paired with the unsubscribe in OnDisappearing so repeated appearances do not
                // stack handlers.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) => { UpdateControls(); });

                header.ShowsProgress = true;
                header.CurrentStep = 5;
                header.UseSafeArea = On<Xamarin.Forms.PlatformConfiguration.iOS>().UsingSafeArea();

                // Applies footer padding only while the bottom padding is still zero, so it
                // happens once, and reads the safe-area flag before the next statements turn it
                // off.
                if (Padding.Bottom == 0 && Device.RuntimePlatform == "iOS")
                    Padding = new Thickness(0, 0, 0, On<Xamarin.Forms.PlatformConfiguration.iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);

                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
                vm.OnAppearing();
                UpdateControls();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        #endregion

        #region Events

        private void Source_Tapped(object sender, EventArgs e)
        {
            SourcePicker.Focus();
        }

        private void SourcePickerEntry_Focused(object sender, FocusEventArgs e)
        {
            // On Android the caret is moved to the start before focus is handed from the entry to
            // the picker.
            if (Device.RuntimePlatform == Device.Android)
            {
                SourcePickerEntry.CursorPosition = 0;
            }

            SourcePickerEntry.Unfocus();
            SourcePicker.Focus();
        }

        /// <summary>
        /// Both flags are false, and back navigation on this page runs through executeGoBack and
        /// the view model's BackCommand.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            return new Dictionary<string, bool>()
            {
                { "defaultGoBack", false },
                { "exceptionGoBack", false }
            };
        }

        public void executeGoBack()
        {
            ((SenderAdditionalInfoThreeViewModel)BindingContext).BackCommand.Execute(null);
        }

        private void SourcePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender != null)
            {
                var picker = sender as Picker;

                var vm = BindingContext as SenderAdditionalInfoThreeViewModel;

                // SelectedIndex is -1 when nothing is selected, so no source is set; otherwise the
                // index maps to Sources in the same order, for example index 2 gives Sources[2].
                if (vm != null && picker.SelectedIndex > -1)
                    vm.SelectSource = vm.Sources[picker.SelectedIndex];
            }
        }

        #endregion
    }
}
