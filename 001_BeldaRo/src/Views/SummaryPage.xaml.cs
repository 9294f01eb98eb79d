/*
 * Runs the confirmation step of a transfer. It fills every label and button, with matching
 * accessibility name and help text, from the localized resources, and derives transfer-specific
 * text (delivery method, payment method, discount wording, amount to pay) from the bound
 * SummaryViewModel. UpdateControls does all of this refreshing and runs at three times: when the
 * page appears, on a "ChangeLanguage" message while the page is visible, and when the view model
 * reports a RecipientDetail change. The page passes its appear and disappear events on to the view
 * model. It keeps the slider wrapper disabled until the agreement checkbox is checked, and the
 * view model can refuse that check through CanContinueSend.
 */
#nullable enable
using BeldaRo.Controls;
using BeldaRo.ViewModels;
using System;
using Acr.UserDialogs;
using System.Linq;
using BeldaRo.Localization;
using BeldaRo.Models;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.InputKit.Shared.Controls;
using Refit;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummaryPage : ContentPage
    {
        /// <summary>
        /// The view model comes from the XAML; the page hands it its Navigation. The labels that
        /// need the transfer's data are filled again once its recipient has loaded.
        /// </summary>
        public SummaryPage()
        {
            // InitializeComponent must run before the casts below, because it creates the named
            // controls and the binding context declared in XAML; if that context is not a
            // SummaryViewModel the cast throws and the page cannot be built. The change handler
            // filters on RecipientDetail only, so no other view-model property triggers a full
            // relabel.
            InitializeComponent();
            ((SummaryViewModel)BindingContext).Navigation = Navigation;
            ((SummaryViewModel)BindingContext).PropertyChanged += (s, e) => { if (e.PropertyName == nameof(SummaryViewModel.RecipientDetail)) UpdateControls(); };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The subscriber key "FromAllPages" and message "ChangeLanguage" are the same pair
            // removed in OnDisappearing. UpdateControls serves as the callback because its object
            // parameter accepts the string sender. Subscribing here rather than in the constructor
            // limits relabelling to while the page is on screen, and the direct call below catches
            // up on any language change made while it was hidden.
            MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", UpdateControls);
            // Labels are set before the view model's OnAppearing runs, so the static texts are
            // already in the current language whatever the view model does next.
            UpdateControls();
            ((SummaryViewModel)BindingContext).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removes the subscription added in OnAppearing, so a hidden page stops receiving
            // language-change callbacks; the view model is then told the page has gone.
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
            ((SummaryViewModel)BindingContext).OnDisappearing();
        }

        /// <summary>
        /// Rebuilds every text from AppResources, which resolves against the current culture, so
        /// calling it again after a language switch relabels the page in place. Each control gets
        /// the same string as its accessibility name and help text, so screen readers announce the
        /// new language too. The parameter only matches the messaging callback signature and is
        /// ignored.
        /// </summary>
        void UpdateControls(Object s = null)
        {
            try
            {               
                header.Title = AppResources.Transfer_ConfirmationStepTitle;
                // Only header shows the step title and the cancel text; header1 is given an empty
                // title.
                header1.Title = "";
                header.TextToShow = AppResources.Cancel;
                L0.Text = AppResources.Summary_BestRates;
                L0.SetValue(AutomationProperties.NameProperty, AppResources.Summary_BestRates);
                L0.SetValue(AutomationProperties.HelpTextProperty, AppResources.Summary_BestRates);
                L1.Text = AppResources.TransferSummary_SendingFromLabel;
                L1.SetValue(AutomationProperties.NameProperty, AppResources.TransferSummary_SendingFromLabel);
                L1.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransferSummary_SendingFromLabel);
                L2.Text = AppResources.TransferSummary_DeliveryMethodLabel;
                L2.SetValue(AutomationProperties.NameProperty, AppResources.TransferSummary_DeliveryMethodLabel);
                L2.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransferSummary_DeliveryMethodLabel);
                L3.Text = AppResources.Summary_Tax;
                L3.SetValue(AutomationProperties.NameProperty, AppResources.Summary_Tax);
                L3.SetValue(AutomationProperties.HelpTextProperty, AppResources.Summary_Tax);
                L4.Text = AppResources.Summary_TotalFee;
                L4.SetValue(AutomationProperties.NameProperty, AppResources.Summary_TotalFee);
                L4.SetValue(AutomationProperties.HelpTextProperty, AppResources.Summary_TotalFee);
                L5.Text = AppResources.Summary_Upay;
                L5.SetValue(AutomationProperties.NameProperty, AppResources.Summary_Upay);
                L5.SetValue(AutomationProperties.HelpTextProperty, AppResources.Summary_Upay);
                L6.Text = AppResources.TransactionSummary_EditButton;
                L6.SetValue(AutomationProperties.NameProperty, AppResources.TransactionSummary_EditButton);
                L6.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransactionSummary_EditButton);
                L7.Text = AppResources.TransferSummary_ApplyPromoCodeAndGetDiscountLabel;
                L7.SetValue(AutomationProperties.NameProperty, AppResources.TransferSummary_ApplyPromoCodeAndGetDiscountLabel);
                L7.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransferSummary_ApplyPromoCodeAndGetDiscountLabel);
                L8.Text = AppResources.Summary_PromoApplied;
                L8.SetValue(AutomationProperties.NameProperty, AppResources.Summary_PromoApplied);
                L8.SetValue(AutomationProperties.HelpTextProperty, AppResources.Summary_PromoApplied);
                L9.Text = AppResources.Summary_Recipient;
                L9.SetValue(AutomationProperties.NameProperty, AppResources.Summary_Recipient);
                L9.SetValue(AutomationProperties.HelpTextProperty, AppResources.Summary_Recipient);
                L10.Text = AppResources.TransactionSummary_EditButton;
                L10.SetValue(AutomationProperties.NameProperty, AppResources.TransactionSummary_EditButton);
                L10.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransactionSummary_EditButton);
                L11.Text = AppResources.Summary_RecipientAdditionalInfo;
                L11.SetValue(AutomationProperties.NameProperty, AppResources.Summary_RecipientAdditionalInfo);
                L11.SetValue(AutomationProperties.HelpTextProperty, AppResources.Summary_RecipientAdditionalInfo);
                L12.Text = AppResources.EditRecipientPhonePlaceholder;
                L12.SetValue(AutomationProperties.NameProperty, AppResources.EditRecipientPhonePlaceholder);
                L12.SetValue(AutomationProperties.HelpTextProperty, AppResources.EditRecipientPhonePlaceholder);
                L13.Text = AppResources.Transfer_Recipient_StreetAddress;
                L13.SetValue(AutomationProperties.NameProperty, AppResources.Transfer_Recipient_StreetAddress);
                L13.SetValue(AutomationProperties.HelpTextProperty, AppResources.Transfer_Recipient_StreetAddress);
                L14.Text = AppResources.TransactionSummary_EditButton;
                L14.SetValue(AutomationProperties.NameProperty, AppResources.TransactionSummary_EditButton);
                L14.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransactionSummary_EditButton);
                L15.Text = AppResources.EditRecipientStateOrProvince;
                L15.SetValue(AutomationProperties.NameProperty, AppResources.EditRecipientStateOrProvince);
                L15.SetValue(AutomationProperties.HelpTextProperty, AppResources.EditRecipientStateOrProvince);
                L16.Text = AppResources.EditRecipientCity;
                L16.SetValue(AutomationProperties.NameProperty, AppResources.EditRecipientCity);
                L16.SetValue(AutomationProperties.HelpTextProperty, AppResources.EditRecipientCity);
                L17.Text = AppResources.EditRecipientZIPCode;
                L17.SetValue(AutomationProperties.NameProperty, AppResources.EditRecipientZIPCode);
                L17.SetValue(AutomationProperties.HelpTextProperty, AppResources.EditRecipientZIPCode);
                L18.Text = AppResources.Summary_RecipientIdentification;
                L18.SetValue(AutomationProperties.NameProperty, AppResources.Summary_RecipientIdentification);
                L18.SetValue(AutomationProperties.HelpTextProperty, AppResources.Summary_RecipientIdentification);
                L19.Text = AppResources.Submit_Documents_IDType;
                L19.SetValue(AutomationProperties.NameProperty, AppResources.Submit_Documents_IDType);
                L19.SetValue(AutomationProperties.HelpTextProperty, AppResources.Submit_Documents_IDType);
                L20.Text = AppResources.TransactionSummary_EditButton;
                L20.SetValue(AutomationProperties.NameProperty, AppResources.TransactionSummary_EditButton);
                L20.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransactionSummary_EditButton);
                L21.Text = AppResources.Submit_Documents_IDNumber;
                L21.SetValue(AutomationProperties.NameProperty, AppResources.Submit_Documents_IDNumber);
                L21.SetValue(AutomationProperties.HelpTextProperty, AppResources.Submit_Documents_IDNumber);
                // One chained assignment gives L23, L30 and L32 the same edit text.
                L23.Text = L30.Text = L32.Text = AppResources.TransactionSummary_EditButton;
                L23.SetValue(AutomationProperties.NameProperty, AppResources.TransactionSummary_EditButton);
                L23.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransactionSummary_EditButton);
                // As above, L24, L31 and L33 share the better-rate text, and L31 and L33 then get
                // their accessibility values set separately.
                L24.Text = L31.Text = L33.Text = AppResources.TransferSummary_BetterRateLabel;
                L24.SetValue(AutomationProperties.NameProperty, AppResources.TransferSummary_BetterRateLabel);
                L24.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransferSummary_BetterRateLabel);
                L31.SetValue(AutomationProperties.NameProperty, AppResources.TransferSummary_BetterRateLabel);
                L31.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransferSummary_BetterRateLabel);
                L33.SetValue(AutomationProperties.NameProperty, AppResources.TransferSummary_BetterRateLabel);
                L33.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransferSummary_BetterRateLabel);
                L26.Text = AppResources.TransactionSummary_EditButton;
                L26.SetValue(AutomationProperties.NameProperty, AppResources.TransactionSummary_EditButton);
                L26.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransactionSummary_EditButton);
                L27.Text = AppResources.TransferSummary_AgreementLabel;
                L27.SetValue(AutomationProperties.NameProperty, AppResources.TransferSummary_AgreementLabel);
                L27.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransferSummary_AgreementLabel);
                L28.Text = AppResources.TransferSummary_AcceptAgreementsLabel;
                L28.SetValue(AutomationProperties.NameProperty, AppResources.TransferSummary_AcceptAgreementsLabel);
                L28.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransferSummary_AcceptAgreementsLabel);
                L29.Text = AppResources.TransferSummary_SlideToSendLabel;
                L29.SetValue(AutomationProperties.NameProperty, AppResources.TransferSummary_SlideToSendLabel);
                L29.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransferSummary_SlideToSendLabel);
                L34.Text = AppResources.Summary_Consents;
                L34.SetValue(AutomationProperties.NameProperty, AppResources.Summary_Consents);
                L34.SetValue(AutomationProperties.HelpTextProperty, AppResources.Summary_Consents);
                // The underline is applied in code on every refresh, together with the consents
                // text.
                L34.TextDecorations = TextDecorations.Underline;
                LV0.Text = AppResources.WarningTitle_Validation;
                LV0.SetValue(AutomationProperties.NameProperty, AppResources.WarningTitle_Validation);
                LV0.SetValue(AutomationProperties.HelpTextProperty, AppResources.WarningTitle_Validation);
                LE0.Text = AppResources.ErrorTitle_Validation;
                LE0.SetValue(AutomationProperties.NameProperty, AppResources.ErrorTitle_Validation);
                LE0.SetValue(AutomationProperties.HelpTextProperty, AppResources.ErrorTitle_Validation);
                LE1.Text = AppResources.ErrorSubtitle_Validation;
                LE1.SetValue(AutomationProperties.NameProperty, AppResources.ErrorSubtitle_Validation);
                LE1.SetValue(AutomationProperties.HelpTextProperty, AppResources.ErrorSubtitle_Validation);
                LS1.Text = AppResources.Summary_Label_City;
                LS1.SetValue(AutomationProperties.NameProperty, AppResources.Summary_Label_City);
                LS1.SetValue(AutomationProperties.HelpTextProperty, AppResources.Summary_Label_City);
                LS2.Text = AppResources.Summary_Label_Selected_Payer;
                LS2.SetValue(AutomationProperties.NameProperty, AppResources.Summary_Label_Selected_Payer);
                LS2.SetValue(AutomationProperties.HelpTextProperty, AppResources.Summary_Label_Selected_Payer);
                LF1.Text = AppResources.TransferSummary_AcceptAgreementToSend;
                LF1.SetValue(AutomationProperties.NameProperty, AppResources.TransferSummary_AcceptAgreementToSend);
                LF1.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransferSummary_AcceptAgreementToSend);
                promoCodeBtn.Text = AppResources.TransferSummary_ApplyPromoCodeButton;
                promoCodeBtn.SetValue(AutomationProperties.NameProperty, AppResources.TransferSummary_ApplyPromoCodeButton);
                promoCodeBtn.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransferSummary_ApplyPromoCodeButton);
                BtnTryAgain.Text = AppResources.Try_Again;
                BtnTryAgain.SetValue(AutomationProperties.NameProperty, AppResources.Try_Again);
                BtnTryAgain.SetValue(AutomationProperties.HelpTextProperty, AppResources.Try_Again);
                BtnCallus.Text = AppResources.Transfer_Call_Us;
                BtnCallus.SetValue(AutomationProperties.NameProperty, AppResources.Transfer_Call_Us);
                BtnCallus.SetValue(AutomationProperties.HelpTextProperty, AppResources.Transfer_Call_Us);
                var model = BindingContext as SummaryViewModel;
                // Transfer-specific fields are recomputed only when the model has SqlData with a
                // non-blank DeliveryType and ConvertedSqlData with a SenderSelectedBank. Otherwise
                // those fields keep their previous values while the static labels above and below
                // still refresh. The DeliveryType check also guarantees a non-null target for the
                // Equals calls below.
                if (model != null && model.SqlData != null && !string.IsNullOrWhiteSpace(model.SqlData.DeliveryType) && model.ConvertedSqlData != null && model.ConvertedSqlData.SenderSelectedBank != null)
                {
                    // The discount wording is chosen by IsFeeDiscount and written to a view-model
                    // property for binding; recomputing it here makes it follow the current
                    // language.
                    model.DiscountLabel = model.IsFeeDiscount
                        ? AppResources.Summary_Fee_Discount
                        : AppResources.Summary_Discount;
                    // L25 receives the payment-step title only inside this guard, unlike the
                    // static labels above.
                    L25.Text = AppResources.Transfer_PaymentStepTitle;
                    L25.SetValue(AutomationProperties.NameProperty, AppResources.Transfer_PaymentStepTitle);
                    L25.SetValue(AutomationProperties.HelpTextProperty, AppResources.Transfer_PaymentStepTitle);
                    // The wording depends on two fields. Cash pickup with DeliveryType exactly "W"
                    // gives the pickup-location label. Cash pickup with any other value, including
                    // a lowercase "w" because Equals is ordinal and case-sensitive, gives home
                    // delivery. Every other TranTypeId gives bank delivery.
                    model.DeliveryLabel = model.SqlData.TranTypeId == (int)PaymentWayEnum.CashPickup
                        ? (model.SqlData.DeliveryType.Equals("W")
                            ? AppResources.TransferSummary_PickupLocationLabel
                            : AppResources.TransferSummary_HomeDeliveryLabel)
                        : AppResources.TransferSummary_BankDeliveryLabel;
                    // Makes the same three-way choice as DeliveryLabel, but writes the short
                    // method name straight into lbDeliveryMethod instead of a bound property.
                    lbDeliveryMethod.Text = model.SqlData.TranTypeId == (int)PaymentWayEnum.CashPickup
                        ? (model.SqlData.DeliveryType.Equals("W")
                            ? AppResources.CashPickup
                            : AppResources.HomeDelivery)
                        : AppResources.BankDeposit;
                    if (model.ConvertedSqlData != null && model.ConvertedSqlData.SenderSelectedBank != null)
                    {
                        var description = model.ConvertedSqlData.SenderSelectedBank.Description;
                        if (!string.IsNullOrWhiteSpace(description))
                        {
                            // The description is matched by keyword after uppercasing, in a fixed
                            // order: debit words, then credit words, then bank words. A
                            // description containing both "DEBIT" and "CREDIT" is therefore shown
                            // as a debit card. A description matching none of the keywords leaves
                            // lbMethodPayment unchanged.
                            if ((model.ConvertedSqlData.SenderSelectedBank.Description.ToUpper().Contains("DEBIT") ||
                                 model.ConvertedSqlData.SenderSelectedBank.Description.ToUpper().Contains("DEBITO")))
                            {
                                // Only the last four characters are shown. Example: "Visa Debit
                                // 4321" has length 15, so Substring(11, 4) yields "4321", which
                                // fills the debit-card format.
                                lbMethodPayment.Text = string.Format(AppResources.DebitCardDescription, description.Substring(description.Length - 4, 4));
                            }
                            else if (model.ConvertedSqlData.SenderSelectedBank.Description.ToUpper().Contains("CREDIT") ||
                                     model.ConvertedSqlData.SenderSelectedBank.Description.ToUpper().Contains("CREDITO"))
                            {
                                lbMethodPayment.Text = string.Format(AppResources.CreditCardDescription, description.Substring(description.Length - 4, 4));
                            }
                            else if (model.ConvertedSqlData.SenderSelectedBank.Description.ToUpper().Contains("BANK") ||
                                     model.ConvertedSqlData.SenderSelectedBank.Description.ToUpper().Contains("BANCO") ||
                                     model.ConvertedSqlData.SenderSelectedBank.Description.ToUpper().Contains("ACH") ||
                                     model.ConvertedSqlData.SenderSelectedBank.Description.ToUpper().Contains("BANCARIA"))
                            {
                                // A description counts as a bank account when any of the four
                                // words appears anywhere in it, as a substring, and again only its
                                // last four characters are shown.
                                lbMethodPayment.Text = string.Format(AppResources.BankAccountDescription, description.Substring(description.Length - 4, 4));
                            }
                        }
                    }
                    // YouPay is set only once RecipientDetail is present, which is why the
                    // constructor refreshes on that property.
                    if (model.RecipientDetail != null)
                    {
                        // The format string is built first: " $" and TotalToPay, formatted with
                        // the current culture, are appended to the localized label. OriCurrency
                        // then fills any placeholder in that string. If the label were "You pay
                        // {0}", a total of 120.5 and currency "USD" would give "You pay USD
                        // $120.5". A null SummaryOutput passes null, which string.Format renders
                        // as empty.
                        model.YouPay = string.Format(
                            AppResources.TransferSummary_ValueToPayLabel + " $" + model.TotalToPay.ToString(), model.SummaryOutput?.OriCurrency);
                    }
                }
                // These assignments sit outside the transfer-data guard, so the checkbox and
                // send-button texts refresh even when no transfer data is loaded.
                acceptCheck.Text = AppResources.TransferSummary_AcceptAgreementsCheckbox;
                acceptCheck.SetValue(AutomationProperties.NameProperty, AppResources.TransferSummary_AcceptAgreementsCheckbox);
                acceptCheck.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransferSummary_AcceptAgreementsCheckbox);
                NextBtn2.Text = AppResources.TransferSummary_SendLabel;
                NextBtn2.SetValue(AutomationProperties.NameProperty, AppResources.TransferSummary_SendLabel);
                NextBtn2.SetValue(AutomationProperties.HelpTextProperty, AppResources.TransferSummary_SendLabel);
            }
            catch (Exception error)
            {
                // Any exception stops the remaining assignments, is reported to App Center and is
                // swallowed. Texts set before the failure then show the new language while later
                // ones keep the old.
                Crashes.TrackError(error);
            }
        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The action sheet offers the three documents plus a cancel button; string.Empty
                // is the destructive-button text and null is the cancellation token. The awaited
                // result is the text of the tapped button, so the branches compare it with the
                // same resource strings. Cancelling returns the cancel text, which matches no
                // branch and opens nothing.
                var result = await UserDialogs.Instance.ActionSheetAsync(AppResources.ActionTitle, AppResources.Common_Alert_CancelButton, string.Empty, null, AppResources.SignUp_ElectronicConsentLabel, AppResources.TransferSummary_UserAgreementAndTermsAndConditionsLabel, AppResources.TransferSummary_PrivacyPolicyLabel);
                if (result == AppResources.SignUp_ElectronicConsentLabel)
                {
                    // The stored "Language" preference defaults to "en-MX" when unset. Only an
                    // exact "en-US" gets the English page; every other value, including the
                    // default, gets the variant under the es path. The same rule applies to the
                    // two documents below.
                    await Browser.OpenAsync(Preferences.Get("Language", "en-MX") == "en-US" ? "https://www.remit-service.example/about-us/disclosure-consent" : "https://www.remit-service.example/es/about-us/disclosure-consent", BrowserLaunchMode.SystemPreferred);
                }
                else if (result == AppResources.TransferSummary_UserAgreementAndTermsAndConditionsLabel)
                {
                    await Browser.OpenAsync(Preferences.Get("Language", "en-MX") == "en-US" ? "https://www.remit-service.example/about-us/user-agreement" : "https://www.remit-service.example/es/about-us/user-agreement", BrowserLaunchMode.SystemPreferred);
                }
                else if (result == AppResources.TransferSummary_PrivacyPolicyLabel)
                {
                    await Browser.OpenAsync(Preferences.Get("Language", "en-MX") == "en-US" ? "https://www.remit-service.example/about-us/privacy-policy" : "https://www.remit-service.example/es/about-us/privacy-policy", BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception err)
            {
                // Failures from the action sheet or the browser launch are reported and swallowed,
                // so an async void handler never lets an exception escape to crash the app.
                Crashes.TrackError(err);
            }
        }
        /// <summary>
        /// Lets the agreement be checked only while the view model allows sending, and keeps the
        /// checkbox styling and slider state in step with the result.
        /// </summary>
        private void acceptCheck_CheckChanged(object sender, EventArgs e)
        {
            var control = sender as Plugin.InputKit.Shared.Controls.CheckBox;
            var model = BindingContext as SummaryViewModel;
            // When the view model reports it cannot send yet, both the sender and the named
            // acceptCheck are forced back to unchecked and the pending-information message is
            // shown. The alert is not awaited, so the styling below runs at once using the forced
            // unchecked state. A null model skips this check entirely.
            if (model != null && !model.CanContinueSend)
            {
                control.IsChecked = false;
                acceptCheck.IsChecked = false;
                
                UserDialogs.Instance.AlertAsync(model.AlertMsgToShowInfoPending, AppResources.Warning, AppResources.OutsideUsOk);
            }
            // Both colors are looked up in the application resource dictionary. "Apple" and
            // "SecondaryColor" must exist there as Color values, or the lookup or cast throws, and
            // this handler has no catch.
            control.BoxBackgroundColor =
                control.IsChecked ? (Color)Application.Current.Resources["Apple"] : Color.Transparent;
            control.BorderColor = control.IsChecked
                ? (Color)Application.Current.Resources["Apple"]
                : (Color)Application.Current.Resources["SecondaryColor"];
            // The checked state enables the slider wrapper at full opacity and swaps LF1 for LF2.
            // The unchecked state disables it at half opacity and shows LF1 again, which holds the
            // accept-agreement-to-send text.
            if (control.IsChecked)
            {
                WrapperSlider.IsEnabled = control.IsChecked;
                WrapperSlider.Opacity = 1;
                LF1.IsVisible = false;
                LF2.IsVisible = true;
            }
            else
            {
                WrapperSlider.IsEnabled = control.IsChecked;
                WrapperSlider.Opacity = .5;
                LF1.IsVisible = true;
                LF2.IsVisible = false;
            }
        }
    }
}
