/*
 * Code-behind for the page where a sender enters or edits their street address, city, state and
 * ZIP, either from the "more" menu or as step 2 of the sign-in flow. The constructor chooses the
 * mode, and OnAppearing loads the sender into the view model. If the stored transaction has sender
 * info, OnAppearing then refills the entries from it. Every text change runs ValidateFields, which
 * enables only the button for the current mode: Save from the menu, Next in sign-in. The language
 * subscription is added on appearing and removed on disappearing, and back navigation goes to the
 * view model's BackCommand.
 */
using BeldaRo.Controls;
using BeldaRo.Data;
using BeldaRo.Data.ConfigurationStatesOutput;
using BeldaRo.Data.Senders.ProfileOutput;
using BeldaRo.Data.SQLite;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditSenderAddressPage : ContentPage, IBackPage
    {
        /// <summary>
        /// Holds the current sender record.
        /// </summary>
        private ProfileOutput _currentSender;

        /// <summary>
        /// Set once in the constructor; ValidateFields uses it to decide whether SaveBtn or NextBtn
        /// is the button it enables.
        /// </summary>
        private bool _isFromMore = false;

        /// <summary>
        /// Start EditSenderAddressPage
        /// </summary>
        /// <param name="currentSender"></param>
        /// <param name="FromMore"></param>
        public EditSenderAddressPage(BeldaRo.Data.Senders.ProfileOutput.ProfileOutput currentSender = null, bool FromMore = false)
        {
            // Kept until OnAppearing, which loads it into the view model and may then replace it
            // with the sender stored for the current preparation.
            _currentSender = currentSender;
            InitializeComponent();
            // Items in AddressList are drawn with the suggestion template built in code rather
            // than one declared in XAML.
            BindableLayout.SetItemTemplate(AddressList, CreateAddressSuggestionTemplate());
            ((EditSenderAddressViewModel)BindingContext).FromMore = FromMore;
            ((EditSenderAddressViewModel)BindingContext).Navigation = Navigation;
            // From the menu the header shows a back arrow; in sign-in it shows a close icon.
            Header.Image = FromMore ? "ic_arrow_left.png" : "ic_close.png";
            _isFromMore = FromMore;

            // Both buttons start disabled; the first text change goes through ValidateFields,
            // which decides which one becomes enabled.
            SaveBtn.IsEnabled = false;
            NextBtn.IsEnabled = false;
        }

        /// <summary>
        /// Update language control
        /// </summary>
        /// <param name="s"></param>
        void UpdateControls(object s = null)
        {
            // The title depends on the mode, so it is set here as well as in OnAppearing and is
            // refreshed when the language changes.
            Header.Title = ((EditSenderAddressViewModel)BindingContext).FromMore ? Localization.AppResources.EditSenderAddressTitle : Localization.AppResources.SignIn_Sender_Title;
            L1.Text = Localization.AppResources.EditSenderAddressSubTitle;
            L2.Text = Localization.AppResources.EditSenderAddressSubTitleLayer;
            L4.Text = Localization.AppResources.EditRecipientCity;
            L5.Text = Localization.AppResources.EditRecipientStateOrProvince;
            L6.Text = Localization.AppResources.EditSenderZIPCode;
            cityentrytitle.Text = Localization.AppResources.Transfer_Recipient_StreetAddress;
            cityEntry.Placeholder = Localization.AppResources.EditRecipientAddressPlaceholder;
            CityRealEntry.Placeholder = Localization.AppResources.EditRecipientCityPlaceholder;
            StatePicker.Title = Localization.AppResources.EditRecipientStateOrProvince_PlaceHolder;

            SaveBtn.Text = Localization.AppResources.Save_Changes;
            SkipButton.Text = Localization.AppResources.Common_BackButton;
            NextBtn.Text = Localization.AppResources.Common_NextButton;

            ZipEntry.Placeholder = Localization.AppResources.EditRecipient_ZipCode_PlaceHolder;
            InformationRequiredLabel.Text = Localization.AppResources.Required_Information;
        }

        /// <summary>
        /// Forces the focus to state picker
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void StatePicker_Tapped(System.Object sender, System.EventArgs e)
        {
            // Lets a tap on the area around the picker open it, the same as tapping the picker
            // itself.
            StatePicker.Focus();
        }

        /// <summary>
        /// Change color of the check box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_CheckChanged(System.Object sender, EventArgs e)
        {
            ((Plugin.InputKit.Shared.Controls.CheckBox)sender).BoxBackgroundColor = ((Plugin.InputKit.Shared.Controls.CheckBox)sender).IsChecked.Equals(true) ?
                (Color)Application.Current.Resources["Apple"] :
                Color.Transparent;
        }

        /// <summary>
        /// Runs on every appearance, so everything below happens each time the page is shown. Being
        /// async void, any error is handled by the catch at the end rather than by the caller.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Re-subscribed on each appearance and removed in OnDisappearing, so there is at
                // most one language handler for this page while it is visible.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });
                // Applies the current language right away, because the message only arrives when
                // the language changes later.
                UpdateControls();

                Header.Title = ((EditSenderAddressViewModel)BindingContext).FromMore ? Localization.AppResources.EditSenderAddressTitle : Localization.AppResources.SignIn_Sender_Title;
                // The step progress shows only in the sign-in flow, where this page is step 2.
                Header.ShowsProgress = (((EditSenderAddressViewModel)BindingContext).FromMore) ? false : true;
                Header.CurrentStep = 2;

                Header.UseSafeArea = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>());
                // Bottom padding is added only while it is still zero, so appearing again does not
                // add the footer padding twice; off iOS the padding stays untouched.
                if (Padding.Bottom == 0 && Device.RuntimePlatform == "iOS")
                {
                    Padding = new Thickness(0, 0, 0, Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>()) ? BeldaRo.AppShell.PaddingBottomFooter : 0);
                }
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);

                //Clean the flag before start
                ((EditSenderAddressViewModel)BindingContext).AddressSelected = false;

                //Load data in the binding context
                ((EditSenderAddressViewModel)BindingContext).LoadReceiverDetails(_currentSender);
                ((EditSenderAddressViewModel)BindingContext).LoadStates();

                //Search the data in DB.
                Guid prepId =
                    Guid.Parse(Xamarin.Essentials.Preferences.Get("PreparationId", "").ToString());
                // The cast with 'as' yields null if the record is not a TransactionFlow, and that
                // case is handled like a missing record.
                var trans = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId) as TransactionFlow;

                if (trans != null)
                {
                    if (!string.IsNullOrEmpty(trans.PreparationId.ToString()))
                    {
                        // With no saved sender JSON, the entries keep the values loaded from the
                        // constructor's sender.
                        if (string.IsNullOrEmpty(trans?.SenderInfo))
                        {
                            return;
                        }
                        else
                        {
                            var storedSender = Newtonsoft.Json.JsonConvert.DeserializeObject<ProfileOutput>(trans.SenderInfo);
                            ((EditSenderAddressViewModel)BindingContext).LoadReceiverDetails(storedSender);
                            // Any value containing "unknown" in any letter case counts as empty.
                            // For example, "Unknown street" leaves the entry blank so the user has
                            // to type a real address.
                            if (string.IsNullOrWhiteSpace(storedSender.Address) || storedSender.Address.ToLower().Contains("unknown"))
                            {
                                cityEntry.Text = string.Empty;
                            }
                            else
                            {
                                cityEntry.Text = storedSender.Address;
                            }

                            if (string.IsNullOrWhiteSpace(storedSender.City) || storedSender.City.ToLower().Contains("unknown"))
                            {
                                CityRealEntry.Text = string.Empty;
                            }
                            else
                            {
                                CityRealEntry.Text = storedSender.City;
                            }

                            if (string.IsNullOrWhiteSpace(storedSender.Zip) || storedSender.Zip.ToLower().Contains("unknown"))
                            {
                                ZipEntry.Text = string.Empty;
                            }
                            else
                            {
                                ZipEntry.Text = storedSender.Zip;
                            }

                            if (string.IsNullOrWhiteSpace(storedSender.State) || !storedSender.State.Contains(""))
                            {
                                var States = new List<StatesOutput>((((EditSenderAddressViewModel)BindingContext).States));
                                if (States != null && States.Count > 0)
                                {
                                    int index = States.FindIndex(x => x.Name == storedSender.State);
                                    if (index != -1)
                                    {
                                        ((EditSenderAddressViewModel)BindingContext).SelectedState = States[index];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches every failure in the loading above, including Guid.Parse throwing when
                // the PreparationId preference is missing and its default "" is parsed, and JSON
                // that cannot be read. These are logged and the page stays as far as it got.
                Crashes.TrackError(ex);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription in OnAppearing so a hidden page does not relabel itself.
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        /// <summary>
        /// Shared handler for entries that only need the buttons rechecked.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
        }

        private void cityEntry_Focused(object sender, FocusEventArgs e)
        {
            // Scrolls the street entry up to a fixed offset of 130 without animation, and does not
            // wait for the scroll to finish.
            scrollView.ScrollToAsync(0, 130, false);
            // The green focus border is applied only when no error icon is shown, so an error
            // border is not overwritten.
            if (!IconError.IsVisible)
            {
                cityEntry.BorderThickness = 2;
                cityEntry.BorderColor = (Color)App.Current.Resources["FunGreen"];
            }
        }


        private void cityEntry_Unfocused(object sender, FocusEventArgs e)
        {
            EditSenderAddressViewModel edit = this.BindingContext as EditSenderAddressViewModel;
            // When the user typed an address and did not pick a suggestion, the typed text becomes
            // the address to save.
            if (edit != null && !string.IsNullOrWhiteSpace(edit.SelectedAddress) && !edit.AddressSelected)
            {
                edit.SelectedAddressToSave = edit.SelectedAddress;
            }
            if (!IconError.IsVisible)
            {
                IconError.IsVisible = false;
                cityEntry.BorderThickness = 2;
                cityEntry.BorderColor = (Color)App.Current.Resources["CharcoalGray80"];
            }
        }

        private void cityEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The clear icon shows only while the street entry holds some non-blank text.
            IconClear.IsVisible = !string.IsNullOrWhiteSpace(e.NewTextValue);
            ValidateFields();
        }

        private void ZipEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
        }

        private void ValidateFields()
        {
            if (_isFromMore)
            {
                EditSenderAddressViewModel edit = this.BindingContext as EditSenderAddressViewModel;
                if (edit != null)
                {
                    // All four values are required to save. The state is read from the view
                    // model's CurrentSender rather than from the picker's text.
                    SaveBtn.IsEnabled = !string.IsNullOrEmpty(cityEntry.Text)
                                     && !string.IsNullOrEmpty(CityRealEntry.Text)
                                     && !string.IsNullOrEmpty(edit.CurrentSender.State)
                                     && !string.IsNullOrEmpty(ZipEntry.Text);
                }
            }
            else
            {
                EditSenderAddressViewModel edit = this.BindingContext as EditSenderAddressViewModel;
                if (edit != null)
                {
                    // Unlike the Save branch, this branch also rejects a street made only of
                    // spaces. For example, "   " leaves Next disabled, but in the menu mode it
                    // would enable Save.
                    NextBtn.IsEnabled = (!string.IsNullOrEmpty(cityEntry.Text) &&
                                      !string.IsNullOrWhiteSpace(cityEntry.Text) &&
                                      !string.IsNullOrEmpty(CityRealEntry.Text)
                                      && !string.IsNullOrEmpty(edit.CurrentSender.State) &&
                                     !string.IsNullOrEmpty(ZipEntry.Text));


                }

            }
        }
        private void CityRealEntry_Unfocused(object sender, FocusEventArgs e)
        {
            EditSenderAddressViewModel edit = this.BindingContext as EditSenderAddressViewModel;

            // If the city info is different to suggested.
            if (edit != null && !string.IsNullOrWhiteSpace(edit.CurrentSender.City))
            {
                // Compares the cities ignoring letter case and surrounding spaces. For example, "
                // austin" and "Austin" match and keep the suggestion, while "Dallas" and "Austin"
                // clear the chosen address so a stale suggestion is not kept.
                if ((!edit.AddressSelected && string.IsNullOrWhiteSpace(edit.SelectedCity)) || !edit.SelectedCity.Trim().ToUpper().Equals(edit.CurrentSender.City.Trim().ToUpper()))
                {
                    edit.SelectedAddress = string.Empty;
                }
            }
        }

        #region IBackPage

        /// <summary>
        /// The function return the information if de behaviour must be default or alternative.
        /// The return require a dictionary with DefaultGoBack = bool.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            // Both flags are false; these two keys are what the dictionary carries back to the
            // caller of this IBackPage method.
            return new Dictionary<string, bool>
            {
                {"defaultGoBack", false},
                {"exceptionGoBack", false}
            };
        }

        /// <summary>
        /// This function will execute the default or alternative behaviour
        /// providing by interface IBackPage.
        /// </summary>
        public void executeGoBack()
        {
            ((BeldaRo.ViewModels.EditSenderAddressViewModel)BindingContext).BackCommand.Execute(null);
        }

        #endregion
    }
}
