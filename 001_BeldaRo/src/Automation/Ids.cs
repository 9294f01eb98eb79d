/*
 * Holds string identifiers for UI automation as public constants, grouped by screen and card. Most
 * values follow a Name_Kind pattern built from the constant's own name, for example
 * "SignIn_Button" for SignInButton. Because they are const, their values are copied into every
 * referencing assembly at compile time. Changing a value therefore requires rebuilding every
 * project that uses it.
 */
namespace BeldaRo.Automation
{
    /// <summary>
    /// A static class holding only constants, so there is nothing to instantiate; the values are
    /// compile-time constants and can be used in attributes and switch cases.
    /// </summary>
    public static class Ids
    {
        // Login PAge
        public const string SignInButton = "SignIn_Button";

        //Home Page
        public const string HomeTitleLabel = "HomeTitle_Label";
        /// <summary>
        /// These complete the home page set together with HomeTitleLabel above.
        /// </summary>
        public const string GreetingLabel = "Greeting_Label";
        public const string TransactionFrame = "Transaction_Frame";
        public const string SignOutButton = "SignOut_Button";

        //MySendsPage
        public const string RecentTransactionsLabel = "RecentTransactions_Label";
        public const string SendMoneyButton = "SendMoney_Button";

        //Send Money Page
        // The name of these elements is entire set by the nested content area so it is not entirely consistence
        public const string HeaderGrid = "Header_Grid";

        /// <summary>
        /// These header ids carry no screen prefix, so every send-money page that uses them shares
        /// the same strings.
        /// </summary>
        public const string CloseButton = "Close_Button";
        public const string ProgressIndicatorSlider = "ProgressIndicator_Slider";
        public const string ScreenTitle = "ScreenTitle_Label";
        public const string HelpButton = "Help_Button";
        public const string HelpLabel = "Help_Label";
        public const string HelpIcon = "Help_Icon";
        public const string BackButton = "Back_Button";
        public const string NextButton = "Next_Button";

        // Values Section
        public const string SenderCurrencyLabel = "SenderCurrency_Label";
        /// <summary>
        /// Values section: amount entries, currency and country selectors, and the delivery method
        /// controls.
        /// </summary>
        public const string RightArrowIcon = "RightArrow_Icon";
        public const string ReceiverFlagIcon = "ReceiverFlag_Icon";
        public const string ReceiverCurrencyLabel = "ReceiverCurrency_Label";
        public const string CountryDropdownNameLabel = "CountryDropdownName_Label";
        public const string CountryDropdown = "Country_Dropdown";
        public const string CurrencyDropdown = "Currency_Dropdown";
        /// <summary>
        /// This value does not follow the Name_Kind pattern, so a search by a suffix such as _Grid
        /// will not find it.
        /// </summary>
        public const string ValuesSection = "InputValuesGrid";
        /// <summary>
        /// SenderFlagIcon further down holds the same string, so either constant selects the same
        /// element.
        /// </summary>
        public const string SenderFlag = "SenderFlag_Icon";
        public const string SenderEntry = "Sender_Entry";
        public const string ReceiverEntry = "Receiver_Entry";
        public const string DeliveryMethodSectionLabel = "DeliveryMethodSection_Label";
        public const string DeliveryMethodToggle = "DeliveryMethod_Toggle";
        public const string DeliveryMethodDropdown = "DeliveryMethod_Dropdown";

        // StyleSection
        public const string StyleSectionLabel = "StyleSection_Label";
        /// <summary>
        /// Each delivery style option, LowestFees, FastestDelivery and BestRates, has a button, a
        /// checkbox, a label and a delivery-time label with matching prefixes.
        /// </summary>
        public const string LowestFeesButton = "LowestFees_Button";
        public const string LowestFeesCheckbox = "LowestFees_Checkbox";
        public const string LowestFeesLabel = "LowestFees_Label";
        public const string LowestFeesDeliveryTimeLabel = "LowestFeesDeliveryTime_Label";
        public const string FastestDeliveryButton = "FastestDelivery_Button";
        public const string FastestDeliveryCheckbox = "FastestDelivery_Checkbox";
        public const string FastestDeliveryLabel = "FastestDelivery_Label";
        public const string FastestDeliveryDeliveryTimeLabel = "FastestDeliveryDeliveryTime_Label";
        public const string BestRatesButton = "BestRates_Button";
        public const string BestRatesCheckbox = "BestRates_Checkbox";
        public const string BestRatesLabel = "BestRates_Label";
        public const string BestRatesDeliveryTimeLabel = "BestRatesDeliveryTime_Label";
        /// <summary>
        /// Funding-source column of the fees table, with an icon and a label each for bank account,
        /// credit card and debit card.
        /// </summary>
        public const string SendFromColumnHeaderLabel = "SendFromColumnHeader_Label";
        public const string BankAccountIcon = "BankAccount_Icon";
        public const string BankAccountLabel = "BankAccount_Label";
        public const string CreditCardIcon = "CreditCard_Icon";
        public const string CreditCardLabel = "CreditCard_Label";
        public const string DebitCardIcon = "DebitCard_Icon";
        public const string DebitCardLabel = "DebitCard_Label";

