/*
 * Code-behind for a document-submission form that builds its own SubmitDocumentsViewModel, binds
 * it, and relays picker, entry and tap events to it. The view model is the shared state: handlers
 * write the chosen state name and expiration date into its AdditionalInfoInput and open pickers
 * only once their lists hold items. On each appearance the page refreshes its localized texts, may
 * start the view model's loading, and subscribes to language-change messages. It unsubscribes when
 * it disappears, and the back-navigation members hand control to the view model's BackCommand.
 */
using System;
using System.Collections.Generic;
using BeldaRo.Controls;
using BeldaRo.Data;
using BeldaRo.Data.ConfigurationStatesOutput;
using BeldaRo.Effects;
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using BeldaRo.Views.Interface;

namespace BeldaRo.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SubmitDocumentsPage : ContentPage, IBackPage
    {
        SubmitDocumentsViewModel vm;

        public SubmitDocumentsPage()
        {
            InitializeComponent();

            vm = new SubmitDocumentsViewModel();

            // Navigation is handed over before the view model becomes the BindingContext, so it is
            // already set when bindings first read the view model.
            vm.Navigation = this.Navigation;
            this.BindingContext = vm;

            // On iOS the expiration entry is read-only and the date is chosen through
            // ExpirationDatePicker instead of typed; on other platforms it stays editable.
            if (Device.RuntimePlatform == "iOS")
            {
                ExpirationDateEntry.IsReadOnly = true;
            }
            else
            {
                ExpirationDateEntry.IsReadOnly = false;
            }


            NextBtn.IsEnabled = true;
        }

        /// <summary>
        /// Rewrites every label, placeholder and picker title from AppResources in the current
        /// language, so running it again after a language switch relabels the whole form. When the
        /// view model's IsTakePicture flag is set, only the texts are refreshed and LoadAPIs is not
        /// called.
        /// </summary>
        private void UpdateControls(object p = null)
        {
            Header.Title = AppResources.Submit_Documents_Title;
            L1.Text = AppResources.Submit_Documents_Warning;
            L2.Text = AppResources.Manage_Submit_Documents_IDType;
            IdTypePicker.Title = AppResources.Submit_Documents_IDTypePicker;
            L3.Text = AppResources.Manage_Submit_Documents_IDNumber;
            IdNumberEntry.Placeholder = AppResources.Submit_Documents_IDNumber_PlaceHolder;
            L4.Text = AppResources.Manage_Submit_Documents_Country;
            CountryPicker.Title = AppResources.TransferStylesAndAmount_SelectCountryPicker_Placeholder;
            L5.Text = AppResources.Manage_Submit_Documents_StateOrProvince;
            StatePicker.Title = AppResources.EditRecipientStateOrProvince_PlaceHolder;
            L6.Text = AppResources.Manage_Submit_Documents_ExpirationDate;
            L7.Text = AppResources.Submit_Documents_IDPictures;
            L8.Text = AppResources.Submit_Documents_IDFront;
            L9.Text = AppResources.Submit_Documents_IDBack;
            L10.Text = AppResources.Manage_Submit_Documents_IncomeVerification;
            L11.Text = AppResources.Submit_Documents_IDUpload;
            L12.Text = AppResources.Loading_Label;
            L13.Text = AppResources.Loading_Label;
            L14.Text = AppResources.Loading_Label;
            IncomeVerificationPicker.Title = AppResources.Submit_Documents_IncomeVerification_PlaceHolder_2;
            NextBtn.Text = AppResources.Submit_Documents_Submit;
            

            if (!vm.IsTakePicture)
            {
                vm.LoadAPIs();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // The subscriber key is the literal "FromAllPages", and the same pair is removed
                // in OnDisappearing so the callback is not kept once the page is gone.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", s =>
                {
                    this.UpdateControls();
                });

                Header.UseSafeArea = this.On<iOS>().UsingSafeArea();

                // The zero-bottom check applies footer padding only once: after Padding.Bottom is
                // set to a nonzero PaddingBottomFooter, later appearances skip this branch.
                if (this.Padding.Bottom == 0 && Device.RuntimePlatform == "iOS")
                {
                    this.Padding = new Thickness(0, 0, 0, this.On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                }

                this.On<iOS>().SetUseSafeArea(false);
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

        private void StatePicker1_SelectedIndexChanged(object sender, EventArgs e)
        {
            vm.CountryChanged();
        }

        /// <summary>
        /// Each tap handler opens its picker only when the bound list exists and has at least one
        /// item, so an empty or not yet loaded picker is never focused.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            SubmitDocumentsViewModel model = this.BindingContext as SubmitDocumentsViewModel;
            if (model != null)
            {
                if (model.IdTypesList != null && model.IdTypesList.Count > 0)
                {
                    IdTypePicker.Focus();
                }
            }
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            SubmitDocumentsViewModel model = this.BindingContext as SubmitDocumentsViewModel;
            if (model != null)
            {
                if (model.Countries != null && model.Countries.Count > 0)
                {
                    CountryPicker.Focus();
                }
            }
        }

        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            SubmitDocumentsViewModel model = this.BindingContext as SubmitDocumentsViewModel;
            if (model != null)
            {
                if (model.States != null && model.States.Count > 0)
                {
                    StatePicker.Focus();
                }
            }
        }

        private void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            SubmitDocumentsViewModel model = this.BindingContext as SubmitDocumentsViewModel;
            if (model != null)
            {
                if (model.IncomeTypes != null && model.IncomeTypes.Count > 0)
                {
                    IncomeVerificationPicker.Focus();
                }
            }
        }

        /// <summary>
        /// The date is stored in the view model before the entry text is written; the "MM/dd/yyyy"
        /// pattern gives zero-padded month and day, and .NET replaces "/" with the current
        /// culture's date separator.
        /// </summary>
        private void ExpirationDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            ExpirationDateEntry.Effects.Add(new NoKeyboardEffect());
            vm.AdditionalInfoInput.IdExpirationDate = ExpirationDatePicker.Date;
            ExpirationDateEntry.Text = ExpirationDatePicker.Date.ToString("MM/dd/yyyy");
        }

        /// <summary>
        /// Focus is dropped at once and the date picker opened, so the entry never holds focus for
        /// typing and no keyboard stays open over the picker.
        /// </summary>
        private void ExpirationDateEntry_Focused(object sender, FocusEventArgs e)
        {
            ExpirationDateEntry.Unfocus();

            ExpirationDatePicker.Open();
        }

        private void TapGestureRecognizer_Tapped_4(object sender, EventArgs e)
        {
            ExpirationDateEntry.Unfocus();

            ExpirationDatePicker.Open();
        }

        
        private void ExpirationDate_OkButton()
        {
            try
            {
                ExpirationDateEntry.Text = ExpirationDatePicker.Date.ToString("MM/dd/yyyy");
                vm.AdditionalInfoInput.IdExpirationDate = ExpirationDatePicker.Date;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void IdTypePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            ValidateFields();
        }

        private void CountryPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            ValidateFields();
        }

        /// <summary>
        /// IdState takes the Name of the selected StatesOutput. It is set to null when nothing is
        /// selected or the item is not a StatesOutput, so an old state name is not kept after the
        /// selection is cleared.
        /// </summary>
        private void StatePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            SubmitDocumentsViewModel model = this.BindingContext as SubmitDocumentsViewModel;
            if (model != null)
            {
                StatesOutput selectedItem = StatePicker.SelectedItem as StatesOutput;
                if (selectedItem != null)
                {
                    model.AdditionalInfoInput.IdState = selectedItem.Name;
                }
                else
                {
                    model.AdditionalInfoInput.IdState = null;
                }
            }

            ValidateFields();
        }

        private void IncomeVerificationPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            ValidateFields();
        }

        private void IdNumberEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
        }

        private void ExpirationDateEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
        }

        private void ValidateFields()
        {
        }

        /// <summary>
        /// Builds a new map on each call with both "defaultGoBack" and "exceptionGoBack" set to
        /// false.
        /// </summary>
        public Dictionary<String, Boolean> isDefaultGoBack()
        {
            var resultFunctionality = new Dictionary<String, Boolean>();
            resultFunctionality.Add("defaultGoBack", false);
            resultFunctionality.Add("exceptionGoBack", false);
            return resultFunctionality;
        }

        /// <summary>
        /// Casts the BindingContext back to SubmitDocumentsViewModel and runs its BackCommand with
        /// a null parameter; the cast throws if the context has been replaced by another type.
        /// </summary>
        public void executeGoBack()
        {
            ((SubmitDocumentsViewModel)this.BindingContext).BackCommand.Execute(null);

        }
    }
}
