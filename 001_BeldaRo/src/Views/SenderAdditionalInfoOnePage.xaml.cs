/*
 * Code-behind for a page where the user gives the sender's date of birth and ID details: ID type,
 * number, expiration date, ID country and state, and ID pictures. The constructor creates the view
 * model and makes it the binding context. OnAppearing subscribes to language changes, sets up the
 * header and safe-area padding, and refreshes all texts. It then reads the compliance flags in
 * GlobalValues.WireValidateOutput to decide which sections show, and restores earlier "don't have
 * it" choices when AppShell.FromValidate is set. The check-box handlers dim or disable fields and
 * write flags into GlobalValues.AdditionalInfoInput, and back navigation is handed to the view
 * model's BackCommand.
 */
using BeldaRo.CustomForms;
using BeldaRo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    using System.Collections.Generic;
    using BeldaRo.Controls;
    using BeldaRo.Views.Interface;
    using BeldaRo.Localization;
    using Microsoft.AppCenter.Crashes;
    using Plugin.InputKit.Shared.Controls;
    using System;
    using BeldaRo.Data;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SenderAdditionalInfoOnePage : ContentPage, IBackPage
    {
        /// <summary>
        /// The same instance is set as BindingContext, so the casts of BindingContext further down
        /// reach this object unless the binding context is replaced.
        /// </summary>
        private SenderAdditionalInfoOneViewModel vm;

        public SenderAdditionalInfoOnePage()
        {
            InitializeComponent();
            vm = new SenderAdditionalInfoOneViewModel();
            // The view model gets the page's Navigation so its commands can push and pop pages on
            // this page's stack.
            vm.Navigation = Navigation;
            BindingContext = vm;

            // On iOS both date entries are read-only, so the dates cannot be typed in. On other
            // platforms they stay editable, and the Focused handlers still redirect to the
            // pickers.
            if (Device.RuntimePlatform == "iOS")
            {
                DOBDateEntry.IsReadOnly = true;
                ExpirationDateEntry.IsReadOnly = true;
            }
            else
            {
                DOBDateEntry.IsReadOnly = false;
                ExpirationDateEntry.IsReadOnly = false;
            }
        }


        /// <summary>
        /// Reassigns every label, placeholder and picker title from AppResources, so a language
        /// change shows up on the live page without rebuilding it.
        /// </summary>
        void UpdateControls(object s = null)
        {
            header.Title = AppResources.Transfer_AdditionalInfoStepTitle;
            L1.Text = AppResources.DateOfBirth;
            DOBDateEntry.Placeholder = AppResources.Transfer_PlaceHolder_Date;
            LbIdInfo.Text = AppResources.ID_Information_Title;
            CheckDontHave.Text = AppResources.EditRecipientDontHaveIt;
            CheckDontHavePicures.Text = AppResources.EditRecipientDontHaveIt;
            L2.Text = AppResources.Submit_Documents_IDType;
            IDPicker.Title = AppResources.Submit_Documents_IDTypePicker;
            L3.Text = AppResources.Submit_Documents_IDNumber;
            idnumber.Placeholder = AppResources.Submit_Documents_IDNumber_PlaceHolder;
            L4.Text = AppResources.Submit_Documents_ExpirationDate;
            ExpirationDateEntry.Placeholder = AppResources.Transfer_PlaceHolder_Date;
            L5.Text = AppResources.Add_IdCountry;
            CountryPicker.Title = AppResources.Add_SelectIdCountry;

            L6.Text = AppResources.Add_IdState;
            StatePicker.Title = AppResources.Add_SelectIdState;
            L7.Text = AppResources.Submit_Documents_IDPictures;
            L12.Text = AppResources.Submit_Documents_IDPictures_FB;
            L8.Text = AppResources.Submit_Documents_IDUpload;
            L9.Text = AppResources.Loading_Label;
            L10.Text = AppResources.Submit_Documents_IDUpload;
            L11.Text = AppResources.Loading_Label;
            SkipButton.Text = AppResources.Common_BackButton;
            NextBtn.Text = AppResources.Common_NextButton;
            InformationRequiredLabel.Text = AppResources.Required_Information;

            //Titulo de la persona
            var context = (SenderAdditionalInfoOneViewModel)BindingContext;
            // With no current sender, SenderName is left as it was. Otherwise it is rebuilt in the
            // current language around the sender's full name.
            if (context.CurrentSender != null)
            {
                context.SenderName = string.Format(AppResources.AdditionalInfo_ProvideInfoPerson, context.CurrentSender.FullName);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                // The subscriber key is the literal "FromAllPages" rather than this page.
                // OnDisappearing removes it with the same key and message, so the page reacts to
                // language changes only while it is shown.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", new Action<string>((s) =>
                {
                    UpdateControls(null);
                }));

                header.ShowsProgress = true;
                // Marks this page as step 5 in the header's progress display.
                header.CurrentStep = 5;
                // The safe-area setting is read here and at the padding step before it is switched
                // off further down. On first appearance these reads therefore see the page's
                // configured value.
                header.UseSafeArea = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>());
                // Bottom padding is only computed while it is still zero on iOS. It becomes
                // AppShell.PaddingBottomFooter when the safe area was in use, and 0 otherwise.
                if (Padding.Bottom == 0 && Device.RuntimePlatform == "iOS")
                {
                    Padding = new Thickness(0, 0, 0, Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>()) ? AppShell.PaddingBottomFooter : 0);
                }
                // Native safe-area handling is turned off because the page now supplies its own
                // bottom padding.
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
                // While vm.IsTakePicture is set, the view model's OnAppearing is skipped for this
                // appearance, so whatever it does on a normal appearance does not run on that
                // return.
                if (!vm.IsTakePicture)
                {
                    vm.OnAppearing();
                }
                UpdateControls();

                if (GlobalValues.WireValidateOutput != null)
                {
                    // The ID section is shown when either photo-ID flag is true. A null flag
                    // counts as not required, and ShowIdInfo is never set back to false here.
                    if ((GlobalValues.WireValidateOutput.Compliance.RequierePhotoId.HasValue && GlobalValues.WireValidateOutput.Compliance.RequierePhotoId.Value) || (GlobalValues.WireValidateOutput.Compliance.RequirePhotoIdImage.HasValue && GlobalValues.WireValidateOutput.Compliance.RequirePhotoIdImage.Value))
                    {
                        vm.ShowIdInfo = true;
                    }

                    // A null RequireDob hides the second DOB entry, just as false does.
                    if (GlobalValues.WireValidateOutput.Compliance.RequireDob.HasValue && GlobalValues.WireValidateOutput.Compliance.RequireDob.Value)
                    {
                        DOBDateEntry2.IsVisible = true;
                    }
                    else
                    {
                        DOBDateEntry2.IsVisible = false;
                    }

                    // When coming back from validation, the earlier "don't have it" choices are
                    // put back on the check boxes. The colours are set directly so the boxes look
                    // checked.
                    if (AppShell.FromValidate)
                    {
                        if (GlobalValues.AdditionalInfoInputBK != null && !GlobalValues.AdditionalInfoInput.IdIsAvailable)
                        {
                            CheckDontHave.IsChecked = true;
                            CheckDontHave.BoxBackgroundColor = (Color)Application.Current.Resources["Apple"];
                            CheckDontHave.BorderColor = (Color)Application.Current.Resources["Apple"];
                            // Greys out and disables the ID fields, matching the restored check.
                            HaveIdInfo();
                        }

                        // Picures
                        if ((GlobalValues.AdditionalInfoInputBK != null) && (!GlobalValues.AdditionalInfoInputBK.IsPhotoIdAvailable))
                        {
                            CheckDontHavePicures.IsChecked = true;
                            CheckDontHavePicures.BoxBackgroundColor = (Color)Application.Current.Resources["Apple"];
                            CheckDontHavePicures.BorderColor = (Color)Application.Current.Resources["Apple"];
                            // Disables the picture controls and dims the four image elements to
                            // half opacity. These are the same values
                            // CheckDontHavePicures_CheckChanged uses when checked.
                            vm.IsEnabledIDPictures = false;
                            filledFrontImage.Opacity = 0.5;
                            front1.Opacity = 0.5;
                            back1.Opacity = 0.5;
                            filledFrontImage2.Opacity = 0.5;
                            // Keeps the shared input flag in step with the restored check box.
                            GlobalValues.AdditionalInfoInput.NotHave_IDPictures = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during setup is reported to App Center and swallowed. Steps after
                // the failing one are skipped, but the page still appears.
                Crashes.TrackError(ex);
            }

        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        /// <summary>
        /// Focusing the text entry drops focus at once and opens the date picker, so the value
        /// comes from the picker.
        /// </summary>
        private void ExpirationDateEntry_Focused(object sender, FocusEventArgs e)
        {
            ExpirationDateEntry.Unfocus();
            ExpirationDatePicker.Open();
        }

        /// <summary>
        /// Writes both the displayed text and the view model date. With "MM/dd/yyyy", 3 July 1990
        /// becomes "07/03/1990"; the "/" is the current culture's date separator, so a culture
        /// using "." gives "07.03.1990".
        /// </summary>
        private void ExpirationDatePickerOK()
        {
            ExpirationDateEntry.Text = ExpirationDatePicker.Date.ToString("MM/dd/yyyy");
            vm.IdExpirationDate = ExpirationDatePicker.Date;
        }

        private void DOBDateEntry_Focused(object sender, FocusEventArgs e)
        {
            DOBDateEntry.Unfocus();
            DOBDatePicker.Open();
        }

        /// <summary>
        /// Same as the expiration handler: the entry shows the formatted text, and vm.DOB receives
        /// the DateTime value.
        /// </summary>
        private void DOBDatePickerOK()
        {
            DOBDateEntry.Text = DOBDatePicker.Date.ToString("MM/dd/yyyy");
            vm.DOB = DOBDatePicker.Date;
        }

        void Country_Tapped(object sender, EventArgs e)
        {
            CountryPicker.Focus();
        }

        void State_Tapped(object sender, EventArgs e)
        {
            StatePicker.Focus();
        }

        /// <summary>
        /// Checked calls HaveIdInfo to disable the ID fields, and unchecked restores them. The
        /// border always ends up SecondaryColor, and this handler writes nothing to GlobalValues.
        /// </summary>
        void CheckBox_CheckChanged(object sender, EventArgs e)
        {
            var tmp = sender as CheckBox;
            (sender as CheckBox).BoxBackgroundColor = (sender as CheckBox).IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
            tmp.BorderColor = (Color)Application.Current.Resources["SecondaryColor"];

            if (tmp.IsChecked)
            {
                HaveIdInfo();
            }
            else
            {
                // These values undo HaveIdInfo field by field: full opacity, enabled, the
                // #FF7E8288 borders and transparent backgrounds. The exception is the expiration
                // entry, which keeps #FCFCFC.
                IDPicker1.BorderColor = Color.FromHex("#FF7E8288");
                IDPicker1.Opacity = 1;
                IDPicker.IsEnabled = true;
                IDPicker.Opacity = 1;
                IDPicker.BackgroundColor = Color.Transparent;
                idnumber.IsEnabled = true;
                idnumber.Opacity = 1;
                idnumber.BackgroundColor = Color.Transparent;
                ExpirationDateEntry.IsEnabled = true;
                ExpirationDateEntry.Opacity = 1;
                ExpirationDateEntry.BackgroundColor = Color.FromHex("#FCFCFC");
                CountryPicker1.BorderColor = Color.FromHex("#FF7E8288");
                CountryPicker1.Opacity = 1;
                CountryPicker.IsEnabled = true;
                CountryPicker.Opacity = 1;
                CountryPicker.BackgroundColor = Color.Transparent;
                StatePicker1.BorderColor = Color.FromHex("#FF7E8288");
                StatePicker1.Opacity = 1;
                StatePicker.IsEnabled = true;
                StatePicker.Opacity = 1;
                StatePicker.BackgroundColor = Color.Transparent;
                Pictures1.IsEnabled = true;
                Pictures1.Opacity = 1;
                Pictures1.BackgroundColor = Color.Transparent;
            }
        }

        /// <summary>
        /// Disables the ID type, number, expiration date, country, state and pictures controls. It
        /// dims each to 0.6 opacity with a light #FCFCFC background and lighter #E3E4E5 borders.
        /// </summary>
        void HaveIdInfo()
        {
            IDPicker1.BorderColor = Color.FromHex("#E3E4E5");
            IDPicker1.Opacity = .6;
            IDPicker.IsEnabled = false;
            IDPicker.Opacity = .6;
            IDPicker.BackgroundColor = Color.FromHex("#FCFCFC");
            idnumber.IsEnabled = false;
            idnumber.Opacity = .6;
            idnumber.BackgroundColor = Color.FromHex("#FCFCFC");
            ExpirationDateEntry.IsEnabled = false;
            ExpirationDateEntry.Opacity = .6;
            ExpirationDateEntry.BackgroundColor = Color.FromHex("#FCFCFC");
            CountryPicker1.BorderColor = Color.FromHex("#E3E4E5");
            CountryPicker1.Opacity = .6;
            CountryPicker.IsEnabled = false;
            CountryPicker.Opacity = .6;
            CountryPicker.BackgroundColor = Color.FromHex("#FCFCFC");
            StatePicker1.BorderColor = Color.FromHex("#E3E4E5");
            StatePicker1.Opacity = .6;
            StatePicker.IsEnabled = false;
            StatePicker.Opacity = .6;
            StatePicker.BackgroundColor = Color.FromHex("#FCFCFC");
            Pictures1.IsEnabled = false;
            Pictures1.Opacity = .6;
            Pictures1.BackgroundColor = Color.FromHex("#FCFCFC");
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            IDPicker.Focus();
        }

        void DOBDateEntry_Tapped(object sender, EventArgs e)
        {
            DOBDatePicker.Open();
        }
        void ExpirationDateEntry_Tapped(object sender, EventArgs e)
        {
            ExpirationDatePicker.Open();
        }

        /// <summary>
        /// Checked means the ID info is not available. vm.IsEnabledIDInfo and IdIsAvailable become
        /// false and NotHave_IDInfo becomes true, so the last two are always opposite after this
        /// runs. The five field containers drop to 0.5 opacity.
        /// </summary>
        void CheckPhone_CheckChanged(object sender, EventArgs e)
        {
            var product = sender as CheckBox;
            product.BoxBackgroundColor = (sender as CheckBox).IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
            product.BorderColor = product.IsChecked ? (Color)Application.Current.Resources["Apple"] : (Color)Application.Current.Resources["SecondaryColor"];
            vm.IsEnabledIDInfo = !product.IsChecked;
            GlobalValues.AdditionalInfoInput.IdIsAvailable = !product.IsChecked;

            IDPicker1.Opacity = !product.IsChecked ? 1 : 0.5;
            idnumber.Opacity = !product.IsChecked ? 1 : 0.5;
            ExpirationDateEntry.Opacity = !product.IsChecked ? 1 : 0.5;
            CountryPicker1.Opacity = !product.IsChecked ? 1 : 0.5;
            StatePicker1.Opacity = !product.IsChecked ? 1 : 0.5;

            GlobalValues.AdditionalInfoInput.NotHave_IDInfo = (sender as CheckBox).IsChecked;
        }

        /// <summary>
        /// Mirrors the ID-info handler for pictures. Checked disables the picture controls, halves
        /// the four image opacities and sets NotHave_IDPictures to true; unchecking reverses all
        /// three.
        /// </summary>
        void CheckDontHavePicures_CheckChanged(object sender, EventArgs e)
        {
            var product = sender as CheckBox;
            product.BoxBackgroundColor = (sender as CheckBox).IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
            product.BorderColor = product.IsChecked ? (Color)Application.Current.Resources["Apple"] : (Color)Application.Current.Resources["SecondaryColor"];
            vm.IsEnabledIDPictures = !product.IsChecked;

            filledFrontImage.Opacity = !product.IsChecked ? 1 : 0.5;
            front1.Opacity = !product.IsChecked ? 1 : 0.5;
            back1.Opacity = !product.IsChecked ? 1 : 0.5;
            filledFrontImage2.Opacity = !product.IsChecked ? 1 : 0.5;

            GlobalValues.AdditionalInfoInput.NotHave_IDPictures = product.IsChecked;
        }

        /// <summary>
        /// The read-only entry only opens the real picker. On Android the cursor is reset to the
        /// start first; the entry then gives up focus, and focusing the Picker opens its selection
        /// dialog.
        /// </summary>
        private void IDPickerEntry_Focused(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                IDPickerEntry.CursorPosition = 0;
            }
            IDPickerEntry.Unfocus();
            IDPicker.Focus();
        }
        private void CountryPickerEntry_Focused(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                CountryPickerEntry.CursorPosition = 0;
            }
            CountryPickerEntry.Unfocus();
            CountryPicker.Focus();
        }
        private void StatePickerEntry_Focused(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                StatePickerEntry.CursorPosition = 0;
            }
            StatePickerEntry.Unfocus();
            StatePicker.Focus();
        }

        /// <summary>
        /// Only a real selection is passed on. A cleared picker (index -1 or null item) leaves the
        /// view model's SelectedState unchanged.
        /// </summary>
        private void StatePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            if (picker != null && picker.SelectedItem != null && picker.SelectedIndex > -1)
            {

                ((SenderAdditionalInfoOneViewModel)BindingContext).SelectedState = picker.SelectedItem as Data.ConfigurationStatesOutput.StatesOutput;

            }
        }

        /// <summary>
        /// Both keys report false. Back navigation for this page is instead routed through
        /// executeGoBack below.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            return new Dictionary<string, bool> { { "defaultGoBack", false }, { "exceptionGoBack", false } };
        }

        /// <summary>
        /// Delegates back navigation to the view model's BackCommand with no parameter.
        /// </summary>
        public void executeGoBack()
        {
            ((SenderAdditionalInfoOneViewModel)BindingContext).BackCommand.Execute(null);
        }
    }
}
