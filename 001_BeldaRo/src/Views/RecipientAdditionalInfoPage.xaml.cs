/*
 * Runs the page where a transfer collects extra recipient details: CPF, phone, street address,
 * state, city and ZIP. The constructor passes its arguments into the view model that XAML creates,
 * attaches the Appearing and Disappearing handlers, and disables Next. The checkbox and picker
 * handlers write the user's choice into the view model's CurrentRecipient, and every input handler
 * then calls ValidateFields. ValidateFields enables Next only when each field marked as shown in
 * AppShell.fieldsToShow is filled or opted out. Labels are set on appearing and again on each
 * language-change message received while the page is visible.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.ViewModels;
using BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput;
using BeldaRo.Controls;
using BeldaRo.Utils;
using BeldaRo.Data.Recipients.RecipientUpdateInput;
using Plugin.InputKit.Shared.Controls;
using BeldaRo.Data.ConfigurationStatesOutput;
using BeldaRo.Data.Configuration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using BeldaRo.Views.Interface;
using BeldaRo.Localization;
using Microsoft.AppCenter.Crashes;
using BeldaRo.Enums;
using Application = Xamarin.Forms.Application;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;
using Picker = Xamarin.Forms.Picker;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipientAdditionalInfoPage : ContentPage , IBackPage
    {
        /// <summary>
        /// Every cast of BindingContext here assumes it is a RecipientAdditionalInfoViewModel, so
        /// any other BindingContext throws InvalidCastException. Navigation is handed to the view
        /// model, which runs BackCommand for this page.
        /// </summary>
        public RecipientAdditionalInfoPage(FieldsToShow fields, ValidateAdditionalRecipientInfoOutput validateAdditionalInfo = null, bool fromValidateInfo = false, bool shortcut = false, int? level = null)
        {
            // This must run before the casts below, because it sets up the BindingContext they
            // read and the named controls used later.
            InitializeComponent();
            ((RecipientAdditionalInfoViewModel)BindingContext).ValidateAdditionalRecipientInfoOutput = validateAdditionalInfo;
            ((RecipientAdditionalInfoViewModel)BindingContext).FieldsToShow = fields;
            ((RecipientAdditionalInfoViewModel)BindingContext).Navigation = Navigation;
            ((RecipientAdditionalInfoViewModel)BindingContext).FromValidateInfo = fromValidateInfo;
            ((RecipientAdditionalInfoViewModel)BindingContext).Shortcut = shortcut;
            ((RecipientAdditionalInfoViewModel)BindingContext).Level = level;
            // Handlers are attached here, but UpdateControls first runs only when Appearing fires.
            AttachEventhandlers();
            // Neither the constructor nor the Appearing handler calls ValidateFields, so Next
            // stays disabled until the first input change triggers validation, even if the data is
            // prefilled.
            NextBtn.IsEnabled = false;
            // This covers the case where the page is entered from validation with no recipient
            // yet: an empty RecipientUpdateInput is created so the handlers can write
            // CurrentRecipient.State, City and the other fields. In every other case
            // CurrentRecipient is used as the view model left it.
            if (((RecipientAdditionalInfoViewModel)BindingContext).FromValidateInfo && ((RecipientAdditionalInfoViewModel)BindingContext).CurrentRecipient == null)
            {
                ((RecipientAdditionalInfoViewModel)BindingContext).CurrentRecipient = new RecipientUpdateInput();
            }

        }
        /// <summary>
        /// Reapplies every visible string from AppResources, so running it again after a language
        /// change relabels the whole page in the new culture.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            
                header.Title = AppResources.Transfer_RecipientInfoStepTitle;
                L00.Text = AppResources.Transfer_AdditionalInfoStepTitle;
                L0.Text = AppResources.RAIP_CPFNumber;
                ErrorLabel0.Text = AppResources.RAIP_NumbersOnly;
                L1.Text = AppResources.Phone;
                CheckPhone.Text = AppResources.EditRecipientDontHaveIt;
                PhoneEntry.Placeholder = AppResources.RAIP_EnterPhoneNumber;
                ErrorLabel1.Text = AppResources.EditRecipientPhoneLegend;
                L2.Text = AppResources.Transfer_Recipient_Address;
                CheckAddress.Text = AppResources.EditRecipientDontHaveIt;
                StreetAddressEntry.Placeholder = AppResources.Transfer_Recipient_StreetAddress_PlaceHolder;
                L3.Text = AppResources.Transfer_Recipient_StreetAddress;
                L4.Text = AppResources.EditRecipientStateOrProvince;
                StatePicker.Title = AppResources.RAIP_SelectState;
                L5.Text = AppResources.EditRecipientCity;
                CityPicker.Title = AppResources.RAIP_SelectCity;
                L6.Text = AppResources.EditRecipientZIPCode;
                ZipEntry.Placeholder = AppResources.EditRecipient_ZipCode_PlaceHolder;
                SkipButton.Text = AppResources.Common_BackButton;
                NextBtn.Text = AppResources.Common_NextButton;
                // RecipientName is rebuilt only when RecipientDetails is loaded; the localized
                // template receives FullName as its argument.
                if (((RecipientAdditionalInfoViewModel)BindingContext).RecipientDetails != null)
                    ((RecipientAdditionalInfoViewModel)BindingContext).RecipientName = string.Format(AppResources.AdditionalInfo_ProvideInfoPerson, ((RecipientAdditionalInfoViewModel)BindingContext).RecipientDetails.FullName);
                InformationRequiredLabel.Text = AppResources.Required_Information;
            
        }

        private void AttachEventhandlers()
        {
            
            // Exceptions thrown while the page appears are reported to App Center through
            // Crashes.TrackError, so they do not escape the event.
            Appearing += (sender, e) =>
            {
                try
                {

                    // Paired with the Unsubscribe in Disappearing, so relabelling happens only
                    // while the page is on screen.
                    MessagingCenter.Subscribe<string>("FromAllPages", $@"{MessageType.ChangeLanguage}", (s) => UpdateControls());
                    header.ShowsProgress = true;
                            // This step number is kept only if BindingContext is not the view
                            // model; otherwise it is overwritten with 5 below.
                            header.CurrentStep = 3;
                    RecipientAdditionalInfoViewModel view = this.BindingContext as RecipientAdditionalInfoViewModel;
                    if (view != null)
                    {
                        UpdateControls();
                        header.CurrentStep = 5;
                        header.UseSafeArea = this.On<Xamarin.Forms.PlatformConfiguration.iOS>().UsingSafeArea();
                        // On iOS, bottom padding is added once, as AppShell.PaddingBottomFooter
                        // when safe area was on. Platform safe area is then switched off so the
                        // inset is not applied twice.
                        if (Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
                            Padding = new Thickness(0,0,0,this.On<Xamarin.Forms.PlatformConfiguration.iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                        this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(false);
                        // The view model's OnAppearing runs after the labels have been set.
                        view.OnAppearing();
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            };
            // Mirrors Appearing: it drops the language subscription and lets the view model
            // release its state.
            Disappearing += (sender, e) =>
            {
                MessagingCenter.Unsubscribe<string>("FromAllPages", $@"{MessageType.ChangeLanguage}");
                RecipientAdditionalInfoViewModel view = this.BindingContext as RecipientAdditionalInfoViewModel;
                if (view != null)
                {
                    
                    view.OnDisappearing();
                }
            };

        }

        /// <summary>
        /// SelectedCity is cleared before LoadCities, so a city from the previous state is not kept
        /// with the new state. The state name is then written to CurrentRecipient for validation.
        /// </summary>
        void StatePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            ((RecipientAdditionalInfoViewModel)BindingContext).SelectedCity = null;
            ((RecipientAdditionalInfoViewModel)BindingContext).LoadCities();
            RecipientAdditionalInfoViewModel view = this.BindingContext as RecipientAdditionalInfoViewModel;
            if (view != null)
            {
                var selectedItem = picker.SelectedItem as StatesOutput;
                view.CurrentRecipient.State = selectedItem.Name;
            }
            ValidateFields();
        }

        /// <summary>
        /// Checking the box stores PhoneNotAvailable and greys out and disables PhoneEntry. Text
        /// already typed is left as it is, and ValidateFields accepts the phone whenever the box is
        /// checked.
        /// </summary>
        void CheckPhone_CheckChanged(object sender, EventArgs e)
        {
            var checkbox = sender as CheckBox;
            checkbox.BoxBackgroundColor = checkbox.IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
            checkbox.BorderColor = checkbox.IsChecked ? (Color)Application.Current.Resources["Apple"] : (Color)Application.Current.Resources["SecondaryColor"];
            PhoneEntry.BorderColor = checkbox.IsChecked ? (Color)Application.Current.Resources["SilverSand"] : (Color)Application.Current.Resources["CharcoalGray80"];
            ((RecipientAdditionalInfoViewModel)BindingContext).CurrentRecipient.PhoneNotAvailable = checkbox.IsChecked;
            ((RecipientAdditionalInfoViewModel)BindingContext).PhoneBKChecked = checkbox.IsChecked;
            if (checkbox.IsChecked)
            {
                PhoneEntry.IsEnabled = false;
                PhoneEntry.Opacity = 0.5;
                PhoneEntry.BackgroundColor = Color.FromHex("#FCFCFC");

            }
            else
            {
                PhoneEntry.IsEnabled = true;
                PhoneEntry.Opacity = 1;
                PhoneEntry.BackgroundColor = Color.Transparent;
            }
            ValidateFields();
        }

        /// <summary>
        /// Same pattern as the phone checkbox, applied to the street address and
        /// AddressNotAvailable.
        /// </summary>
        void CheckAddress_CheckChanged(object sender, EventArgs e)
        {
            var checkbox = sender as CheckBox;
            checkbox.BoxBackgroundColor = checkbox.IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
            checkbox.BorderColor = checkbox.IsChecked ? (Color)Application.Current.Resources["Apple"] : (Color)Application.Current.Resources["SecondaryColor"];
            StreetAddressEntry.BorderColor = checkbox.IsChecked ? (Color)Application.Current.Resources["SilverSand"] : (Color)Application.Current.Resources["CharcoalGray80"];
            ((RecipientAdditionalInfoViewModel)BindingContext).CurrentRecipient.AddressNotAvailable = checkbox.IsChecked;
            ((RecipientAdditionalInfoViewModel)BindingContext).AddressBKChecked = checkbox.IsChecked;
            if (checkbox.IsChecked)
            {
                StreetAddressEntry.IsEnabled = false;
                StreetAddressEntry.Opacity = 0.5;
                StreetAddressEntry.BackgroundColor = Color.FromHex("#FCFCFC");
            }
            else
            {
                StreetAddressEntry.IsEnabled = true;
                StreetAddressEntry.Opacity = 1;
                StreetAddressEntry.BackgroundColor = Color.Transparent;
            }
            ValidateFields();
        }

        /// <summary>
        /// Tapping the city row opens the picker by giving it focus.
        /// </summary>
        void city_Tapped(object sender, EventArgs e)
        {
            CityPicker.Focus();
        }

        void state_Tapped(object sender, EventArgs e)
        {
            StatePicker.Focus();
        }

        /// <summary>
        /// ValidateFields reads CurrentRecipient, not the entry text, so typed text counts only
        /// once it reaches CurrentRecipient.
        /// </summary>
        void PhoneEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
        }

        void StreetAddressEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
        }

        void ZipEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
        }

        /// <summary>
        /// A null selection, such as after the city list is reset, stores an empty string, which
        /// ValidateFields treats as missing.
        /// </summary>
        void CityPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            RecipientAdditionalInfoViewModel view = this.BindingContext as RecipientAdditionalInfoViewModel;
            if (view != null)
            {
                if (picker.SelectedItem != null)
                {
                    var selectedItem = picker.SelectedItem as CitiesOutput;
                    view.CurrentRecipient.City = selectedItem.Name;
                }
                else
                {
                    view.CurrentRecipient.City = string.Empty;
                }
            }
            ValidateFields();
        }

        void ValidateFields()
        {
            // Each flag starts false and becomes true when its field is hidden, opted out through
            // a checkbox, or non-empty. State, city and ZIP have no opt-out.
            bool validateCPF = false;
            bool validatePhone = false;
            bool validateStreetAddress = false;
            bool validateState = false;
            bool validateCity = false;
            bool validateZIP = false;

            // If BindingContext is not the view model, NextBtn keeps its current state.
            RecipientAdditionalInfoViewModel view = this.BindingContext as RecipientAdditionalInfoViewModel;
            if (view != null)
            {

                /* 1 Validate CPF */
                if (!AppShell.fieldsToShow.ShowCPF || view.ValidateAdditionalRecipientInfoOutput != null && !view.ValidateAdditionalRecipientInfoOutput.CpfRequired || !string.IsNullOrEmpty(view.CurrentRecipient.Cpf))
                    validateCPF = true;
                /* 2 Validate Phone */
                if (!AppShell.fieldsToShow.ShowPhone || CheckPhone.IsChecked || !string.IsNullOrEmpty(view.CurrentRecipient.Phone))
                    validatePhone = true;

                /*validateStreetAddress*/
                if (!AppShell.fieldsToShow.ShowAddress || CheckAddress.IsChecked || !string.IsNullOrEmpty(view.CurrentRecipient.Address))
                    validateStreetAddress = true;
                /*validateState*/
                if (!AppShell.fieldsToShow.ShowState || !string.IsNullOrEmpty(view.CurrentRecipient.State))
                    validateState = true;
                /*validateCity*/
                if (!AppShell.fieldsToShow.ShowCity || !string.IsNullOrEmpty(view.CurrentRecipient.City))
                    validateCity = true;
                /*validateZIP*/
                if (!AppShell.fieldsToShow.ShowZip || !string.IsNullOrEmpty(view.CurrentRecipient.Zip))
                    validateZIP = true;

                // In the CPF test, && binds tighter than ||. The shown flags come from
                // AppShell.fieldsToShow, not from the FieldsToShow passed to the constructor.
                // Example: ShowCPF is true, CpfRequired is false and Cpf is empty, so CPF passes;
                // but ShowPhone is true, the box is unchecked and Phone is empty, so Next stays
                // disabled.
                NextBtn.IsEnabled = validateCPF && validatePhone && validateStreetAddress && validateState && validateCity && validateZIP;
            }

        }

        /// <summary>
        /// Part of the IBackPage implementation, together with executeGoBack. Each call returns a
        /// new dictionary with both flags false.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            return new Dictionary<string, bool>()
            {
                { "defaultGoBack", false },
                { "exceptionGoBack", false }
            };
        }

        /// <summary>
        /// Back navigation goes to the view model's BackCommand with a null parameter, which uses
        /// the Navigation set in the constructor.
        /// </summary>
        public void executeGoBack()
        {
            ((RecipientAdditionalInfoViewModel)BindingContext).BackCommand.Execute(null);
        }
    }
}