        /// <summary>
        /// The fee column holds one fee label per funding source listed above, followed by the FX
        /// labels.
        /// </summary>
        public const string FeesTableGrid = "FeesTable_Grid";
        public const string FeeColumnHeaderLabel = "FeeColumnHeader_Label";
        public const string BankAccountFeeLabel = "BankAccountFee_Label";
        public const string CreditCardFeeLabel = "CreditCardFee_Label";
        public const string DebitCardFeeLabel = "DebitCardFee_Label";
        public const string FXLabel = "FX_Label";
        public const string FXDeliveryTimeLabel = "FXDeliveryTime_Label";
        public const string FXSuggestionLabel = "FXSuggestion_Label";
        /// <summary>
        /// Generic style option ids, not tied to any one option, unlike the LowestFees,
        /// FastestDelivery and BestRates sets.
        /// </summary>
        public const string StyleSectionStackLayout = "StyleSection_StackLayout";
        public const string StyleOptionFrame = "StyleOption_Frame";
        public const string StyleRadioButton = "StyleRadio_Button";
        public const string StyleNameLabel = "StyleName_Label";
        public const string StyleDeliveryTimeLabel = "StyleDeliveryTime_Label";
        public const string StylePaymentMethodIcon = "StylePaymentMethod_Icon";

        /// <summary>
        /// Summary of the chosen transfer, covering receiver, amounts, delivery method, style,
        /// rate, fees and totals, with edit buttons for the contact and the values.
        /// </summary>
        public const string ReceiverNameLabel = "ReceiverName_Label";
        public const string EditContactButton = "EditContact_Button";
        public const string SenderFlagIcon = "SenderFlag_Icon";
        public const string SenderValueLabel = "SenderValue_Label";
        public const string ReceiverValueLabel = "ReceiverValue_Label";
        public const string DeliveryMethodLabel = "DeliveryMethod_Label";
        public const string StyleLabel = "Style_Label";
        public const string RateLabel = "Rate_Label";
        public const string Dot1Icon = "Dot1_Icon";
        public const string TotalFeeLabel = "TotalFee_Label";
        public const string DeliveryTimeLabel = "DeliveryTime_Label";
        public const string Dot2Icon = "Dot2_Icon";
        public const string GrandTotalLabel = "GrandTotal_Label";
        public const string EditValuesButton = "EditValues_Button";

        // Pickup Location Card
        public const string PickupLocationCardTitleLabel = "PickupLocationCardTitle_Label";
        public const string PayerNameLabel = "PayerName_Label";
        public const string PayerPromotionalInfoLabel = "PayerPromotionalInfo_Label";
        public const string LocationNameLabel = "LocationName_Label";
        public const string EditPickupLocationButton = "EditPickupLocation_Button";

        //Receiver Card
        public const string ReceiverCardTitleLabel = "ReceiverCardTitle_Label";
        public const string ReceiverFullNameLabel = "ReceiverFullName_Label";
        public const string EditReceiverButton = "EditReceiver_Button";

        //Payment Card
        public const string PaymentCardTitleLabel = "PaymentCardTitle_Label";
        public const string CardNumberLabel = "CardNumber_Labe";
        public const string CardFLagIcon = "CardFLag_Icon";
        public const string EditPaymentButton = "EditPayment_Button";

        // Apply Discounts Button
        public const string ApplyDiscountsButton = "ApplyDiscounts_Button";
        public const string PromoCodeBrilalixPointsLabel = "PromoCodeBrilalixPoints_Label";

        // Sender State
        public const string SendingMoneyFromLabel = "SendingMoneyFrom_Label";

        /// <summary>
        /// Dropdown for the sender's state, listed together with SendingMoneyFromLabel.
        /// </summary>
        public const string SenderStateDropdown = "SenderState_Dropdown";

        // Footer
        public const string SendButton = "Send_Button";
        /// <summary>
        /// Footer total label, listed together with SendButton.
        /// </summary>
        public const string SendingTotalLabel = "SendingTotal_Label";
    }
}
