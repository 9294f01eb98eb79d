/*
 * Edits a recipient's phone number and street address, where a "don't have it" checkbox beside
 * each field disables that field. The constructor keeps the RecipientUpdateInput and sets the
 * checkboxes from its not-available flags. OnAppearing localizes the texts, subscribes to language
 * changes, sets iOS safe-area padding, has the view model load the recipient and then runs
 * ValidateToContinue. A change to either checkbox, or to the phone or street text, runs
 * ValidateToContinue again; it restyles the inputs and decides whether the save button is enabled.
 * Back navigation goes through the view model's BackCommand.
 */
using System;
using BeldaRo.Data.Recipients;
using BeldaRo.Data.Recipients.RecipientUpdateInput;
using BeldaRo.Extensions;
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditRecipientPhoneAddressPage : ContentPage, IBackPage
    {
        /// <summary>
        /// Kept for OnAppearing, which passes it to LoadReceiverDetails each time the page appears,
        /// not only the first time.
        /// </summary>
        RecipientUpdateInput recipient;
        public static string TAG = nameof(EditRecipientPhoneAddressPage);

        public EditRecipientPhoneAddressPage (RecipientUpdateInput Recipient)
        {
            recipient = Recipient;
			InitializeComponent();
            ((EditRecipientPhoneAddressViewModel)BindingContext).Navigation = Navigation;

            // The checkboxes exist only after InitializeComponent, so they are seeded here from
            // the recipient's not-available flags.
            CheckPhone.IsChecked = recipient.PhoneNotAvailable;
            CheckAddress.IsChecked = recipient.AddressNotAvailable;
            
        }
        /// <summary>
        /// Reads every text again from AppResources, so calling it after a language change relabels
        /// the page in place. It ends by asking the view model for the phone pattern of its current
        /// recipient.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            this.Header.Title = AppResources.EditRecipientPhoneTitle;

            this.L1.Text = AppResources.Phone;
            this.L2.Text = AppResources.Transfer_Recipient_Address;
            this.L3.Text = AppResources.Transfer_Recipient_StreetAddress;

            this.L4.Text = AppResources.EditRecipientStateOrProvince;
            this.L5.Text = AppResources.EditRecipientCity;
            this.L6.Text = AppResources.EditRecipientZIPCode;

            this.CheckPhone.Text = AppResources.EditRecipientDontHaveIt;
            this.PhoneEntry.Placeholder = AppResources.EditRecipientPhonePlaceholder;
            this.CheckAddress.Text = AppResources.EditRecipientDontHaveIt;
            this.StreetAddressEntry.Placeholder = AppResources.EditRecipientAddressPlaceholder;

            this.StatePicker.Title = AppResources.EditRecipientStateOrProvince;

            this.CityPicker.Title = AppResources.EditRecipientCity;

            this.NextBtn.Text = AppResources.Save_Changes;

            this.ZipEntry.Placeholder = AppResources.EditRecipient_ZipCode_PlaceHolder;

            ((EditRecipientPhoneAddressViewModel)BindingContext).GetPhoneRegex(((EditRecipientPhoneAddressViewModel)BindingContext).CurrentRecipient);
        }
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Subscribed on every appearance and removed in OnDisappearing. Keeping the two
                // calls paired stops a second handler from piling up when the page is shown again.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", s =>
                {
                    this.UpdateControls(s);
                });
                this.UpdateControls();

                this.Header.UseSafeArea = On<iOS>().UsingSafeArea();

                // Only a zero bottom padding is replaced, so showing the page again does not add
                // the footer padding twice. It is PaddingBottomFooter when safe area is in use,
                // otherwise 0.
                if (this.Padding.Bottom == 0.0 && Device.RuntimePlatform == Device.iOS)
                {
                    this.Padding = new Thickness(0.0, 0.0, 0.0, (double)(On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0));
                }
   

                On<iOS>().SetUseSafeArea(false);

                ((EditRecipientPhoneAddressViewModel)BindingContext).LoadReceiverDetails(recipient);

                // Runs after the recipient is loaded, so the button state matches the loaded data.
                ValidateToContinue();
            }
            catch (Exception ex)
            {
                // An exception at any step is reported and swallowed, and the steps after it are
                // skipped for this appearance.
                Crashes.TrackError(ex);
            }
            
        }
        protected override void OnDisappearing()
        {
            // Always remember to call the base class method  
            base.OnDisappearing();
            // Unsubscribe to Message center  
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        void StatePicker_Tapped(object sender, EventArgs e)
        {
            // Gives the state picker focus when its tap target is tapped.
            StatePicker.Focus();
        }

        void CityPicker_Tapped(object sender, EventArgs e)
        {
            CityPicker.Focus();
        }

        /// <summary>
        /// A new state selection makes the view model reload its city list.
        /// </summary>
        void StatePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            ((EditRecipientPhoneAddressViewModel)BindingContext).LoadCities();
        }

        private void CheckPhone_CheckChanged(object sender, EventArgs e)
        {
            // Both checkbox handlers send the same event name, so analytics cannot tell the phone
            // box from the address box.
            Analytics.TrackEvent(TAG + "-CheckBox_CheckChanged");
            ValidateToContinue();
        }

        private void CheckAddress_CheckChanged(object sender, EventArgs e)
        {
            Analytics.TrackEvent(TAG + "-CheckBox_CheckChanged");
            ValidateToContinue();
        }

        private void PhoneEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Analytics.TrackEvent(TAG + "-PhoneEntryTextChanged");
           
            // Checks the view model's CurrentRecipient.Phone after trimming, not PhoneEntry.Text.
            // Text made only of spaces counts as empty.
            if (!string.IsNullOrEmpty(((EditRecipientPhoneAddressViewModel)BindingContext).CurrentRecipient.Phone.ToString().Trim()))
            {
                   // A match clears the error and draws a green border. A mismatch shows the view
                   // model's PhoneErrorMsg with the error icon and a red border.
                   if (((EditRecipientPhoneAddressViewModel)BindingContext).CurrentRecipient.Phone.ToString().Trim().IsValid(AppShell.RegExForPhone))
                    {
                        ((EditRecipientPhoneAddressViewModel)BindingContext).PhoneHasError = false;
                        IconError1.IsVisible = false;
                        PhoneEntry.BorderThickness = 2;
                        PhoneEntry.BorderColor = (Color)Application.Current.Resources["FunGreen"];
                        ErrorLabel1.IsVisible = false;

                    }
                    else
                    {
                        ((EditRecipientPhoneAddressViewModel)BindingContext).PhoneHasError = true;
                        ErrorLabel1.Text = ((EditRecipientPhoneAddressViewModel)BindingContext).PhoneErrorMsg;
                        ErrorLabel1.IsVisible = true;
                        IconError1.IsVisible = true;
                        PhoneEntry.BorderThickness = 2;
                        PhoneEntry.BorderColor = (Color)Application.Current.Resources["Monza"];
                    }
            }
            else
            {
                ((EditRecipientPhoneAddressViewModel)BindingContext).PhoneHasError = false;
                IconError1.IsVisible = false;
                ErrorLabel1.IsVisible = false;

                PhoneEntry.BorderThickness = 2;
                // An empty phone is not an error. The border is green while the entry has focus
                // and grey otherwise.
                if (!PhoneEntry.IsFocused)
                {
                    PhoneEntry.BorderColor = (Color)Application.Current.Resources["RollingStone"];
                }
                else
                {
                    PhoneEntry.BorderColor = (Color)Application.Current.Resources["FunGreen"];
                }
            }

            ValidateToContinue();

        }

        private void StreetAddressEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateToContinue();
        }

        /// <summary>
        /// Each checkbox is drawn filled and green when checked. Its entry gets a light border, is
        /// disabled and is dimmed (phone 0.5, address 0.6); an unchecked box re-enables its entry.
        /// This method also sets the only enable state of the save button in this code.
        /// </summary>
        private void ValidateToContinue()
        {
            this.CheckPhone.BoxBackgroundColor = CheckPhone.IsChecked
                ? (Color)Application.Current.Resources["Apple"]
                : Color.Transparent;
            this.CheckPhone.BorderColor = CheckPhone.IsChecked
                ? (Color)Application.Current.Resources["Apple"]
                : (Color)Application.Current.Resources["SecondaryColor"];

            // This border colour replaces the one PhoneEntry_TextChanged set, because that handler
            // calls this method last.
            this.PhoneEntry.BorderColor = CheckPhone.IsChecked
               ? (Color)Application.Current.Resources["SilverSand"]
               : (Color)Application.Current.Resources["CharcoalGray80"];

            this.CheckAddress.BoxBackgroundColor = CheckAddress.IsChecked
                ? (Color)Application.Current.Resources["Apple"]
                : Color.Transparent;
            this.CheckAddress.BorderColor = CheckAddress.IsChecked
                ? (Color)Application.Current.Resources["Apple"]
                : (Color)Application.Current.Resources["SecondaryColor"];

            this.StreetAddressEntry.BorderColor = CheckAddress.IsChecked
               ? (Color)Application.Current.Resources["SilverSand"]
               : (Color)Application.Current.Resources["CharcoalGray80"];

            if (CheckPhone.IsChecked == true)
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

            if (CheckAddress.IsChecked == true)
            {
                StreetAddressEntry.IsEnabled = false;
                StreetAddressEntry.Opacity = 0.6;
                StreetAddressEntry.BackgroundColor = Color.FromHex("#FCFCFC");
            }
            else
            {
                StreetAddressEntry.IsEnabled = true;
                StreetAddressEntry.Opacity = 1;
                StreetAddressEntry.BackgroundColor = Color.Transparent;
            }

            
            // With both boxes checked, saving is allowed whatever the fields hold.
            if (CheckAddress.IsChecked && CheckPhone.IsChecked)
            {
                NextBtn.IsEnabled = true;
            }
            else
            {
                // Each field passes if its box is checked or its entry text is not empty; here the
                // phone pattern is not checked. Example: phone unchecked with "555" and address
                // unchecked with an empty entry. The phone passes, the address fails, and the
                // button is disabled.
                if ((!CheckPhone.IsChecked && !string.IsNullOrEmpty(PhoneEntry.Text)) || CheckPhone.IsChecked)
                {
                    if ((!CheckAddress.IsChecked && !string.IsNullOrEmpty(StreetAddressEntry.Text)) || CheckAddress.IsChecked)
                    {
                        NextBtn.IsEnabled = true;
                    }
                    else
                    {
                        NextBtn.IsEnabled = false;
                    }
                }
                else
                {
                    NextBtn.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Returns a new dictionary on each call, with both "defaultGoBack" and "exceptionGoBack"
        /// set to false.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            return new Dictionary<string, bool>()
            {
                { "defaultGoBack" , false },
                { "exceptionGoBack" , false },
            };

        }

        /// <summary>
        /// Runs the view model's BackCommand with a null parameter.
        /// </summary>
        public void executeGoBack()
        {
            ((EditRecipientPhoneAddressViewModel)BindingContext).BackCommand.Execute(null);

        }
    }
}
