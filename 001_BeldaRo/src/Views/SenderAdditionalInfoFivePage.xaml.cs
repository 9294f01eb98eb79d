/*
 * A multi-step transfer page collects occupation, employer details, SSN/ITIN and
 * income-verification data, and binds to a SenderAdditionalInfoFiveViewModel created in the
 * constructor. Each appearance sets up step 5 of the header, fills every label and placeholder
 * from AppResources, and then runs the view model's LoadCommand. While the page is visible, a
 * ChangeLanguage message re-runs the same text refresh. The two pickers are opened through
 * read-only-looking entries, and their selected index is copied into the view model's Occupations
 * or Incomes list. Back navigation is handed to the view model's BackCommand.
 */
using System;
using System.Collections.Generic;
using BeldaRo.ViewModels;
using BeldaRo.Data;
using BeldaRo.Localization;
using BeldaRo.Views.Interface;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    /// <summary>
    /// SenderAdditionalInfoFivePage xaml.cs class.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SenderAdditionalInfoFivePage : ContentPage, IBackPage
    {
        SenderAdditionalInfoFiveViewModel vm;

        public SenderAdditionalInfoFivePage()
        {
            InitializeComponent();
            vm = new SenderAdditionalInfoFiveViewModel();
            vm.Navigation = Navigation;
            // The null-conditional chain yields false when the validate output, its Compliance or
            // the flag itself is null.
            vm.ShowIncomeVerif = GlobalValues.WireValidateOutput?.Compliance?.RequiereIncomeVerif ?? false;
            BindingContext = vm;
        }

        void UpdateControls(object s = null)
        {
            this.header.Title = AppResources.Transfer_AdditionalInfoStepTitle;
            this.L0.Text = AppResources.AdditionalInfo_ProvideInfo;
            this.L1.Text = AppResources.Add_Occupation;
            this.OccupationPicker.Title = AppResources.Add_SelectOccupation;
            this.OccupationPickerEntry.Placeholder = AppResources.Add_SelectOccupation;
            this.L2.Text = AppResources.EmployerName;
            this.employername.Placeholder = AppResources.EnterEmployerName;
            this.L3.Text = AppResources.EmployerPhone;
            this.employerphone.Placeholder = AppResources.EnterEmployerPhone;
            this.L4.Text = AppResources.SSNORITIN;
            this.ssn.Placeholder = AppResources.EnterSSNORITIN;
            this.L5.Text = AppResources.Submit_Documents_IncomeVerification;
            this.IncomesPicker.Title = AppResources.Submit_Documents_IncomeVerification_PlaceHolder;
            this.IncomesPickerEntry.Placeholder = AppResources.Submit_Documents_IncomeVerification_PlaceHolder;
            this.L6.Text = AppResources.Submit_Documents_IDUpload;
            this.L7.Text = AppResources.Loading_Label;
            this.SkipButton.Text = AppResources.Common_BackButton;
            this.NextBtn.Text = AppResources.Common_NextButton;
            this.InformationRequiredLabel.Text = AppResources.Required_Information;

            // LoadCommand runs at the end of every text refresh, so a language change also reloads
            // the view model's data.
            if (BindingContext is SenderAdditionalInfoFiveViewModel bc)
            {
                bc.LoadCommand.Execute(null);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                // The subscriber key and message match the Unsubscribe call in OnDisappearing,
                // which removes this handler whenever the page leaves the screen.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });

                header.ShowsProgress = true;
                header.CurrentStep = 5;
                // The safe-area setting is read here before the line below clears it. On later
                // appearances this read therefore returns false.
                header.UseSafeArea = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(On<iOS>());

                // The check for a zero bottom padding keeps the footer inset from being applied
                // again on later appearances.
                if (Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
                {
                    Padding = new Thickness(0, 0, 0, Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(On<iOS>()) ? AppShell.PaddingBottomFooter : 0);
                }

                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), false);

                // The view model's OnAppearing is skipped while IsTakePicture is set.
                // UpdateControls below still runs, so LoadCommand executes either way.
                if (!vm.IsTakePicture)
                {
                    vm.OnAppearing();
                }

                UpdateControls();

                if (GlobalValues.WireValidateOutput != null)
                {
                    // The SSN field is shown only when RequiereSs holds true. When there is no
                    // validate output, its visibility is left unchanged.
                    ssn2.IsVisible = GlobalValues.WireValidateOutput.Compliance.RequiereSs.HasValue && GlobalValues.WireValidateOutput.Compliance.RequiereSs.Value;
                }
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

        void Occupation_Tapped(object sender, EventArgs e)
        {
            OccupationPicker.Focus();
        }

        void Incomes_Tapped(object sender, EventArgs e)
        {
            IncomesPicker.Focus();
        }

        void OccupationPickerEntry_Focused(object sender, FocusEventArgs e)
        {
            // Focusing the entry is redirected to the picker, so the entry only displays the
            // choice and the native picker opens instead of a keyboard.
            if (Device.RuntimePlatform == Device.Android)
                OccupationPickerEntry.CursorPosition = 0;

            OccupationPickerEntry.Unfocus();
            OccupationPicker.Focus();
        }

        void IncomesPickerEntry_Focused(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
                IncomesPickerEntry.CursorPosition = 0;

            IncomesPickerEntry.Unfocus();
            IncomesPicker.Focus();
        }

        public Dictionary<string, bool> isDefaultGoBack()
        {
            // Both flags are false, and executeGoBack sends the back action through the view
            // model's BackCommand.
            return new Dictionary<string, bool> { { "defaultGoBack", false }, { "exceptionGoBack", false } };
        }

        public void executeGoBack()
        {
            ((SenderAdditionalInfoFiveViewModel)BindingContext).BackCommand.Execute(null);
        }

        private void OccupationPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender != null)
            {
                var PickerSelected = sender as Picker;
                // SelectedIndex is -1 when nothing is selected. Any other index is used directly,
                // so picker item 2 maps to Occupations[2], and the picker items must follow the
                // list's order.
                if (BindingContext is SenderAdditionalInfoFiveViewModel bc && PickerSelected.SelectedIndex > -1)
                {
                    bc.SelectOccupation = bc.Occupations[PickerSelected.SelectedIndex];
                }
            }
        }

        private void IncomesPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender != null)
            {
                var PickerSelected = sender as Picker;
                // This works the same way as the occupation handler: index n picks Incomes[n], and
                // -1 leaves SelectIncome unchanged.
                if (BindingContext is SenderAdditionalInfoFiveViewModel bc && PickerSelected.SelectedIndex > -1)
                {
                    bc.SelectIncome = bc.Incomes[PickerSelected.SelectedIndex];
                }
            }
        }
    }
}
