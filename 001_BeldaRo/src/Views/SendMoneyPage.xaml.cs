/*
 * Code-behind for the first step of a money-transfer flow: it builds list templates, relabels
 * controls from localized resources and forwards user input (amounts, state, currency, country,
 * style option, delivery switch) to the SendMoneyViewModel in BindingContext. Both constructors
 * run the same setup and attach an Appearing handler that subscribes to the "ChangeLanguage"
 * message, refreshes the texts and calls the view model's OnAppearing; OnDisappearing removes that
 * subscription. Most handlers cast BindingContext with "as", so they rely on the XAML supplying a
 * SendMoneyViewModel. Many handlers log an App Center Analytics event prefixed with TAG, and the
 * constructors and Appearing logic send caught exceptions to Crashes.TrackError instead of
 * rethrowing.
 */
using Acr.UserDialogs;
using BeldaRo.Controls;
using BeldaRo.CustomForms;
using BeldaRo.Data;
using BeldaRo.Data.Configuration.CountriesOutput;
using BeldaRo.Data.Pricing;
using BeldaRo.Helpers;
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamanimation;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using BeldaRo.Views.Interface;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace BeldaRo.Views
{
    public partial class SendMoneyPage : ContentPage, IBackPage
    {
        /// <summary>
        /// Prefix for every Analytics event name logged here, giving names such as
        /// "SendMoney-Constructor".
        /// </summary>
        public static string TAG = "SendMoney";

        /// <summary>
        /// Parameterless entry point; it does the shared setup without passing validation context
        /// to the view model.
        /// </summary>
        public SendMoneyPage()
        {
            try
            {
                GlobalValues.IsSendMoney = false;

                Analytics.TrackEvent($"{TAG}-Constructor");

                // InitializeComponent must run before SetItemTemplates, because the named layouts
                // it assigns templates to are created by InitializeComponent.
                InitializeComponent();
                SetItemTemplates();

                _switchDeliveryOption.Toggled += _switchDeliveryOption_Toggled;
                _switchDeliveryOption.SwitchPanUpdate += (object sender, Global.InputForms.SwitchPanUpdatedEventArgs e) =>
                {
                };

                (this.BindingContext as SendMoneyViewModel).Navigation = Navigation;

                // Only registers the Appearing logic; none of it runs until the page appears.
                AttachEventhandlers();
            }
            catch (Exception ex)
            {
                // Exceptions are reported and swallowed, so the constructor returns normally even
                // when setup stopped partway.
                Crashes.TrackError(ex);
                var exceptionMessage = ex.Message;
            }
        }

        /// <summary>
        /// Same setup as the parameterless constructor, plus handing fromValidateInfo and level to
        /// the view model after its Navigation is set.
        /// </summary>
        public SendMoneyPage(bool fromValidateInfo, int level)
        {
            try
            {
                GlobalValues.IsSendMoney = false;

                Analytics.TrackEvent($"{TAG}-Constructor");

                InitializeComponent();
                SetItemTemplates();

                _switchDeliveryOption.Toggled += _switchDeliveryOption_Toggled;
                _switchDeliveryOption.SwitchPanUpdate += (object sender, Global.InputForms.SwitchPanUpdatedEventArgs e) =>
                {
                };


                // When AppShell.SummaryEdit is set, a loading overlay opens during construction;
                // nothing in this constructor hides it again.
                if (AppShell.SummaryEdit)
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                }

                (this.BindingContext as SendMoneyViewModel).Navigation = Navigation;
                (this.BindingContext as SendMoneyViewModel).FromValidateInfo = fromValidateInfo;
                (this.BindingContext as SendMoneyViewModel).Level = level;

                AttachEventhandlers();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                var exceptionMessage = ex.Message;
            }
        }

        /// <summary>
        /// The parameter receives the ChangeLanguage payload but isn't read. All texts are reloaded
        /// from AppResources for the current culture.
        /// </summary>
        /// <summary>
        /// Gives the page's lists their item templates, which the template pieces build in code.
        /// </summary>
        private void SetItemTemplates()
        {
            // This template is stored as a page resource under a key rather than attached to a
            // layout, so anything that looks up "ThemeRadioTemplate" gets it.
            Resources["ThemeRadioTemplate"] = CreateOptionCardTemplate();
            BindableLayout.SetItemTemplate(StyleOptionsList, CreateStyleOptionTemplate());
            BindableLayout.SetItemTemplate(PaymentOptionsList, CreatePaymentMethodTemplate());
            BindableLayout.SetItemTemplate(PaymentOptionsNotAvailablesList, CreateNotAvailablePaymentMethodTemplate());
            BindableLayout.SetItemTemplate(PopularCountriesList, CreatePopularCountryItemTemplate());
            BindableLayout.SetItemTemplate(CountriesList, CreateCountryItemTemplate());
        }

        private void UpdateControls(string s = null)
        {
            HeaderNav.Title = AppResources.Transfer_SendMoneyStepTitle;
            stateLabel.Text = AppResources.TransferStylesAndAmount_StateLabel;
            HiddenPicker.Title = AppResources.TransferStylesAndAmount_DestinationStatePicker_Title;
            ((SendMoneyViewModel)BindingContext).DestinationCountryLabel = !(this.BindingContext as SendMoneyViewModel).IsSearchMode ? AppResources.TransferStylesAndAmount_DestinationCountryPicker_Title : AppResources.TransferStylesAndAmount_DestinationCountryPicker_Title2;
            transferrecivingoptionlabel.Text = AppResources.TransferStylesAndAmount_ChooseReceivingOptionLabel;
            sendingoptionlabel.Text = AppResources.TransferStylesAndAmount_ChooseSendingOptionLabel;
            transferstylepaymentoptions.Text = AppResources.TransferStylesAndAmount_PaymentOptions;
            TransferStylesAndAmountFeeLabel.Text = AppResources.TransferStylesAndAmount_FeeLabel;
            AccessibilityTransferStylesAndAmountLabel.Text = AppResources.Accessibility_TransferStylesAndAmount_Label;
            aceptedcardslabel.Text = AppResources.TransferStylesAndAmount_AcceptedCardsLabel;

            SkipButton.Text = AppResources.Common_BackButton;
            NextBtn.Text = AppResources.Common_NextButton;
            legallabel.Text = AppResources.ViewLegalInfo;
            searchBar.Placeholder = AppResources.TransferStylesAndAmount_SelectCountryPicker_Placeholder;
            LCommon.Text = AppResources.Common_Destination;
            LAll.Text = AppResources.All;

            var device = DeviceInfo.Model;
            var deviceType = DeviceInfo.DeviceType;


            // The no-configuration message is rewritten only for a selected country with a
            // non-blank description; otherwise it keeps its previous text.
            if ((this.BindingContext as SendMoneyViewModel).SelectedCountry != null && !string.IsNullOrWhiteSpace((this.BindingContext as SendMoneyViewModel).SelectedCountry.Description))
            {
                NotConfiguration.Text = string.Format(AppResources.SendMoney_NoConfiguration, (this.BindingContext as SendMoneyViewModel).SelectedCountry.Description);
            }

            // The delivery-method reload runs only when this page is on top or the stack is empty;
            // e.g. with stack [Home, SendMoney] it reloads, with [Home, SendMoney, Summary] a
            // language broadcast only relabels. Because Appearing also calls UpdateControls, the
            // reload happens on every appearance too.
            var view = Navigation.NavigationStack.LastOrDefault();

            if (view == null || view == this)
            {
                ((SendMoneyViewModel)BindingContext).ChangeLanguage = true;
                ((SendMoneyViewModel)BindingContext).GetDelivery_Methods(false);
            }
        }

        /// <summary>
        /// Each call adds another anonymous Appearing handler; each constructor calls it once, so
        /// one handler is attached per page instance.
        /// </summary>
        private void AttachEventhandlers()
        {
            this.Appearing += delegate (object sender, EventArgs e)
            {
                // Registered under the subscriber object "FromAllPages" and message
                // "ChangeLanguage"; OnDisappearing unsubscribes with the same pair, so while the
                // page is hidden no language updates arrive.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls(s);
                });

                // Refreshing on each appearance catches a language change made while the page was
                // hidden and unsubscribed.
                UpdateControls();

                if (this.BindingContext is SendMoneyViewModel VM)
                {
                    try
                    {
                        HeaderNav.CurrentStep = 1;
                        // The header reads the page's safe-area setting before it is turned off
                        // below; on later appearances UsingSafeArea already returns false, so the
                        // header's UseSafeArea is then set to false.
                        HeaderNav.UseSafeArea = iOSPage.UsingSafeArea(On<iOS>());

                        var padding = this.Padding;
                        // On iOS, a zero bottom padding is replaced with
                        // AppShell.PaddingBottomFooter when safe area was on (or 0 when off); once
                        // a nonzero value is set, later appearances skip this.
                        if (this.Padding.Bottom == 0d && Device.RuntimePlatform == Device.iOS)
                        {
                            this.Padding = new Thickness(0, 0, 0, (iOSPage.UsingSafeArea(On<iOS>())) ? AppShell.PaddingBottomFooter : 0);
                        }
                        iOSPage.SetUseSafeArea(On<iOS>(), false);

                        // The view model's own appearing work runs after the layout adjustments
                        // above.
                        VM.OnAppearing();
                    }
                    catch (Exception exep)
                    {
                        Crashes.TrackError(exep);
                    }
                }
            };
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the Subscribe done on every Appearing, so repeated show/hide cycles do
            // not stack subscriptions.
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }



        void _switchDeliveryOption_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {

        }

        /// <summary>
        /// Linear interpolation per channel: t = 0 gives fromColor, t = 1 gives toColor; e.g. red
        /// from 0.2 to 1.0 at t = 0.25 gives 0.2 + 0.25 × 0.8 = 0.4.
        /// </summary>
        private Xamarin.Forms.Color ColorAnimation(Xamarin.Forms.Color fromColor, Xamarin.Forms.Color toColor, double t)
        {
            return Xamarin.Forms.Color.FromRgba(
            fromColor.R + t * (toColor.R - fromColor.R),
            fromColor.G + t * (toColor.G - fromColor.G),
            fromColor.B + t * (toColor.B - fromColor.B),
            fromColor.A + t * (toColor.A - fromColor.A)
            );
        }

        /// <summary>
        /// The visible field only opens the picker by focusing it; selection is handled in
        /// SenderCurrencyPicker_SelectedIndexChanged.
        /// </summary>
        private void CurrencyPicker_Tapped(object sender, EventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-CurrencyPickerTapped");

            SenderCurrencyPicker.Focus();
        }

        private void StatePicker_Tapped(object sender, EventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-StatePickerTapped");

            // Focusing the picker opens its selection list; the result arrives in
            // HiddenPicker_SelectedIndexChanged.
            HiddenPicker.Focus();
        }

        /// <summary>
        /// Acts only when the view model already holds a non-empty CurrentState; while it is empty,
        /// selection changes are ignored here.
        /// </summary>
        private void HiddenPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty((BindingContext as SendMoneyViewModel).CurrentState))
            {
                Analytics.TrackEvent($"{TAG}-HiddenStatePickerSelectionChanged");
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                var selectedState = (sender as Picker).SelectedItem as PricingStateOutput;
                if (selectedState != null)
                {
                    try
                    {
                        // A serialization failure only changes which event name is logged; the
                        // selected state is still applied below.
                        var properties = new Dictionary<string, string>
                        {
                            { "SelectedState", JsonConvert.SerializeObject(selectedState)}
                        };

                        Analytics.TrackEvent($"{TAG}-HiddenStatePicker-SelectedState-Serialized", properties);
                    }
                    catch (Exception jsonex)
                    {
                        Analytics.TrackEvent($"{TAG}-HiddenStatePicker-SelectedState-Unserialized");
                    }

                    (BindingContext as SendMoneyViewModel).CurrentState = selectedState.code;

                    // The shared process data gets the state code only when it is non-blank, so an
                    // empty code does not overwrite a previous one.
                    if (!string.IsNullOrWhiteSpace((BindingContext as SendMoneyViewModel).CurrentState))
                        AppShell.DataInProcess.currentStateCode = (BindingContext as SendMoneyViewModel).CurrentState;
                }

                // While fees and rates are still being fetched, the loading overlay is left open
                // here.
                if (!(BindingContext as SendMoneyViewModel).FeesRatesInProcess)
                {
                    UserDialogs.Instance.HideLoading();
                }
            }              
        }



        /// <summary>
        /// The arrow turns left to mark the destination side as the source of the calculation; an
        /// empty field is first reset to 1, so Amount_Unfocused never runs on a missing destination
        /// amount.
        /// </summary>
        void DestinationAmount_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            DirectionImg.Source = "ic_arrow_left";
            if (!string.IsNullOrEmpty(DestinationAmount.Text))
            {
                (BindingContext as SendMoneyViewModel).Amount_Unfocused(false);
            }
            else
            {
                (BindingContext as SendMoneyViewModel).DestinationAmount = 1;
                (BindingContext as SendMoneyViewModel).Amount_Unfocused(false);
            }
        }

        /// <summary>
        /// Mirror of DestinationAmount_Unfocused for the origin side: the arrow turns the other
        /// way, an empty field becomes 1, and true tells Amount_Unfocused the origin amount drives
        /// the result.
        /// </summary>
        void OriginAmount_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            DirectionImg.Source = "ic_arrow";
            if (!string.IsNullOrEmpty(OriginAmount.Text))
            {
                (BindingContext as SendMoneyViewModel).Amount_Unfocused(true);
            }
            else
            {
                (BindingContext as SendMoneyViewModel).OriginAmount = 1;
                (BindingContext as SendMoneyViewModel).Amount_Unfocused(true);
            }
        }


        /// <summary>
        /// Ignored while OtherProcessNotRunning is false. The tap parameter must be numeric text,
        /// since it goes through Convert.ToInt64 and is matched against each StyleId; no match
        /// leaves the selection unchanged.
        /// </summary>
        void TapGestureRecognizer_Tapped_1(System.Object sender, System.EventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-StyleOptionsTapped");

            if ((BindingContext as SendMoneyViewModel).OtherProcessNotRunning)
            {
                var selected = new ObservableCollection<StyleOptionViewModel>((BindingContext as SendMoneyViewModel).StyleOptions).FirstOrDefault(f => f.StyleId == Convert.ToInt64(((TappedEventArgs)e).Parameter.ToString()));
                if (selected != null)
                {
                    (BindingContext as SendMoneyViewModel).SelectedStyleOption = selected;
                }
            }
        }

        private void DeliveryOptionsPickerTapped(object sender, EventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-DeliveryOptionsPickerTapped");

            DeliveryOptionsPicker.Focus();
        }

        /// <summary>
        /// Switch off selects the cash option's name, on selects the bank option's; nothing changes
        /// when BankOption is null, and CashOption is read without a null check.
        /// </summary>
        void Switch_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-DeliveryOptionsSwitch");

            if ((BindingContext as SendMoneyViewModel).BankOption != null)
            {
                (BindingContext as SendMoneyViewModel).OptionDelivery = !e.Value ? (string)(BindingContext as SendMoneyViewModel).CashOption.TranTypeName : (string)(BindingContext as SendMoneyViewModel).BankOption.TranTypeName;
            }
        }

        /// <summary>
        /// Clearing the amount and setting OtherProcessNotRunning to false also blocks style-option
        /// taps until something sets the flag back to true.
        /// </summary>
        void OriginAmount_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            (BindingContext as SendMoneyViewModel).OtherProcessNotRunning = false;
            (BindingContext as SendMoneyViewModel).OriginAmount = null;
        }

        void DestinationAmount_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            (BindingContext as SendMoneyViewModel).OtherProcessNotRunning = false;
            (BindingContext as SendMoneyViewModel).DestinationAmount = null;
        }

        /// <summary>
        /// Shows the legal disclaimers as a popup over the current navigation.
        /// </summary>
        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            Navigation.ShowPopup(new LegalDisclaimersPopUp());
        }

        void CountryEntry_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // Runs only on the first focus that enters search mode. The search bar is disabled
            // while the view model switches layout, margins, header image and label, then
            // re-enabled and focused again after 250 ms on the main thread.
            if (searchBar.IsFocused && !(BindingContext as SendMoneyViewModel).IsSearchMode)
            {
                searchBar.IsEnabled = false;
                (BindingContext as SendMoneyViewModel).ColSpan = 2;
                (BindingContext as SendMoneyViewModel).SearchText = string.Empty;
                (BindingContext as SendMoneyViewModel).IsSearchMode = true;
                (BindingContext as SendMoneyViewModel).SelectedCountryFlag = false;
                (BindingContext as SendMoneyViewModel).SelectedCurrencyFlag = false;
                (BindingContext as SendMoneyViewModel).CustomMargin = new Thickness(0, 15, 0, 0);
                (BindingContext as SendMoneyViewModel).CustomCursorPadding = new Thickness(32, 0, 0, 0);
                (BindingContext as SendMoneyViewModel).ImageHeader = "ic_arrow_left";
                (BindingContext as SendMoneyViewModel).DestinationCountryLabel = AppResources.TransferStylesAndAmount_DestinationCountryPicker_Title2;

                searchBar.IsEnabled = true;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(250); searchBar.Focus();
                });
            }
        }

        /// <summary>
        /// The loading overlay opens before the command runs, and the scroll view jumps to the top
        /// without animation; the scroll call is not awaited.
        /// </summary>
        private void countrySelected_Tapped(object sender, EventArgs e)
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

            Analytics.TrackEvent($"{TAG}-CountrySelectedTapped");

            StylesAndAmountScroll.ScrollToAsync(0, 0, false);

            // A direct cast, so the tap parameter must be a CountriesOutput or null; a null
            // country is still passed to SelectCountryCommand.
            var country = (CountriesOutput)((TappedEventArgs)e).Parameter;
            try
            {
                if (country != null)
                {
                    var properties = new Dictionary<string, string>
                        {
                            { "SelectedCountry", JsonConvert.SerializeObject(country)}
                        };

                    Analytics.TrackEvent($"{TAG}-CountrySelectedTapped-Serialized", properties);

                }
            }
            catch (Exception jsonex)
            {
                Analytics.TrackEvent($"{TAG}-CountrySelectedTapped-Unserialize");
            }

            (BindingContext as SendMoneyViewModel).SelectCountryCommand.Execute(country);
        }

        void SenderCurrencyPicker_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-SenderCurrencyPickerSelectedIndexChanged");

            var currency = (sender as Picker).SelectedItem as Currency;

            if (currency != null)
            {
                try
                {
                    var properties = new Dictionary<string, string>
                        {
                            { "SelectedCurrency", JsonConvert.SerializeObject(currency)}
                        };

                    Analytics.TrackEvent($"{TAG}-SenderCurrencyPicker-Serialized", properties);
                }
                catch (Exception jsonex)
                {
                    Analytics.TrackEvent($"{TAG}-SenderCurrencyPicker-Unserialized");
                }

                // SelectedCurrency is assigned only when none is set or the codes differ, so
                // picking the same code again leaves the property and its setter untouched.
                if ((BindingContext as SendMoneyViewModel).SelectedCurrency == null || (((BindingContext as SendMoneyViewModel).SelectedCurrency != null) && !(BindingContext as SendMoneyViewModel).SelectedCurrency.Code.Equals(currency.Code)))
                    (BindingContext as SendMoneyViewModel).SelectedCurrency = currency;
            }

        }


        /// <summary>
        /// IBackPage contract: both flags are false, and the caller reads them by the keys
        /// "defaultGoBack" and "exceptionGoBack".
        /// </summary>
        public Dictionary<string, Boolean> isDefaultGoBack()
        {
            Dictionary<string, Boolean> states = new Dictionary<string, Boolean>();
            states.Add("defaultGoBack", false);
            states.Add("exceptionGoBack", false);
            return states;
        }

        /// <summary>
        /// Back navigation is delegated entirely to the view model's BackCommand.
        /// </summary>
        public void executeGoBack()
        {
            (BindingContext as SendMoneyViewModel).BackCommand.Execute(null);
        }

        /// <summary>
        /// A blank entry clears OriginAmount; other text must be digits with at most one dot and
        /// two decimals. For example, "12.5" passes, "12.349" is rewritten as "12.35", and "1..5"
        /// collapses to "1.5" and becomes "1.50".
        /// </summary>
        void OriginAmount_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            var entry = sender as Entry;            
            if (entry != null && string.IsNullOrWhiteSpace(entry.Text))
            {
                (BindingContext as SendMoneyViewModel).OriginAmount = null;
            }
            else if (entry != null && !string.IsNullOrWhiteSpace(entry.Text))
            {
                var match = new Regex("^\\d*\\.?([0-9]{1,2})?$");
                // A lone "0" skips the check and stays as typed.
                if (!entry.Text.Equals("0"))
                {
                    if (!match.IsMatch(entry.Text))
                    {
                        // If parsing fails, repText stays 0 and the entry shows "0.00". Setting
                        // entry.Text raises this handler again, but the formatted value matches
                        // the pattern, so it stops there.
                        decimal.TryParse(Regex.Replace(entry.Text, @"\.+", "."), out decimal repText);
                        entry.Text = repText.ToString("F2");
                    }
                }
            }
            else
            {
                (BindingContext as SendMoneyViewModel).OriginAmount = null;
            }
        }
    }
}
