/*
 * Collects a debit card and its billing address, checks them, and passes a card-tokenization
 * request to the view model. As the card number is typed, CreditCardDetector checks it, and the
 * brand is recorded in CardTypeCode. Ticking the address checkbox fetches the sender profile,
 * copies its address into the form and locks those fields. Next re-checks every field, loads the
 * TransactionFlow whose PreparationId is stored in Preferences, and builds a zero-amount
 * PaymentsInput using that flow's currency, CardTypeCode and the profile email. It then runs
 * vm.NextCommand. Localized texts are applied on each Appearing and again whenever a
 * ChangeLanguage message arrives while the page is shown.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using BeldaRo.Data;
using BeldaRo.Data.ConfigurationStatesOutput;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.Senders.ProfileOutput;
using BeldaRo.Data.SQLite;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Crashes;
using Plugin.DeviceInfo;
using Plugin.InputKit.Shared.Controls;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CreditCardValidator;
using Xamarin.Essentials;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebitCardMethodPage : ContentPage, Interface.IBackPage
    {
        /// <summary>
        /// Bound view model; it receives the navigation flags, supplies the state list and selected
        /// state, and runs NextCommand with the built request.
        /// </summary>
        DebitCardMethodViewModel vm;
        /// <summary>
        /// Brand code set by cardnumber_TextChanged and read by Next_Tapped; it stays null for
        /// brands other than Visa and MasterCard and keeps its last value when the field is
        /// cleared.
        /// </summary>
        string CardTypeCode;
        /// <summary>
        /// Profile fetched when the address checkbox is ticked; Next_Tapped takes the billing email
        /// from it, or falls back to the "tempEmail" preference while it is null.
        /// </summary>
        ProfileOutput profile;

        /// <summary>
        /// Both arguments are only copied onto the view model; vm.Navigation is assigned after
        /// InitializeComponent so the page's own Navigation is passed on.
        /// </summary>
        public DebitCardMethodPage(bool fromValidateInfo = false, int? level = null)
        {
            InitializeComponent();
            vm = new DebitCardMethodViewModel();
            vm.FromValidateInfo = fromValidateInfo;
            vm.Level = level;
            vm.Navigation = Navigation;
            BindingContext = vm;
            AttachEventhandlers();
            // Next is disabled from the start, before any field has been entered.
            NextBtn.IsEnabled = false;
        }

        /// <summary>
        /// Reapplies every localized label, placeholder and button text from AppResources; the
        /// unused parameter lets it be called with or without the message payload.
        /// </summary>
        void UpdateControls(object s = null)
        {
            header.Title = AppResources.Payment;
            L0.Text = AppResources.PayDebit;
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
        /// Everything runs on each Appearing rather than once, so texts, header step and bottom
        /// padding are refreshed whenever the page comes back into view.
        /// </summary>
        void AttachEventhandlers()
        {
            Appearing += (sender, e) =>
            {
                // Subscribing here and unsubscribing in OnDisappearing keeps language changes live
                // only while the page is on screen; the handler ignores the message payload.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });
                UpdateControls();
                header.ShowsProgress = true;
                // Marks this page as step 4 in the header's progress display.
                header.CurrentStep = 4;

                // The page's iOS safe-area flag is read into the header before it is switched off
                // further down; that switch-off then leaves inset handling to the header and the
                // padding below.
                header.UseSafeArea = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>());
                // Padding.Bottom is zero only the first time, so the footer padding is added once
                // and repeated Appearing events do not stack it.
                if (Padding.Bottom == 0 && Device.RuntimePlatform == "iOS")
                {
                    Padding = new Thickness(0, 0, 0, (Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>()) ? AppShell.PaddingBottomFooter : 0));
                }

                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
                vm.OnAppearing();
            };
        }
        /// <summary>
        /// Drops the ChangeLanguage subscription added in Appearing; without this the handler would
        /// keep updating a page that is no longer shown.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        /// <summary>
        /// Tapping the visible state row opens the picker by giving it focus.
        /// </summary>
        void State_Tapped(object sender, EventArgs e)
        {
            StatePicker.Focus();
        }

        /// <summary>
        /// Runs on every keystroke: a non-empty number is checked by CreditCardDetector, showing
        /// the invalid-card error or clearing it and recording the brand code; empty text leaves
        /// both the error display and CardTypeCode unchanged.
        /// </summary>
        void cardnumber_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            try
            {
                ValidateFields();
                if (!string.IsNullOrEmpty(e.NewTextValue))
                {
                    var detector = new CreditCardDetector(e.NewTextValue);
                    if (detector.IsValid() == false)
                    {

                        IconError1.IsVisible = true;
                        ErrorLabel1.IsVisible = true;
                        ErrorLabel1.Text = AppResources.InvalidCard;
                    }
                    else
                    {
                        // Visa maps to "001" and MasterCard to "002"; any other valid brand resets
                        // the code to null.
                        if (detector.Brand == CardIssuer.Visa)
                        {
                            CardTypeCode = "001";
                        }
                        else if (detector.Brand == CardIssuer.MasterCard)
                        {
                            CardTypeCode = "002";
                        }
                        else {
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
                // Any exception from detection is only reported to App Center; the page keeps its
                // previous error state.
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Validates all fields in one pass so every error label is updated, not just the first
        /// failing one, and builds the request only when the error count is zero.
        /// </summary>
        async void Next_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Each check that fails adds one, so with an empty city and no selected state the
                // count is 2 and nothing is sent.
                int errors = 0;
                if (!string.IsNullOrEmpty(cardnumber.Text))
                {
                    var detector = new CreditCardDetector(cardnumber.Text);
                    if (detector.IsValid() == false)
                    {
                        IconError1.IsVisible = true;
                        ErrorLabel1.IsVisible = true;
                        ErrorLabel1.Text = AppResources.InvalidCard;
                        errors++;
                    }
                    else
                    {
                        IconError1.IsVisible = false;
                        ErrorLabel1.IsVisible=false;
                        // In the valid-card branch the label is hidden, so the IsEmpty text set
                        // here is never displayed.
                        ErrorLabel1.Text=AppResources.IsEmpty;
                    }
                } else
                {
                    IconError1.IsVisible = true;
                    ErrorLabel1.IsVisible = true;
                    ErrorLabel1.Text = AppResources.IsEmpty;
                    errors++;
                }

                if (string.IsNullOrEmpty(cardname.Text))
                {
                    IconError2.IsVisible = true;
                    ErrorLabel2.IsVisible = true;
                    ErrorLabel2.Text = AppResources.IsEmpty;
                    errors++;
                }
                else
                {
                    IconError2.IsVisible = false;
                    ErrorLabel2.IsVisible = false;
                    ErrorLabel2.Text = string.Empty;
                }

                if (string.IsNullOrEmpty(expiration.Text))
                {
                    ErrorLabel3.IsVisible = true;
                    ErrorLabel3.Text = AppResources.IsEmpty;
                    errors++;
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
                    errors++;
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
                    errors++;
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
                    errors++;
                }
                else
                {
                    ErrorLabel6.IsVisible = false;
                    ErrorLabel6.Text = string.Empty;
                }

                // The picker's SelectedIndex is -1 until a state is chosen, so this is the only
                // check here that reads a selection instead of text.
                if (StatePicker.SelectedIndex == -1)
                {
                    ErrorLabel7.IsVisible = true;
                    ErrorLabel7.Text = AppResources.IsEmpty;
                    errors++;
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
                    errors++;
                }
                else
                {
                    ErrorLabel8.IsVisible = false;
                    ErrorLabel8.Text = string.Empty;
                }

                if (errors==0)
                {
                    // The preparation id is kept in Preferences; if it is missing or not a valid
                    // GUID, Guid.Parse throws and the catch below shows the message in an alert.
                    Guid prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
                    TransactionFlow transactionFlow = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);

                    // When no flow matches the id, the method ends with no request and no message
                    // to the user.
                    if (transactionFlow != null)
                    {
                        ClientReferenceInformation reference = new ClientReferenceInformation();
                        // A new GUID per submission serves as the client reference code.
                        reference.Code = Guid.NewGuid().ToString();

                        // The action list asks only for TOKEN_CREATE, covering customer, payment
                        // instrument and shipping address tokens, and the total amount is "0.00".
                        List<string> actionlist = new List<string>();
                        actionlist.Add("TOKEN_CREATE");

                        List<string> actiontokens = new List<string>();
                        actiontokens.Add("customer");
                        actiontokens.Add("paymentInstrument");
                        actiontokens.Add("shippingAddress");

                        ProcessingInformation processingInformation = new ProcessingInformation();
                        processingInformation.ActionList = actionlist;
                        processingInformation.ActionTokenTypes = actiontokens;

                        Card card = new Card();
                        card.Number = cardnumber.Text;
                        // Expiry is entered as MM/YY; splitting on '/' with empty parts dropped
                        // gives month and two-digit year, and text without a slash leaves exp[1]
                        // out of range, an error that the catch turns into an alert.
                        var exp = expiration.Text.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                        card.ExpirationMonth = exp[0];
                        // The first two digits of the current year are put in front of the
                        // two-digit year, so "12/30" gives month "12" and a four-digit year ending
                        // in "30".
                        card.ExpirationYear = DateTime.Now.Year.ToString().Substring(0, 2) + exp[1];
                        card.SecurityCode = cvv.Text;


                        PaymentInformation paymentInformation = new PaymentInformation();
                        paymentInformation.Card = card;

                        OrderInformation orderInformation = new OrderInformation();
                        AmountDetails amountDetails = new AmountDetails();
                        amountDetails.TotalAmount = "0.00";
                        // The currency comes from the stored transaction flow rather than from
                        // anything on this page.
                        amountDetails.Currency = transactionFlow.OriCurrency;

                        orderInformation.AmountDetails = amountDetails;

                        // The cardholder name fills both first and last name, the street, city and
                        // postal code are copied as typed, and the country is fixed to "US".
                        To to = new To();
                        to.FirstName = cardname.Text;
                        to.LastName = cardname.Text;
                        to.Address1 = street.Text;
                        to.Locality = city.Text;
                        // Abbreviation and name are taken from the view model's selected state,
                        // which the picker or the profile lookup sets; with no selection both stay
                        // unset.
                        if (vm.SelectedState != null)
                        {
                            to.AdministrativeArea = vm.SelectedState.Abbr;
                            to.State= vm.SelectedState.Name;
                        }
                        to.PostalCode = postalcode.Text;
                        to.Country = "US";

                        // The profile exists only after the address checkbox was ticked and the
                        // lookup returned a result; otherwise the email comes from the "tempEmail"
                        // preference, defaulting to an empty string.
                        if (profile != null)
                        {
                            to.Email = profile.Email;
                        }
                        else
                        {
                            string temail = Preferences.Get("tempEmail", "");
                            to.Email = temail;
                        }

                        orderInformation.BillTo = to;


                        PaymentsInput paymentsInput = new PaymentsInput();
                        paymentsInput.ClientReferenceInformation = reference;
                        paymentsInput.ProcessingInformation = processingInformation;
                        paymentsInput.PaymentInformation = paymentInformation;
                        paymentsInput.OrderInformation = orderInformation;
                        // Convert.ToInt32 turns the globally stored payment method id into the
                        // request's sender payment method id.
                        paymentsInput.senderPaymentMethodId = Convert.ToInt32(GlobalValues.userPaymentMethodInfoId);
                        paymentsInput.CardTypeCode = CardTypeCode;
                        // The built request is passed to the view model command, which does
                        // whatever sending and navigation follow.
                        vm.NextCommand.Execute(paymentsInput);
                    }



                }

            }
            catch (Exception ex)
            {
                // Failures are reported to App Center and also shown to the user with the
                // exception message.
                Crashes.TrackError(ex);
                await UserDialogs.Instance.AlertAsync(ex.Message, AppResources.CVVAlertTitle, AppResources.Common_Alert_OkButton);
            }
        }

        /// <summary>
        /// Styles the checkbox by its state, then either fills and locks the address from the
        /// profile or unlocks the fields for manual entry.
        /// </summary>
        async void CheckBox_CheckChanged(object sender, EventArgs e)
        {
            try
            {
                CheckBox chbox = sender as CheckBox;
                // The "Apple" resource colours a checked box and "SecondaryColor" the border of an
                // unchecked one.
                chbox.BoxBackgroundColor = chbox.IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
                chbox.BorderColor = chbox.IsChecked ? (Color)Application.Current.Resources["Apple"] : (Color)Application.Current.Resources["SecondaryColor"];

                if (chbox.IsChecked)
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                    // The language argument is English only for the exact "en-US" preference;
                    // every other value, including the "en-MX" default, asks for Spanish.
                    ProfileOutput profile1 = await SendersApiService.GetProfile("YOUR_API_KEY", Preferences.Get("BearerToken", ""), CrossDeviceInfo.Current.Id, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                    // Stored in the field so Next_Tapped can use the profile email; a null result
                    // also clears any profile from an earlier tick.
                    profile = profile1;
                    if (profile!=null)
                    {
                        street.Text = profile.Address;
                        postalcode.Text = profile.Zip;
                        city.Text = profile.City;

                        
                        // The state is matched by its full name against the view model's list;
                        // when no name matches, the current selection is kept.
                        if (vm.States != null)
                        {
                            var list = new List<StatesOutput>(vm.States);
                            int iindex = list.FindIndex(x => x.Name == profile.State);

                            if (iindex != -1)
                            {
                                vm.SelectedState = list[iindex];
                            }
                        }

                        // Dimmed, disabled fields show that the address comes from the profile;
                        // the state row, its picker and its icon are locked together.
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
                // HideLoading also runs when unticking, where no loading dialog was shown.
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // The loading dialog is closed here too, so a failed profile request doesn't leave
                // it on screen.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Shows the explanatory CVV message in an alert.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await UserDialogs.Instance.AlertAsync(AppResources.CVVMessage, AppResources.CVVAlertTitle, AppResources.Common_Alert_OkButton);
        }

        /// <summary>
        /// Copies the name into the view model and shows or hides the empty-field error as the text
        /// changes.
        /// </summary>
        void cardname_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            try
            {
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
        /// Only emptiness is checked while typing; the MM/YY format is relied on just when
        /// Next_Tapped splits the text.
        /// </summary>
        void expiration_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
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
