/*
 * Collects credit card and billing address input for a payment step, checks it on the page, and
 * packs it into a PaymentsInput request that is handed to the view model's NextCommand. The
 * constructor sets up a CreditCardMethodViewModel as binding context. The Appearing handler
 * localizes the labels, sets the progress header to step 4, and re-localizes whenever a
 * "ChangeLanguage" message arrives; OnDisappearing removes that subscription. Text-change handlers
 * show field errors while the user types, and the card handler records CardTypeCode from the
 * detected brand. Checking the address box fetches the sender profile, then fills and locks the
 * address fields; that profile also supplies the billing email that Next_Tapped reads.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.InputKit.Shared.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using CreditCardValidator;
using BeldaRo.Data;
using BeldaRo.Models;
using Branch;
using System.Linq;
using BeldaRo.Localization;
using Application = Xamarin.Forms.Application;
using Device = Xamarin.Forms.Device;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;
using System.Net.Http;
using static BeldaRo.Data.RestApiClient;
using Xamarin.Forms.Xaml;
using BeldaRo.Data.Senders.ProfileOutput;
using BeldaRo.Data.SQLite;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreditCardMethodPage : ContentPage, IBackPage
    {
        /// <summary>
        /// The same instance becomes BindingContext, so the handlers can read SelectedState and
        /// States from it and pass the finished request to NextCommand.
        /// </summary>
        CreditCardMethodViewModel vm;

        /// <summary>
        /// Set only by cardnumber_TextChanged: "002" for a MasterCard, "001" for a Visa, and null
        /// for any other brand the detector accepts. It keeps its last value when the number
        /// becomes invalid, and it is copied into the request when Next is tapped.
        /// </summary>
        string CardTypeCode;

        /// <summary>
        /// Filled when the address checkbox is checked and the profile call returns a result.
        /// Unchecking the box does not clear it, so Next_Tapped keeps using its email afterwards.
        /// </summary>
        ProfileOutput profile;

        /// <summary>
        /// fromValidateInfo and level are passed to the view model unchanged. Navigation is handed
        /// over as well, so the command can push or pop pages for this page.
        /// </summary>
        public CreditCardMethodPage(bool fromValidateInfo = false, int? level = null)
        {
            InitializeComponent();
         
            vm = new CreditCardMethodViewModel();
            vm.FromValidateInfo = fromValidateInfo;
            vm.Level = level;
            vm.Navigation = Navigation;
            BindingContext = vm;

            // Only the Appearing handler is attached here; localization and header setup run each
            // time the page appears, not once at construction.
            AttachEventhandlers();
            // Next starts disabled, and no code in this page enables it again.
            NextBtn.IsEnabled = false;

        }

        /// <summary>
        /// Update Strings with Localization
        /// </summary>
        void UpdateControls(object s = null) {
            header.Title = AppResources.Payment;
            L0.Text = AppResources.PayCredit;
            L1.Text = AppResources.Paylabel1;
            L2.Text = AppResources.Paylabel2;
            passwordTitle.Text = AppResources.Paylabel3;
            cardnumber.Placeholder = AppResources.Paylabel4;
            L3.Text = AppResources.Paylabel5;
            cardname.Placeholder = AppResources.Paylabel6;
            L4.Text = AppResources.Paylabel7;
            L5.Text = AppResources.Paylabel8;
            chkaddress.Text = AppResources.Paylabel9;
            L6.Text = AppResources.Paylabel10;
            street.Placeholder = AppResources.Paylabel11;
            L7.Text = AppResources.Paylabel12;
            city.Placeholder = AppResources.Paylabel13;
            L8.Text = AppResources.Add_IdState;
            StatePicker.Title = AppResources.Add_SelectIdState;
            L9.Text = AppResources.Paylabel14;
            postalcode.Placeholder = AppResources.Paylabel15;
            SkipButton.Text = AppResources.Common_BackButton;
            NextBtn.Text = AppResources.Common_NextButton;
            InformationRequiredLabel.Text = AppResources.Required_Information;
        }

        /// <summary>
        /// Adds the Appearing handler. It runs on every appearance, and each run subscribes to the
        /// language message again, which relies on OnDisappearing having unsubscribed in between.
        /// </summary>
        void AttachEventhandlers()
        {
            Appearing += (sender, e) => {
                // Subscribe to language changes from other pages
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) => {
                    UpdateControls();
                });
                // Called directly as well, so the labels are localized before any language message
                // arrives.
                UpdateControls();
                header.ShowsProgress = true;
                header.CurrentStep = 4;
                // The iOS safe-area setting is read here, before SetUseSafeArea(false) below, so
                // the header gets the page's original setting.
                header.UseSafeArea = this.On<iOS>().UsingSafeArea();
                // The zero-bottom check lets the footer padding be applied on the first appearance
                // and not again. On later appearances, safe area has already been turned off, so
                // UsingSafeArea would return false.
                if (Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
                {
                    Padding = new Thickness(0, 0, 0, this.On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                }
                // Turns off the page-level safe area once the header and the bottom padding have
                // taken it over.
                this.On<iOS>().SetUseSafeArea(false);
                vm.OnAppearing();

            };
        }

        /// <summary>
        /// Pairs with the subscription made in the Appearing handler. Without it, a page that has
        /// left the screen would still react to language changes.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Unsubscribe to avoid memory leaks
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        /// <summary>
        /// A tap on the state row opens the picker by focusing it.
        /// </summary>
        private void State_Tapped(object sender, EventArgs e)
        {
            StatePicker.Focus();
        }

        /// <summary>
        /// Runs on every keystroke. An empty value skips the brand check, so the card error stays
        /// as it was until Next is tapped. All exceptions are reported to App Center and not
        /// rethrown.
        /// </summary>
        private void cardnumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ValidateFields();

                if (!string.IsNullOrEmpty(e.NewTextValue))
                {
                    var detector = new CreditCardDetector(e.NewTextValue);

                    // Despite its name, this holds whatever IsValid returns for any brand, not
                    // only for MasterCard.
                    var isMasterCard = detector.IsValid();
                    if (!isMasterCard)
                    {
                        IconError1.IsVisible = true;
                        ErrorLabel1.IsVisible = true;
                        ErrorLabel1.Text = AppResources.InvalidCard;
                    }
                    else
                    {
                        if (detector.Brand == CardIssuer.MasterCard)
                        {
                            CardTypeCode = "002";
                        }
                        else if (detector.Brand == CardIssuer.Visa)
                        {
                            CardTypeCode = "001";
                        }
                        else
                        {
                            CardTypeCode = null;
                        }
                        IconError1.IsVisible = false;
                        ErrorLabel1.IsVisible = false;
                        ErrorLabel1.Text = string.Empty;
                    }

                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Checks all eight required fields before acting, so every error label is updated in a
        /// single tap. The request is built only when counterErrors stays 0 and a TransactionFlow
        /// exists for the stored PreparationId. Any exception, including a parse failure, is
        /// reported and its message shown in an alert.
        /// </summary>
        async void Next_Tapped(object sender, EventArgs e)
        {
            try
            {
                int counterErrors = 0;
                if (!string.IsNullOrEmpty(cardnumber.Text))
                {
                    var detector = new CreditCardDetector(cardnumber.Text);

                    var isMasterCard = detector.IsValid();
                    if (!isMasterCard)
                    {
                        IconError1.IsVisible = true;
                        ErrorLabel1.IsVisible = true;
                        ErrorLabel1.Text = AppResources.InvalidCard;
                        counterErrors++;
                    }
                    else
                    {
                        IconError1.IsVisible = false;
                        ErrorLabel1.IsVisible = false;
                        // The card is valid here, yet the label text is set to the empty-field
                        // message. It stays hidden because IsVisible is false.
                        ErrorLabel1.Text = AppResources.IsEmpty;
                    }
                }
                else
                {
                    IconError1.IsVisible = true;
                    ErrorLabel1.IsVisible = true;
                    ErrorLabel1.Text = AppResources.IsEmpty;
                    counterErrors++;
                }

                if (string.IsNullOrEmpty(cardname.Text))
                {
                    IconError2.IsVisible = true;
                    ErrorLabel2.IsVisible = true;
                    ErrorLabel2.Text = AppResources.IsEmpty;
                    counterErrors++;
                }
                else
                {
                    IconError2.IsVisible = false;
                    ErrorLabel2.IsVisible = false;
                    ErrorLabel2.Text = string.Empty;
                }

                // The expiration and CVV fields have no error icons, only labels, so just the
                // label is toggled.
                if (string.IsNullOrEmpty(expiration.Text))
                {
                    ErrorLabel3.IsVisible = true;
                    ErrorLabel3.Text = AppResources.IsEmpty;
                    counterErrors++;
                }
                else
                {
                    ErrorLabel3.IsVisible = false;
                    ErrorLabel3.Text = string.Empty;
                }

                if (string.IsNullOrEmpty(cvv.Text))
                {
                    ErrorLabel4.IsVisible = true;
                    ErrorLabel4.Text = AppResources.IsEmpty;
                    counterErrors++;
                }
                else
                {
                    ErrorLabel4.IsVisible = false;
                    ErrorLabel4.Text = string.Empty;
                }

                if (string.IsNullOrEmpty(street.Text))
                {
                    ErrorLabel5.IsVisible = true;
                    ErrorLabel5.Text = AppResources.IsEmpty;
                    counterErrors++;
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
                    counterErrors++;
                }
                else
                {
                    ErrorLabel6.IsVisible = false;
                    ErrorLabel6.Text = string.Empty;
                }

                // An index of -1 means no state has been picked.
                if (StatePicker.SelectedIndex == -1)
                {
                    ErrorLabel7.IsVisible = true;
                    ErrorLabel7.Text = AppResources.IsEmpty;
                    counterErrors++;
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
                    counterErrors++;
                }
                else
                {
                    ErrorLabel8.IsVisible = false;
                    ErrorLabel8.Text = string.Empty;
                }

                if (counterErrors == 0)
                {
                    // If "PreparationId" is missing, the default "" makes Guid.Parse throw. The
                    // catch block then shows that message in an alert, and nothing is sent.
                    Guid prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
                    TransactionFlow tFlow = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
                    // If no flow matches, the tap does nothing, and no message is shown.
                    if (tFlow != null)
                    {
                        // A new GUID per tap gives each request its own reference code.
                        ClientReferenceInformation clientReferenceInformation = new ClientReferenceInformation
                        {
                            Code = Guid.NewGuid().ToString(),
                        };

                        // With "TOKEN_CREATE" and the three token types, the request asks for
                        // tokens for the customer, the card and the address.
                        List<string> actionLists = new List<string>
                        {
                            "TOKEN_CREATE"
                        };

                        List<string> actionTokenTypes = new List<string>
                        {
                           "customer",
                           "paymentInstrument",
                           "shippingAddress"
                        };

                        ProcessingInformation processingInformation = new ProcessingInformation
                        {
                            ActionList = actionLists,
                            ActionTokenTypes = actionTokenTypes
                        };

                        PaymentInformation paymentInformation = new PaymentInformation();
                        Card c = new Card();
                        c.Number = cardnumber.Text;
                        // Expects "MM/YY". For "08/27", the month is "08" and the year is the
                        // current year's first two digits plus "27", such as "2027" while the year
                        // starts with 20. Input without a slash leaves ed with one entry, and
                        // ed[1] then throws.
                        var ed = expiration.Text.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                        c.ExpirationMonth = ed[0];
                        c.ExpirationYear = DateTime.Now.Year.ToString().Substring(0, 2) + ed[1];
                        c.SecurityCode = cvv.Text;
                        paymentInformation.Card = c;

                        OrderInformation orderInformation = new OrderInformation();
                        AmountDetails amountD = new AmountDetails();
                        // The total amount is zero, and the currency comes from the stored
                        // transaction flow.
                        amountD.TotalAmount = "0.00";
                        amountD.Currency = tFlow.OriCurrency;
                        orderInformation.AmountDetails = amountD;

                        To to = new To();
                        to.FirstName = cardname.Text;
                        to.LastName = cardname.Text;
                        to.Address1 = street.Text;
                        to.Locality = city.Text;

                        // SelectedState can be null even though the picker index was checked, so
                        // the state fields are set only when it has a value.
                        if (vm.SelectedState != null)
                        {
                            to.AdministrativeArea = vm.SelectedState.Abbr;
                            to.State = vm.SelectedState.Name;
                        }

                        to.PostalCode = postalcode.Text;
                        to.Country = "US";
                        // The profile email is used once the address box has loaded it. Otherwise
                        // the email comes from the "tempEmail" preference, defaulting to "".
                        if (profile != null)
                        {
                            to.Email = profile.Email;
                        }
                        else
                        {
                            string tempEmail = Preferences.Get("tempEmail", "");
                            to.Email = tempEmail;
                        }
                        orderInformation.BillTo = to;

                        PaymentsInput paymentsInput = new PaymentsInput();

                        paymentsInput.ClientReferenceInformation = clientReferenceInformation;
                        paymentsInput.ProcessingInformation = processingInformation;
                        paymentsInput.PaymentInformation = paymentInformation;
                        paymentsInput.OrderInformation = orderInformation;
                        // Convert.ToInt32 throws on a value that is not numeric, and the catch
                        // block then handles it.
                        paymentsInput.senderPaymentMethodId = Convert.ToInt32(GlobalValues.userPaymentMethodInfoId);
                        paymentsInput.CardTypeCode = CardTypeCode;

                        // Execute is called without checking CanExecute, and the rest of the flow
                        // belongs to the view model.
                        vm.NextCommand.Execute(paymentsInput);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await UserDialogs.Instance.AlertAsync(ex.Message, AppResources.CVVAlertTitle, AppResources.Common_Alert_OkButton);
            }
        }

        /// <summary>
        /// Checking the box colors it with the "Apple" resource, loads the profile, copies address,
        /// city, zip and state into the fields, and dims and disables them. Unchecking restores
        /// full opacity, editing and transparent backgrounds but keeps the copied values.
        /// HideLoading runs in both branches and in the catch, so the spinner never stays on.
        /// </summary>
        async void CheckBox_CheckChanged(object sender, EventArgs e)
        {
            try
            {
                var check = sender as CheckBox;
                check.BoxBackgroundColor = check.IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
                check.BorderColor = check.IsChecked ? (Color)Application.Current.Resources["Apple"] : (Color)Application.Current.Resources["SecondaryColor"];

                if (check.IsChecked)
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                    // Language is sent as English only when the preference is exactly "en-US".
                    // Anything else, including the "en-MX" default, is sent as Spanish.
                    var responseProfile = await SendersApiService.GetProfile("YOUR_API_SUBSCRIPTION_KEY",
                         Preferences.Get("BearerToken", ""),
                         Plugin.DeviceInfo.CrossDeviceInfo.Current.Id,
                         Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                    profile = responseProfile;
                    // A null profile leaves the fields empty and editable, although the box stays
                    // checked.
                    if (profile != null)
                    {
                        street.Text = profile.Address;
                        postalcode.Text = profile.Zip;
                        city.Text = profile.City;                      

                        if (vm.States != null)
                        {
                            // The states are copied into a List so that FindIndex can be used. The
                            // match is an exact comparison of the profile's state with each
                            // state's Name.
                            var CurrentStates = new List<Data.ConfigurationStatesOutput.StatesOutput>(vm.States);
                            int index = CurrentStates.FindIndex(x => x.Name == profile.State);
                            if (index != -1)
                            {
                                vm.SelectedState = CurrentStates[index];
                            }
                        }

                        
                        street.Opacity = 0.6;
                        street.IsEnabled = false;
                        street.BackgroundColor = Color.FromHex("#FCFCFC");

                        city.Opacity = 0.6;
                        city.IsEnabled = false;
                        city.BackgroundColor = Color.FromHex("#FCFCFC");

                        StatePicker.Opacity = 0.6;
                        StatePicker.IsEnabled = false;

                        state.BackgroundColor = Color.FromHex("#FCFCFC");
                        state.Opacity = 0.6;
                        state.IsEnabled = false;

                        stateimg.Opacity = 0.6;
                        stateimg.IsEnabled = false;

                        postalcode.Opacity = 0.6;
                        postalcode.IsEnabled = false;
                        postalcode.BackgroundColor = Color.FromHex("#FCFCFC");
                    }

                }
                else
                {

                    street.Opacity = 1;
                    street.IsEnabled = true;
                    street.BackgroundColor = Color.Transparent;

                    city.Opacity = 1;
                    city.IsEnabled = true;
                    city.BackgroundColor = Color.Transparent;

                    StatePicker.Opacity = 1;
                    StatePicker.IsEnabled = true;

                    state.Opacity = 1;
                    state.IsEnabled = true;
                    state.BackgroundColor = Color.Transparent;

                    stateimg.Opacity = 1;
                    stateimg.IsEnabled = true;

                    postalcode.Opacity = 1;
                    postalcode.IsEnabled = true;
                    postalcode.BackgroundColor = Color.Transparent;
                
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Shows the CVV help text in an alert. It reuses the CVV title that Next_Tapped also uses
        /// for its error alerts.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await UserDialogs.Instance.AlertAsync(AppResources.CVVMessage, AppResources.CVVAlertTitle, AppResources.Common_Alert_OkButton);
        }

        /// <summary>
        /// Copies the name into the view model and shows the empty-field error as soon as the field
        /// is cleared, rather than waiting for Next.
        /// </summary>
        private void cardname_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // BindingContext was set to the vm field in the constructor, so this local refers
                // to the same instance.
                CreditCardMethodViewModel vm = (CreditCardMethodViewModel)BindingContext;
              
                vm.CardName = cardname.Text;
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
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Toggles only the label, since the expiration field has no error icon. The "MM/YY" format
        /// is checked only when Next splits the text.
        /// </summary>
        private void expiration_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ValidateFields();
                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    ErrorLabel3.IsVisible = true;
                    ErrorLabel3.Text = AppResources.IsEmpty;
                }
                else
                {
                    ErrorLabel3.IsVisible = false;
                    ErrorLabel3.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
