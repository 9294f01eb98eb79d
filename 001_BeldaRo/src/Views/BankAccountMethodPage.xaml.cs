/*
 * Collects a bank account (routing number, account number, checking or savings) and a statement
 * address, checks that they are filled in, and passes them as a SaveMethodInput to the view
 * model's NextCommand. The constructor builds the view model, makes it the BindingContext and
 * starts with Next disabled. Each time the page appears it subscribes to language-change messages,
 * reapplies localized text, sets up the header and iOS safe-area padding, then calls
 * vm.OnAppearing. OnDisappearing removes the subscription. Every field handler calls
 * ValidateFields to enable or disable Next, and the address checkbox can fill and lock the address
 * fields from the user's profile.
 */
using Acr.UserDialogs;
using BeldaRo.Controls;
using BeldaRo.CustomForms;
using BeldaRo.Data;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.Senders.ProfileOutput;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Newtonsoft.Json.Linq;
using Plugin.DeviceInfo;
using Refit;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BankAccountMethodPage : ContentPage, IBackPage
    {
        /// <summary>
        /// Bank account type sent in SaveMethodInput. The toggle handler sets 2 when the switch is
        /// on (savings label) and 1 when it is off (checking label), so 1 is the starting value to
        /// match an untoggled switch.
        /// </summary>
        private int AccountType = 1;
        /// <summary>
        /// One view model per page, also used as the BindingContext, so the state list and selected
        /// state the XAML binds to are the same objects the handlers read.
        /// </summary>
        BankAccountMethodViewModel vm;

        /// <summary>
        /// Holds the last profile returned by GetProfile in CheckBox_CheckChanged. It is only read
        /// inside that handler, right after it is assigned.
        /// </summary>
        Data.Senders.ProfileOutput.ProfileOutput profile;


        /// <summary>
        /// The optional arguments are not used by the page itself. They are copied onto the view
        /// model before binding so its commands can read them.
        /// </summary>
        public BankAccountMethodPage(bool fromValidateInfo = false, int?level = null)
        {
            InitializeComponent();

            vm = new BankAccountMethodViewModel();
            vm.FromValidateInfo = fromValidateInfo;
            vm.Level = level;
            vm.Navigation = this.Navigation;

            BindingContext = vm;

            AttachEventhandlers();

            // Next stays disabled and dimmed until ValidateFields finds every required input
            // filled and the authorization box checked.
            NextBtn.IsEnabled = false;
            NextBtn.Opacity = 0.5;
            this.NextBtn.IsEnabled = false;
        }

        /// <summary>
        /// Reapplies every localized string from AppResources. It runs on each appearing and on
        /// each ChangeLanguage message, so labels follow the language chosen at that moment.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            this.street.Placeholder = AppResources.Paylabel11;
            this.routing.Placeholder = AppResources.Paylabel17;
            this.account.Placeholder = AppResources.Paylabel19;
            this.city.Placeholder = AppResources.Paylabel13;
            this.postalcode.Placeholder = AppResources.Paylabel15;
            header.Title = AppResources.Payment;

            this.L0.Text = AppResources.PayBank;
            this.L1.Text = AppResources.LabelBank2;
            this.L2.Text = AppResources.LabelBank3;

            this.L3.Text = AppResources.Paylabel16;
            this.L5.Text = AppResources.Paylabel18;
            this.L6.Text = AppResources.Paylabel20;

            this.L7.Text = AppResources.RBP_Checking;
            this.L8.Text = AppResources.RBP_Savings;
            // The switch label depends on vm.IsChecking: true shows the savings text and false the
            // checking text, the same pairing the toggle handler uses for on and off.
            this.CheckText.Text = (this.BindingContext as BankAccountMethodViewModel).IsChecking ? AppResources.RBP_Savings : AppResources.RBP_Checking;

            this.L9.Text = AppResources.Paylabel8;
            this.chkaddress.Text = AppResources.Paylabel9;
            this.L10.Text = AppResources.Paylabel10;
            L11.Text = AppResources.Paylabel12;
            L12.Text = AppResources.Add_IdState;
            StatePicker.Title = AppResources.Add_SelectIdState;

            L13.Text = AppResources.Paylabel14;

            L14.Text = AppResources.BankAuthorization;
            L15.Text = AppResources.LabelBank1;
            L16.Text = AppResources.ViewTerms;
            iauthorize.Text = AppResources.IAuthorize;
            this.SkipButton.Text = AppResources.Common_BackButton;
            this.NextBtn.Text = AppResources.Common_NextButton;
            InformationRequiredLabel.Text = AppResources.Required_Information;
        }

        private void AttachEventhandlers()
        {
            // The subscription is added on every appearing and removed in OnDisappearing. The
            // subscriber key is the literal "FromAllPages", so Unsubscribe must use the same
            // literal, message name and sender type to match it.
            this.Appearing += delegate
            {
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });
                UpdateControls();
                this.header.ShowsProgress = true;
                this.header.CurrentStep = 4;
                // The header reads the page's safe-area flag before it is switched off below. This
                // order lets the header get the page's setting while the page itself stops
                // applying the safe area.
                this.header.UseSafeArea = this.On<iOS>().UsingSafeArea();
                // Bottom padding is added only while it is still zero, so later appearings do not
                // stack extra padding. The footer value is used only when the safe area was on.
                if (this.Padding.Bottom == 0 && Device.RuntimePlatform == "iOS")
                {
                    this.Padding = new Thickness(0, 0, 0, (this.On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0));
                }
                this.On<iOS>().SetUseSafeArea(false);
                // The view model's appearing logic runs last, after the localized text and layout
                // are set.
                vm.OnAppearing();
            };
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        /// <summary>
        /// Keeps AccountType and the switch label in step: on means 2 with the savings text, off
        /// means 1 with the checking text.
        /// </summary>
        private void _switchAccountType_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                CheckText.Text = AppResources.RBP_Savings;
                AccountType = 2;
            }
            else
            {
                CheckText.Text = AppResources.RBP_Checking;
                AccountType = 1;

            }
        }
        /// <summary>
        /// Handler for the authorization checkbox (the one ValidateFields reads through
        /// iauthorize.IsChecked). Checking it restores full opacity and lets ValidateFields decide
        /// whether Next is enabled. Unchecking it disables Next outright.
        /// </summary>
        private void CheckBox_CheckChanged2(object sender, EventArgs e)
        {
            var checkbox = sender as Plugin.InputKit.Shared.Controls.CheckBox;
            (sender as Plugin.InputKit.Shared.Controls.CheckBox).BoxBackgroundColor = (sender as Plugin.InputKit.Shared.Controls.CheckBox).IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
            checkbox.BorderColor = checkbox.IsChecked ? (Color)Application.Current.Resources["Apple"] : (Color)Application.Current.Resources["SecondaryColor"];
            if(checkbox.IsChecked) {
                NextBtn.Opacity = 1;
                ValidateFields();
            } else {
                NextBtn.IsEnabled = false;
                NextBtn.Opacity = 0.6;
            }
        }

        private void State_Tapped(object sender, EventArgs e)
        {
            StatePicker.Focus();
        }

        /// <summary>
        /// Checks all six inputs again on submit and shows an error on each empty one. innerError
        /// counts the failures. For example, if routing and city are empty it reaches 2 and nothing
        /// is sent. The model is built only when the count is zero.
        /// </summary>
        private void NextBtn_NextClicked(object sender, EventArgs e)
        {
            int innerError = 0;

            if (string.IsNullOrEmpty(routing.Text))
            {
                IconError1.IsVisible = true;
                ErrorLabel1.IsVisible = true;
                ErrorLabel1.Text = AppResources.IsEmpty;
                innerError += 1;
            }
            else
            {
                IconError1.IsVisible = false;
                ErrorLabel1.IsVisible = false;
                ErrorLabel1.Text = string.Empty;
            }



            if (string.IsNullOrEmpty(account.Text))
            {
                IconError2.IsVisible = true;
                ErrorLabel2.IsVisible = true;
                ErrorLabel2.Text = AppResources.IsEmpty;
                innerError += 1;
            }
            else
            {
                IconError2.IsVisible = false;
                ErrorLabel2.IsVisible = false;
                ErrorLabel2.Text = string.Empty;
            }



            if (string.IsNullOrEmpty(street.Text))
            {
                ErrorLabel5.IsVisible = true;
                ErrorLabel5.Text = AppResources.IsEmpty;
                innerError += 1;
            }
            else
            {
                ErrorLabel5.IsVisible = false;
                ErrorLabel5.Text = string.Empty;
            }



            if (string.IsNullOrEmpty(city.Text))
            {
                ErrorLabel6.IsVisible = true;
                ErrorLabel6.Text = AppResources.IsEmpty;
                innerError += 1;
            }
            else
            {
                ErrorLabel6.IsVisible = false;
                ErrorLabel6.Text = string.Empty;
            }



            if (StatePicker.SelectedIndex == -1)
            {
                ErrorLabel7.IsVisible = true;
                ErrorLabel7.Text = AppResources.IsEmpty;
                innerError += 1;
            }
            else
            {
                ErrorLabel7.IsVisible = false;
                ErrorLabel7.Text = string.Empty;
            }

            if (string.IsNullOrEmpty(postalcode.Text))
            {
                ErrorLabel8.IsVisible = true;
                ErrorLabel8.Text = AppResources.IsEmpty;
                innerError += 1;
            }
            else
            {
                ErrorLabel8.IsVisible = false;
                ErrorLabel8.Text = string.Empty;
            }

            if (innerError == 0)
            {
                var model = new SaveMethodInput
                {
                    AbaCode = routing.Text,
                    AccountNumber = account.Text,
                    SenderPaymentMethodId = Convert.ToInt32(GlobalValues.userPaymentMethodInfoId),
                    AccountType = AccountType
                };

                // The selected state's name fills both StateFrom and StatementState.
                if (vm.SelectedState != null)
                {
                    model.StateFrom = vm.SelectedState.Name;
                }

                // After the checks above, street, city and postal code cannot be empty when
                // execution gets here, so these guards always pass.
                if (!string.IsNullOrEmpty(this.street.Text))
                {
                    model.StatementAddress = this.street.Text;
                }

                if (vm.SelectedState != null)
                {
                    model.StatementState = vm.SelectedState.Name;
                }

                if (!string.IsNullOrEmpty(city.Text))
                {
                    model.StatementCity = city.Text;
                }

                if (!string.IsNullOrEmpty(postalcode.Text))
                {
                    model.StatementZipCode = postalcode.Text;
                }

                // The statement country is a fixed value, not taken from the profile or any input.
                model.StatementCountry = "USA";
                // All persistence and navigation after a valid submit go through the view model's
                // command, with the filled model as the parameter.
                vm.NextCommand.Execute(model);
            }
        }

        /// <summary>
        /// Opens RoutingNumberPage on top of this page.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new RoutingNumberPage());
        }

        /// <summary>
        /// Handler for the "use my address" checkbox. Checking it loads the user's profile, copies
        /// its address into the form and locks those fields. Unchecking it unlocks the fields but
        /// leaves their text as it is. The loading dialog is hidden on both paths and in the catch
        /// block, so a failed request does not leave it on screen.
        /// </summary>
        private async void CheckBox_CheckChanged(object sender, EventArgs e)
        {
            try
            {
                var checkbox = sender as Plugin.InputKit.Shared.Controls.CheckBox;
                checkbox.BoxBackgroundColor = checkbox.IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
                checkbox.BorderColor = checkbox.IsChecked ? (Color)Application.Current.Resources["Apple"] : (Color)Application.Current.Resources["SecondaryColor"];

                if (checkbox.IsChecked)
                {

                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                    // The profile request sends the stored bearer token, the device id and a
                    // language code. Only a stored language of exactly "en-US" maps to English.
                    // Any other value, including the default "en-MX", maps to Spanish.
                    var response = await SendersApiService.GetProfile("YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), CrossDeviceInfo.Current.Id, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                    this.profile = response;

                    // If the profile comes back null, the fields are not changed and stay editable
                    // even though the box is checked.
                    if (profile != null)
                    {
                        // Setting these Entry texts raises their TextChanged handlers, which run
                        // ValidateFields and update the error labels for the new values.
                        this.street.Text = profile.Address;
                        this.postalcode.Text = profile.Zip;
                        this.city.Text = profile.City;

                        if (vm.States != null)
                        {
                            // The states are copied into a List to use FindIndex. The profile's
                            // state is matched by exact name. When nothing matches, the current
                            // selection is kept.
                            var states = new List<Data.ConfigurationStatesOutput.StatesOutput>(vm.States);
                            var index = states.FindIndex(x => x.Name == profile.State);
                            if (index != -1)
                            {
                                vm.SelectedState = states[index];
                            }
                        }
                        // Locked fields are dimmed and given a light background so they look
                        // read-only. The else branch undoes each of these settings.
                        this.street.Opacity = 0.6;
                        this.street.IsEnabled = false;
                        this.street.BackgroundColor = Color.FromHex("#FCFCFC");

                        this.city.Opacity = 0.6;
                        this.city.IsEnabled = false;
                        this.city.BackgroundColor = Color.FromHex("#FCFCFC");

                        this.StatePicker.Opacity = 0.6;
                        this.StatePicker.IsEnabled = false;
                        this.state.BackgroundColor = Color.FromHex("#FCFCFC");
                        this.state.Opacity = 0.6;
                        this.state.IsEnabled = false;
                        this.stateimg.Opacity = 0.6;
                        this.stateimg.IsEnabled = false;

                        this.postalcode.Opacity = 0.6;
                        this.postalcode.IsEnabled = false;
                        this.postalcode.BackgroundColor = Color.FromHex("#FCFCFC");
                    }
                }
                else
                {
                    this.street.Opacity = 1;
                    this.street.IsEnabled = true;
                    this.street.BackgroundColor = Color.Transparent;

                    this.city.Opacity = 1;
                    this.city.IsEnabled = true;
                    this.city.BackgroundColor = Color.Transparent;

                    this.StatePicker.Opacity = 1;
                    this.StatePicker.IsEnabled = true;
                    this.state.Opacity = 1;
                    this.state.IsEnabled = true;
                    this.state.BackgroundColor = Color.Transparent;
                    this.stateimg.Opacity = 1;
                    this.stateimg.IsEnabled = true;


                    this.postalcode.Opacity = 1;
                    this.postalcode.IsEnabled = true;
                    this.postalcode.BackgroundColor = Color.Transparent;

                }
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }

        }

        /// <summary>
        /// Re-runs the Next-button check, then shows or hides this field's error. The error uses
        /// IsNullOrEmpty but ValidateFields uses IsNullOrWhiteSpace. So text of only spaces hides
        /// the error while Next stays disabled.
        /// </summary>
        private void routing_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                IconError1.IsVisible = true;
                ErrorLabel1.IsVisible = true;
                ErrorLabel1.Text = AppResources.IsEmpty;
            }
            else
            {
                IconError1.IsVisible = false;
                ErrorLabel1.IsVisible = false;
                ErrorLabel1.Text = string.Empty;
            }
        }

        /// <summary>
        /// Same pattern as the routing handler, applied to the account number and its error icon
        /// and label.
        /// </summary>
        private void account_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                IconError2.IsVisible = true;
                ErrorLabel2.IsVisible = true;
                ErrorLabel2.Text = AppResources.IsEmpty;
            }
            else
            {
                IconError2.IsVisible = false;
                ErrorLabel2.IsVisible = false;
                ErrorLabel2.Text = string.Empty;
            }
        }

        /// <summary>
        /// Same check for the street field. The try block reports any exception to App Center crash
        /// tracking instead of letting it escape the event.
        /// </summary>
        private void street_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ValidateFields();
                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    ErrorLabel5.IsVisible = true;
                    ErrorLabel5.Text = AppResources.IsEmpty;
                }
                else
                {
                    ErrorLabel5.IsVisible = false;
                    ErrorLabel5.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Same check for the city field, with exceptions reported to crash tracking.
        /// </summary>
        private void city_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ValidateFields();
                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    ErrorLabel6.IsVisible = true;
                    ErrorLabel6.Text = AppResources.IsEmpty;
                }
                else
                {
                    ErrorLabel6.IsVisible = false;
                    ErrorLabel6.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Same check for the postal code field, with exceptions reported to crash tracking.
        /// </summary>
        private void postalcode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ValidateFields();
                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    ErrorLabel8.IsVisible = true;
                    ErrorLabel8.Text = AppResources.IsEmpty;
                }
                else
                {
                    ErrorLabel8.IsVisible = false;
                    ErrorLabel8.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }


        /// <summary>
        /// A SelectedIndex of -1 means no state is selected, which shows the state error.
        /// </summary>
        private void StatePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                ValidateFields();
                if (StatePicker.SelectedIndex == -1)
                {
                    ErrorLabel7.IsVisible = true;
                    ErrorLabel7.Text = AppResources.IsEmpty;
                }
                else
                {
                    ErrorLabel7.IsVisible = false;
                    ErrorLabel7.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Computes only NextBtn.IsEnabled and leaves opacity to its callers. The picker's selected
        /// item is read with an `as` cast. If nothing is selected, or the item is not a
        /// StatesOutput, fakeState is null and the null-conditional Name keeps Next disabled. It
        /// checks routing, account, street, city, the state name and the authorization box.
        /// </summary>
        private void ValidateFields()
        {
            Data.ConfigurationStatesOutput.StatesOutput fakeState = StatePicker.SelectedItem as Data.ConfigurationStatesOutput.StatesOutput;

            NextBtn.IsEnabled = !string.IsNullOrWhiteSpace(routing.Text) &&
            !string.IsNullOrWhiteSpace(account.Text) &&
             !string.IsNullOrWhiteSpace(street.Text) &&
             !string.IsNullOrWhiteSpace(city.Text) &&
             !string.IsNullOrWhiteSpace(fakeState?.Name) &&
             iauthorize.IsChecked;
        }
    }
}
